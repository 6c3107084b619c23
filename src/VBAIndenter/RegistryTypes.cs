namespace VBAIndenter
{
/// <summary>
/// Describes a value within registry.
/// </summary>
public enum RegValueKind
{
    /// <summary>
    /// Type which corresponds to value does not match any available (concrete) type.
    /// 
    /// Registry type: REG_NONE
    /// </summary>
    Unknown,
    /// <summary>
    /// A null-terminated string.
    /// 
    /// Registry type: REG_SZ
    /// </summary>
    String,
    /// <summary>
    /// A null-terminated Unicode string which will be expanded when retrieved.
    /// 
    /// Registry type: REG_EXPAND_SZ
    /// </summary>
    ExpandString,
    /// <summary>
    /// Binary data in any form.
    /// 
    /// Registry type: REG_BINARY
    /// </summary>
    Binary,
    /// <summary>
    /// A 32-bit number.
    /// 
    /// Registry type: REG_DWORD
    /// </summary>
    DWord,
    /// <summary>
    /// An array of null-terminated strings.
    /// 
    /// Registry type: REG_MULTI_SZ
    /// </summary>
    MultiString,
    /// <summary>
    /// A 64-bit number.
    /// 
    /// Registry type: REG_QWORD
    /// </summary>
    QWord
}

/// <summary>
/// Defines domain to access.
/// </summary>
public enum RegDomain
{
    /// <summary>
    /// Registry entries subordinate to this key define types (or classes) of documents and the properties associated with those types. 
    /// </summary>
    ClassesRoot,
    /// <summary>
    /// Registry entries subordinate to this key define the preferences of the current user.
    /// </summary>
    CurrentUser,
    /// <summary>
    /// Registry entries subordinate to this key define the physical state of the computer, including data about the bus type, system memory, and installed hardware and software.
    /// </summary>
    LocalMachine,
    /// <summary>
    /// Registry entries subordinate to this key define the default user configuration for new users on the local computer and the user configuration for the current user.
    /// </summary>
    User,
    /// <summary>
    /// Contains information about the current hardware profile of the local computer system.
    /// </summary>
    CurrentConfig,
    /// <summary>
    /// Used to access real-time registry data. The hive is dynamically created in memory and is not backed by any file on the disk.
    /// </summary>
    DynDa,
    /// <summary>
    /// Used to access real-time registry data. The hive is dynamically created in memory and is not backed by any file on the disk.
    /// </summary>
    PerformanceData,
}
}
