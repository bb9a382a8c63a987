/*
 * Deletes the file at path if one exists there; otherwise does nothing.
 */
using System.IO;

public static class FileUtils
{
    public static void FileDelete(string path)
    {
        if (File.Exists(path))
            File.Delete(path);
    }
}
