// Stand-in for the Windows Script Host object model (the COM library IWshRuntimeLibrary), which
// exists only on Windows. It holds just what ShortcutCreator calls, and keeps a link as
// "name=value" lines instead of the Windows shell-link format.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>
        /// Loads the link when the file exists, else starts an empty one that Save writes there.
        /// </summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    class WshShortcut : IWshShortcut
    {
        readonly string path;
        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }
        public int WindowStyle { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }

        public WshShortcut(string path)
        {
            this.path = path;
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.IndexOf('=');
                if (i < 0)
                    continue;
                string value = line.Substring(i + 1);
                switch (line.Substring(0, i))
                {
                    case "TargetPath": TargetPath = value; break;
                    case "WorkingDirectory": WorkingDirectory = value; break;
                    case "WindowStyle": WindowStyle = int.Parse(value); break;
                    case "Description": Description = value; break;
                    case "IconLocation": IconLocation = value; break;
                }
            }
        }

        public void Save()
        {
            File.WriteAllLines(path, new string[] {
                "TargetPath=" + TargetPath,
                "WorkingDirectory=" + WorkingDirectory,
                "WindowStyle=" + WindowStyle,
                "Description=" + Description,
                "IconLocation=" + IconLocation });
        }
    }
}
