/*
 * Builds the per-user data directory path, its Logs subfolder path and the config file path once,
 * in the static constructor. The paths are read-only outside the class.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace VbaApi;

internal static class ProgramPaths
{
	internal const string ConnectClassId = "266F22BE-F68E-4E9D-BE55-37DE1E932839";

	internal const string ConnectProgId = "VBAIndenter.Connect";

	internal const string ApiViewerClassId = "AA04B8CE-9F7E-48FF-95DA-C9250D2ED74E";

	internal const string ApiViewerProgId = "APIViewer.Host";

	internal const string ComServerClassId = "9B3F9B1B-C52F-4334-926C-8420F6C46BC5";

	internal const string ComServerProgId = "VBAIndenter.ComServer";

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string logsDirectory;

	internal static string LogsDirectory
	{
		get
		{
			return logsDirectory;
		}
		private set
		{
			logsDirectory = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string configFilePath;

	internal static string ConfigFilePath
	{
		get
		{
			return configFilePath;
		}
		private set
		{
			configFilePath = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string dataDirectory;

	internal static string DataDirectory
	{
		get
		{
			return dataDirectory;
		}
		private set
		{
			dataDirectory = value;
		}
	}

	/// <summary>
	/// Runs before first use of a path property. A failure is only traced, so any path not yet
	/// assigned stays null.
	/// </summary>
	static ProgramPaths()
	{
		try
		{
			// Each directory path ends in a separator so later names append directly, e.g. AppData
			// "C:\X\Roaming" gives "C:\X\Roaming\VBAIndenter\".
			DataDirectory = string.Concat(string.Concat(Environment.GetEnvironmentVariable("AppData"), Path.DirectorySeparatorChar.ToString()), "VBAIndenter", Path.DirectorySeparatorChar.ToString());
			if (!Directory.Exists(DataDirectory))
			{
				Directory.CreateDirectory(DataDirectory);
			}
			// Only the path is built; the Logs folder is not created here.
			LogsDirectory = DataDirectory + "Logs" + Path.DirectorySeparatorChar;
			ConfigFilePath = string.Concat(DataDirectory, "Config.ini");
		}
		catch (Exception failExp)
		{
			// Catching here avoids a TypeInitializationException that would make the whole class
			// unusable.
			Trace.WriteLine(string.Concat("初始化程序配置失败！", Environment.NewLine, failExp.ToString()));
		}
	}
}
