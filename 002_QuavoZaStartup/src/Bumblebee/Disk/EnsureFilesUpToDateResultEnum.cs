/*
 * The result of keeping files current: success, or files in use.
 */
namespace QuavoZa.Startup.Bumblebee.Disk
{
	public enum EnsureFilesUpToDateResultEnum
	{
		Success,
		FilesInUse
	}
}
