using System;
using System.IO;
using System.Net;

namespace GalvoNex.DotNetExtensions.Example {
    /// <summary>
    /// Uses the library as a caller would: a setting in the registry, the user, a known folder and
    /// a download of the URL given as the argument.
    /// </summary>
    class Program {
        static void Main(string[] args) {
            var setting = RegistryHelper.ApplicationNodePath + @"\ExampleSetting";
            RegistryHelper.PutValue(setting, "hello");
            Console.WriteLine($"Setting {setting}: {RegistryHelper.GetNodeOrValue(setting)}");
            RegistryHelper.Delete(setting);
            Console.WriteLine($"After delete: {RegistryHelper.GetNodeOrValue(setting) ?? "gone"}");

            Console.WriteLine($"Windows identity user name: {User.WindowsIdentityUserName}");
            Console.WriteLine($"Logged in user name: {User.LoggedInUserName}");
            Console.WriteLine($"Has admin rights: {User.HasAdminRights}");
            Console.WriteLine($"Downloads folder: {ShellHelper.GetKnownFolderPath(ShellHelper.KnownFolder.Downloads)}");

            if (args.Length == 0) return;
            try {
                var client = new WebClientWithTimeout(TimeSpan.FromSeconds(10), maxLength: 1024 * 1024);
                Console.WriteLine($"Downloaded {client.DownloadData(args[0]).Length} bytes from {args[0]}");
            } catch (Exception ex) when (ex is WebException || ex is InvalidDataException) {
                Console.WriteLine($"Download refused: {ex.Message}");
            }
        }
    }
}
