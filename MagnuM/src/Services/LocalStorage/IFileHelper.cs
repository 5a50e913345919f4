/*
 * Maps a file name to a path in local storage.
 */
namespace MagnuM.Services.LocalStorage
{
	public interface IFileHelper
	{
        string GetLocalFilePath(string filename);
    }
}
