using System.IO;

public static class FileIOHelper
{
    public static bool FileExists(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// Size in bytes; -1 when there is no such file.
    /// </summary>
    public static long GetFileSize(string path)
    {
        return File.Exists(path) ? new FileInfo(path).Length : -1;
    }

    /// <summary>
    /// Files in the folder matching the pattern (all files for null); none when the folder is
    /// missing.
    /// </summary>
    public static string[] GetFiles(string folder, string searchPattern)
    {
        if (!Directory.Exists(folder))
        {
            return new string[0];
        }
        return Directory.GetFiles(folder, searchPattern ?? "*");
    }

    public static void Delete(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
