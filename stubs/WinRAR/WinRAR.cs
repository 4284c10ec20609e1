// Stands in for WinRAR, the archiver that FrmMain's 备份黑匣子文件 runs, which cannot be had here.
// It knows only what the program uses:
//   WinRAR.exe -install                    registers itself the way its installer does: the default value of
//                                          HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\WinRAR.exe
//                                          becomes this file's full path (Mono keeps HKLM in /etc/mono/registry).
//   WinRAR.exe A -r -ep1 <archive> <folder>  adds the folder with everything under it to the archive, the names
//                                          starting at the folder's own name (-ep1 drops the path above it).
// The archive is a zip (System.IO.Compression), under the name it is given (.rar). Paths may use Windows
// separators ('\'). Exit code 0 on success, 1 for any other command line, 2 on failure.
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;

public static class WinRAR
{
    public const string AppPathsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\WinRAR.exe";

    public static int Main(string[] args)
    {
        try
        {
            if (args.Length == 1 && args[0] == "-install")
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AppPathsKey))
                    key.SetValue("", typeof(WinRAR).Assembly.Location);
                return 0;
            }
            if (args.Length != 5 || !args[0].Equals("A", StringComparison.OrdinalIgnoreCase) || args[1] != "-r" || args[2] != "-ep1")
            {
                Console.Error.WriteLine("usage: WinRAR.exe A -r -ep1 <archive> <folder> | WinRAR.exe -install");
                return 1;
            }
            string archive = Path.GetFullPath(args[3].Replace('\\', '/'));
            string folder = Path.GetFullPath(args[4].Replace('\\', '/').TrimEnd('/'));
            if (!Directory.Exists(folder))
            {
                Console.Error.WriteLine("no such folder: " + folder);
                return 2;
            }
            string root = Path.GetDirectoryName(folder);
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Update))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    string name = file.Substring(root.Length).TrimStart('/');
                    ZipArchiveEntry old = zip.GetEntry(name);
                    if (old != null) old.Delete();
                    zip.CreateEntryFromFile(file, name);
                }
            }
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            return 2;
        }
    }
}
