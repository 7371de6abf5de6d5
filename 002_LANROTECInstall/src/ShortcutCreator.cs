/*
 * Creates, finds and deletes Windows .lnk shortcuts through the Windows Script Host COM object.
 * Creation writes a new shortcut into a folder, creating the folder first if needed. Lookup and
 * deletion open each .lnk file directly inside a folder and compare its target with a given path,
 * ignoring case. The desktop helper only resolves the user's desktop folder and hands off to
 * CreateShortcut.
 */
using IWshRuntimeLibrary;
using System;
using System.IO;

namespace LANROTEC.Install
{
    public class ShortcutCreator
    {
        /*
         * shortcutName 快捷方式的名字
         * targetPath 快捷方式的目标路径
         * description 描述
         * iconLocation 图标路径
         */
        public static void CreateShortcut(string directory, string shortcutName, string targetPath,
                                          string description = null, string iconLocation = null)
        {
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }
            // The file name is the shortcut name plus .lnk, so "Tool" in C:\Links gives
            // C:\Links\Tool.lnk. The shell's CreateShortcut only prepares the object, and nothing
            // is written until Save.
            string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
            WshShell shell = new WshShell();
            Console.WriteLine(@"CreateShortcut   shortcutPath = " + shortcutPath);
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
            Console.WriteLine(@"CreateShortcut   targetPath = " + targetPath);
            shortcut.TargetPath = targetPath;
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
            shortcut.WindowStyle = 1;
            shortcut.Description = description;
            // A null or blank icon path falls back to the target's own icon.
            shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;
            shortcut.Save();
        }

        public static void DelShortcut(string directory, string targetPath)
        {
            if (!System.IO.Directory.Exists(directory))
            {
                return;
            }
            WshShell shell = new WshShell();
            // Only the folder's top level is searched; subfolders are not looked at.
            string[] paths = System.IO.Directory.GetFiles(directory, "*.lnk");
            foreach (string path in paths)
            {
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(path);
                // Every matching shortcut is deleted, not just the first one.
                if (string.Compare(shortcut.TargetPath, targetPath, true) == 0)
                {
                    System.IO.File.Delete(path);
                }
            }
        }

        public static string GetShortcut(string directory, string targetPath)
        {
            if (!System.IO.Directory.Exists(directory))
            {
                return null;
            }
            WshShell shell = new WshShell();
            string[] paths = System.IO.Directory.GetFiles(directory, "*.lnk");
            foreach (string path in paths)
            {
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(path);
                if (string.Compare(shortcut.TargetPath, targetPath, true) == 0)
                {
                    // The first match in file enumeration order is returned; null means there is
                    // no folder or no match.
                    return path;
                }
            }
            return null;
        }


        public static void CreateShortcutOnDesktop(string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {
            string folderString = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            CreateShortcut(folderString, shortcutName, targetPath, description, iconLocation);
        }


    }
}
