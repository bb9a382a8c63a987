using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The app's folders: downloads are kept under ArchivePath, partial ones under TempPath, and the
/// shipped modules under StreamingAssetsWWWPath.
/// </summary>
public static class PathUtils
{
    public static string PersistentDataPath
    {
        get { return Application.persistentDataPath; }
    }

    public static string TempPath
    {
        get { return CombinePath(PersistentDataPath, "Temp"); }
    }

    public static string ArchivePath
    {
        get { return CombinePath(PersistentDataPath, "Archive"); }
    }

    public static string StreamingAssetsWWWPath
    {
        get { return Application.streamingAssetsPath; }
    }

    public static string CombinePath(params string[] paths)
    {
        return Path.Combine(paths);
    }

    /// <summary>
    /// Without recursive, the folder is made only when its parent exists.
    /// </summary>
    public static void DirectoryCreate(string path, bool recursive)
    {
        if (recursive || Directory.Exists(Path.GetDirectoryName(path)))
            Directory.CreateDirectory(path);
    }

    public static void DirectoryDelete(string path, bool recursive)
    {
        if (Directory.Exists(path))
            Directory.Delete(path, recursive);
    }

    /// <summary>
    /// The last segment of the URL's path, e.g. "a.zip" for http://host/files/a.zip?x=1.
    /// </summary>
    public static string GetFileNameFormURL(string url, bool withExtension)
    {
        string name = Path.GetFileName(new Uri(url).AbsolutePath);
        return withExtension ? name : Path.GetFileNameWithoutExtension(name);
    }
}
