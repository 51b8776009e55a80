using System.IO;

/// <summary>
/// Free space of the drive that holds a folder.
/// </summary>
public static class CheckDriveSpace
{
	public static double getAvailableSpaceInBytes(string path)
	{
		return new DriveInfo(Path.GetFullPath(path)).AvailableFreeSpace;
	}
}
