// Stand-in for the native disk-information plug-in (i_disk): sizes in MB of the drive that holds a path.
using System.IO;

public static class i_disk
{
	// kind: 0 = available to this user, 1 = free, 2 = total
	public static int info(string path, int kind)
	{
		var drive = new DriveInfo(Path.GetFullPath(path));
		long bytes = kind == 0 ? drive.AvailableFreeSpace : kind == 1 ? drive.TotalFreeSpace : drive.TotalSize;
		return (int)(bytes / (1024 * 1024));
	}
}
