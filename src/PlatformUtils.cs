/*
 * Turns a relative path into an absolute one against the current directory.
 */
using System.IO;

namespace HandyOutliner
{
    public static class PlatformUtils
    {
        public static string GetFullPath(string path)
        {
            return Path.GetFullPath(path);
        }
    }
}
