using System;
using System.Globalization;

namespace Growing.AuthorwareCenter
{
    /// <summary>
    /// The command line ConfigBase.StartAuthorware writes:
    /// &lt;type&gt; &lt;coursewareId&gt; &lt;hostWindowHandle&gt; &lt;processName&gt; &lt;teacherId&gt; &lt;userAccount&gt;
    /// &lt;schoolId&gt; &lt;classId&gt; &lt;cacheDir&gt; &lt;softApiWebSite&gt; &lt;token&gt; [&lt;arg&gt;].
    /// type 0 edits a cloud courseware, 1 plays it (a lesson; arg, when given, is the path of an
    /// offline .ga package to play from), 2 makes a new one. No arguments:
    /// the editor on a new courseware, run on its own.
    /// </summary>
    public class StartArguments
    {
        public const int EditType = 0;
        public const int PlayType = 1;
        public const int NewType = 2;

        /// <summary>
        /// False when the program was started with no arguments (run on its own).
        /// </summary>
        public bool FromHost { get; private set; }

        public int Type { get; private set; }

        public string CoursewareId { get; private set; }

        public long HostWindowHandle { get; private set; }

        public string ProcessName { get; private set; }

        public string TeacherId { get; private set; }

        public string UserAccount { get; private set; }

        public string SchoolId { get; private set; }

        public string ClassId { get; private set; }

        public string CacheDirectory { get; private set; }

        public string SoftApiWebSite { get; private set; }

        public string Token { get; private set; }

        public string Arg { get; private set; }

        /// <summary>
        /// Reads the arguments; missing trailing ones are empty. An unknown or unreadable type
        /// throws ArgumentException, as the host only writes 0, 1 and 2.
        /// </summary>
        public static StartArguments Parse(string[] args)
        {
            var result = new StartArguments { Type = NewType };
            if (args == null || args.Length == 0)
            {
                return result;
            }
            int type;
            if (!int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out type) || type < EditType || type > NewType)
            {
                throw new ArgumentException("Unknown start type: " + args[0]);
            }
            long handle;
            long.TryParse(At(args, 2), NumberStyles.Integer, CultureInfo.InvariantCulture, out handle);
            result.FromHost = true;
            result.Type = type;
            result.CoursewareId = At(args, 1);
            result.HostWindowHandle = handle;
            result.ProcessName = At(args, 3);
            result.TeacherId = At(args, 4);
            result.UserAccount = At(args, 5);
            result.SchoolId = At(args, 6);
            result.ClassId = At(args, 7);
            result.CacheDirectory = At(args, 8);
            result.SoftApiWebSite = At(args, 9);
            result.Token = At(args, 10);
            result.Arg = args.Length > 11 ? args[11] : null;
            return result;
        }

        private static string At(string[] args, int index)
        {
            return index < args.Length && args[index] != null ? args[index] : string.Empty;
        }
    }
}
