/*
 * Finds the folder that holds the running assembly and creates working subfolders beside it for
 * attachments, logs, successes and failures. The static path properties are null until
 * MakeDirectories assigns them, so it has to run before they are read.
 */
namespace brasatia.FClasses
{
    public class FileActions
    {
        /// <summary>
        /// Cuts the assembly location at its last backslash, or at its last slash when there is no
        /// backslash, leaving the folder. For example C:\app\brasatia.dll gives C:\app.
        /// </summary>
        public static string ExecFile
        {
            get
            {
                var execFile = System.Reflection.Assembly.GetExecutingAssembly().Location;
                if (execFile.Contains("\\"))
                    execFile = execFile.Substring(0, execFile.LastIndexOf("\\"));
                else
                    execFile = execFile.Substring(0, execFile.LastIndexOf("/"));
                return execFile;
            }
        }

        public static string Attachments { get; set; }
        public static string Logs { get; set; }
        public static string Successes { get; set; }
        public static string Failures { get; set; }


        /// <summary>
        /// Each folder is created only when it is missing, so repeated runs keep existing files.
        /// </summary>
        public static void MakeDirectories()
        {
            Attachments = Path.Combine(ExecFile, "attachments");
            Logs = Path.Combine(ExecFile, "logs");
            Successes = Path.Combine(ExecFile, "successes");
            Failures = Path.Combine(ExecFile, "failures");

            if (!Directory.Exists(Attachments))
                Directory.CreateDirectory(Attachments);

            if (!Directory.Exists(Logs))
                Directory.CreateDirectory(Logs);

            if (!Directory.Exists(Successes))
                Directory.CreateDirectory(Successes);

            if (!Directory.Exists(Failures))
                Directory.CreateDirectory(Failures);
        }
    }
}
