using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;

namespace ConfiguratorUI
{
    /// <summary>
    /// The Windows settings that MainWindow changes. Each call returns 1 when its change was made
    /// and 0 when not, except Admin, which returns -1 when done.
    /// </summary>
    public static class SettingsCall
    {
        public static int Admin()
        {
            string user = Environment.UserName;
            // Adding a user who is already a member fails, so the listing decides the result.
            RunCommand("net", "localgroup Administrators \"" + user + "\" /add", out _);
            RunCommand("net", "localgroup Administrators", out string members);
            // Members are listed one per line, domain accounts as DOMAIN\user.
            bool isListed = members.Split('\n').Select(line => line.Trim()).Any(line =>
                line.Equals(user, StringComparison.OrdinalIgnoreCase) || line.EndsWith("\\" + user, StringComparison.OrdinalIgnoreCase));
            return isListed ? -1 : 0;
        }

        public static int Update()
        {
            return RunCommand("UsoClient", "StartScan", out _) ? 1 : 0;
        }

        public static int Firewall()
        {
            bool allAdded = true;
            foreach (string program in new[] { @"C:\cncm\cncm.exe", @"C:\cnct\cnct.exe" })
            {
                string name = program.Substring(program.LastIndexOf('\\') + 1);
                foreach (string direction in new[] { "in", "out" })
                {
                    allAdded &= RunCommand("netsh", $"advfirewall firewall add rule name=\"{name}\" dir={direction} action=allow program=\"{program}\" enable=yes", out _);
                }
            }
            return allAdded ? 1 : 0;
        }

        public static int Power()
        {
            // SCHEME_MIN is the High performance plan. A timeout of 0 means never.
            string[] settings =
            {
                "/setactive SCHEME_MIN",
                "/change monitor-timeout-ac 0",
                "/change disk-timeout-ac 0",
                "/change standby-timeout-ac 0",
                "/change hibernate-timeout-ac 0",
            };
            bool allSet = true;
            foreach (string setting in settings)
            {
                allSet &= RunCommand("powercfg", setting, out _);
            }
            return allSet ? 1 : 0;
        }

        public static int TimeAndRegion()
        {
            try
            {
                // English (United States) number formats give the decimal point that G-code needs.
                using (RegistryKey international = Registry.CurrentUser.CreateSubKey(@"Control Panel\International"))
                {
                    international.SetValue("LocaleName", "en-US");
                    international.SetValue("sDecimal", ".");
                    international.SetValue("sThousand", ",");
                }
                // NTP sets the clock automatically from the time server.
                using (RegistryKey timeParameters = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(@"SYSTEM\CurrentControlSet\Services\W32Time\Parameters"))
                {
                    timeParameters.SetValue("Type", "NTP");
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 1;
        }

        public static int Notepad()
        {
            // The default value of the Notepad++ key is its install folder. A 32-bit Notepad++ on
            // 64-bit Windows registers it in the 32-bit view.
            string folder = null;
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (RegistryKey notepadKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(@"SOFTWARE\Notepad++"))
                {
                    folder = notepadKey?.GetValue("") as string;
                }
                if (folder != null)
                {
                    break;
                }
            }
            if (folder == null)
            {
                return 0;
            }
            using (RegistryKey command = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Notepad++_file\shell\open\command"))
            {
                command.SetValue("", "\"" + folder + "\\notepad++.exe\" \"%1\"");
            }
            foreach (string extension in new[] { ".nc", ".tap", ".cnc" })
            {
                using (RegistryKey extensionKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + extension))
                {
                    extensionKey.SetValue("", "Notepad++_file");
                }
            }
            return 1;
        }

        public static int UACSettings()
        {
            try
            {
                // 0 elevates administrators without a prompt, and not on the secure desktop.
                using (RegistryKey policies = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System"))
                {
                    policies.SetValue("ConsentPromptBehaviorAdmin", 0, RegistryValueKind.DWord);
                    policies.SetValue("PromptOnSecureDesktop", 0, RegistryValueKind.DWord);
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 1;
        }

        private static bool RunCommand(string fileName, string arguments, out string output)
        {
            // The bare name lets Windows find the command on its path.
            Process process = new Process();
            process.StartInfo = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            process.Start();
            output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode == 0;
        }
    }
}
