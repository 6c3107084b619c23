namespace VbaApi
{
    /// <summary>
    /// What VbeSession.GetHostInfo finds out about the host program: its name, whether its
    /// executable is 64-bit, and its file version (null when it has none).
    /// </summary>
    internal class HostInfo
    {
        public string Name { get; set; }

        public bool Is64Bit { get; set; }

        public string FileVersion { get; set; }
    }
}
