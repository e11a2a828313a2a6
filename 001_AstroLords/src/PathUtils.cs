/*
 * Helpers for file paths and addresses.
 */
using System.IO;

public static class PathUtils
{
    /// <summary>
    /// The last part of a path or address without its extension or query, as "logo" for
    /// "http://host/pics/logo.png?v=2".
    /// </summary>
    public static string getNameWithoutExtensionByPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }
        int query = path.IndexOfAny(new[] { '?', '#' });
        if (query >= 0)
        {
            path = path.Substring(0, query);
        }
        path = path.Replace('\\', '/').TrimEnd('/');
        return Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOf('/') + 1));
    }
}
