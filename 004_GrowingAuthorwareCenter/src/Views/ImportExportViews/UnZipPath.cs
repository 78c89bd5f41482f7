using System;
using System.IO;

namespace Growing.AuthorwareCenter.Views.ImportExportViews
{
    /// <summary>
    /// Where ImportWindow writes a zip entry: inside the unzip folder only.
    /// </summary>
    public static class UnZipPath
    {
        /// <summary>
        /// Full path of the entry under unzipPath (which ends with a separator), or null when the
        /// entry name leads out of that folder ("..", a rooted name).
        /// </summary>
        public static string GetTargetPath(string unzipPath, string entryName)
        {
            string root = Path.GetFullPath(unzipPath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string target = Path.GetFullPath(unzipPath + entryName);
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? target : null;
        }
    }
}
