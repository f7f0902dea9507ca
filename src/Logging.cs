/*
 * Writes plain-text diagnostics to one log file in the current user's temp folder. Every write to
 * that file goes through File_Append, which opens, appends and closes the file and retries on
 * failure, so no handle stays open between calls and no write throws. CreateLogFile appends a
 * header block built from independent section builders that read the assembly, environment,
 * registry, screens, a configuration file, culture, printer and GAC. Log adds single timestamped
 * lines, and LogException frames exception details as a run of Log lines. The only shared state is
 * the fixed file path, rebuilt from the temp path and LOG_FILE on each call.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace TValueApp.Desktop
    {
    /// <summary>
    /// Class to provide logging functions for TValue 6.
    /// </summary>
    /// <remarks>
    /// This static class provides methods to create a log file and write to it.
    /// The log file name is "TValue6Log.txt" which is located in the
    /// temporary folder (%Temp%).
    /// </remarks>
    public static class Logging
        {
        /// <summary>
        /// Each public writer appends this name to Path.GetTempPath(), so all of them share one
        /// file in the user's temp folder.
        /// </summary>
        private const string LOG_FILE = "TValue6Log.txt";
        private const bool   LOG_ENABLED = true;
        private const string TEST_FILE = "TValue6Test.txt";
        /// <summary>
        /// CreateLogFile writes this row of asterisks first, so each header block stands out in a
        /// log that keeps growing across runs.
        /// </summary>
        private const string LOG_SEPARATOR = "********************************************************************************";

        /// <summary>
        /// Used with DELAY_TIME by the file helpers: up to 100 attempts with a 10 ms sleep after
        /// each failure, so a write that keeps failing gives up after about one second of sleeping
        /// plus the time spent on the attempts.
        /// </summary>
        private const int NUMBER_RETRIES = 100;
        private const int DELAY_TIME = 10;

        /// <summary>
        /// Create a log file with header information.
        /// </summary>
        public static void CreateLogFile ()
            {
            // Appends and never truncates, so earlier content stays unless DeleteLogFile ran
            // first. Each section is written by its own File_Append call, so a section whose write
            // still fails after the retries is simply missing while the later sections are still
            // written.
            string   path;
            string   line;

            bool IsDesktopVersion = IsDesktop ();

            // GetTempPath returns the folder with a trailing separator, which is why plain
            // concatenation gives a valid file path.
            path = Path.GetTempPath () + LOG_FILE;

            // The separator is followed by a blank line, and then the application section starts
            // the block.
            line = LOG_SEPARATOR + "\r\n\r\n";
            line += GetApplicationInformation ();
            File_Append (path, line);

            line = GetSystemInformation ();
            File_Append (path, line);

            // This section comes from registry values, while the one above comes from Environment,
            // so the log holds both views of the Windows version.
            line = GetAdditionalInformation ();
            File_Append (path, line);

            line = GetDisplayInformation ();
            File_Append (path, line);

            // Configuration and environment lookups catch their own exceptions and return a
            // message. The printer section reports a missing printer; other sections, such as
            // screens, can still throw out of this method.
            line = GetConfigurationInformation ();
            File_Append (path, line);

            line = GetCurrentCultureInformation ();
            File_Append (path, line);

            // The printer section returns a short message instead of throwing when no valid
            // default printer exists.
            line = GetPrinterInformation ();
            File_Append (path, line);

            // This last section checks the registry and then scans the GAC folders on disk.
            line = GetReportViewerInformation ();
            File_Append (path, line);
            }

        /// <summary>
        /// Log a message.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        public static void Log (string message)
            {
            // Each call writes one line made of the timestamp, a space, the message and CRLF. A
            // locked file can delay the call by about a second, after which the line is dropped
            // without an exception. A message that contains line breaks is written as it is, so
            // only its first line carries a timestamp.
            string  path;
            string  timeStamp;
            string  line;

            bool IsDesktopVersion = false;

            path = Path.GetTempPath () + LOG_FILE;

            // This builds a fixed-width, sortable timestamp: a 4-digit year, 2-digit month, day,
            // hour, minute and second, and 3-digit milliseconds. DateTime.Now is read once, so
            // every field comes from the same instant.
            DateTime now = DateTime.Now;
            timeStamp = string.Format ("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}.{6:000} ",
                now.Year,
                now.Month,
                now.Day,
                now.Hour,
                now.Minute,
                now.Second,
                now.Millisecond);
            // String concatenation treats a null message as empty, so such a call writes a line
            // holding only the timestamp.
            line = timeStamp + message + "\r\n";

            File_Append (path, line);
            }

        /// <summary>
        /// Log information about the exception.
        /// </summary>
        /// <param name="ex">The exception object.</param>
        /// <param name="message">A custom message describing the exception.</param>
        public static void LogException (Exception ex, string message)
            {
            // ex must be non-null, because its HResult is read first and a null would throw before
            // any line is written. The block is made of seven Log calls, each with its own
            // timestamp, framed by rows of plus signs.
            string hresult;

            // The X format prints the two's-complement bits of a negative value; for example, an
            // HResult of -2147024894 is written as 0x80070002.
            hresult = string.Format ("0x{0:X}", ex.HResult);

            Log ("++++++++++++++++++++++++++++++++++++++++");
            Log ("+ Exception:      " + message);
            // The extra CRLF on this line and the next three leaves a blank line after each of
            // them in the log.
            Log ("+ Message:        " + ex.Message + "\r\n");
            Log ("+ StackTrace:     " + ex.StackTrace + "\r\n");
            // Concatenation uses the inner exception's ToString, which includes its type, message
            // and stack trace; a null inner exception adds an empty string.
            Log ("+ InnerException: " + ex.InnerException + "\r\n");
            Log ("+ HResult:        " + hresult + "\r\n");
            Log ("++++++++++++++++++++++++++++++++++++++++");
            }

        /// <summary>
        /// Test to determine if the application is the Desktop Version.
        /// </summary>
        private static bool IsDesktop ()
            {
            // Only the file name of the AppDomain's configuration file is checked. A name
            // containing web.config in any letter case means not desktop, and any other name, such
            // as the .exe.config of a desktop executable, means desktop.
            string config;

            config = Path.GetFileName (AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            config = config.ToLower ();
            if (config.Contains ("web.config"))
                return false;

            return true;
            }

        /// <summary>
        /// Get information about the application.
        /// </summary>
        private static string GetApplicationInformation ()
            {
            // Describes the entry assembly, which is the executable that started the process and
            // not necessarily the assembly holding this class. It adds the process id so log lines
            // can be matched to a process.
            string info = "";

            Assembly assembly = Assembly.GetEntryAssembly ();
            AssemblyName assemblyName = assembly.GetName ();
            Process currentProcess = Process.GetCurrentProcess ();

            info = "TValue 6 Application Information:\r\n";
            info += "    AssemblyName.Name = " + assemblyName.Name + "\r\n";
            info += "    AssemblyName.Version = " + assemblyName.Version + "\r\n";
            info += "    AssemblyName.ProcessorArchitecture = " + assemblyName.ProcessorArchitecture + "\r\n";
            info += "    Process.Id = " + currentProcess.Id + "\r\n";
            info += "\r\n";

            return info;
            }

        /// <summary>
        /// Get information about TValue6.DLL.
        /// </summary>
        private static string GetTValue6DllInformation ()
            {
            string info = "";

            info = "TValue6.DLL Information:\r\n";
            info += "    " + EllaLinSoftware.TValue6Engine.Workspace.Build;
            info += "\r\n";

            return info;
            }

        /// <summary>
        /// Get system information.
        /// </summary>
        private static string GetSystemInformation ()
            {
            // Every value is read at call time. The line labelled SessionName holds the text from
            // GetApplicationEnvironment, not the raw variable.
            string info = "";
            int size;

            info = "System Information:\r\n";
            info += "    Environment.MachineName = " + Environment.MachineName + "\r\n";
            info += "    Environment.UserName = " + Environment.UserName + "\r\n";
            info += "    Environment.OSVersion = " + Environment.OSVersion.ToString () + "\r\n";
            info += "    Environment.OSVersion.Platform = " + Environment.OSVersion.Platform.ToString () + "\r\n";
            info += "    Environment.OSVersion.ServicePack = " + Environment.OSVersion.ServicePack + "\r\n";
            info += "    Environment.OSVersion.Version = " + Environment.OSVersion.Version.ToString () + "\r\n";
            info += "    Environment.Version = " + Environment.Version + "\r\n";
            info += "    Environment.CommandLine = " + Environment.CommandLine + "\r\n";
            info += "    Environment.CurrentDirectory = " + Environment.CurrentDirectory + "\r\n";
            info += "    Environment.SpecialFolder.ApplicationData (%AppData%) = " + Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData) + "\r\n";
            info += "    Environment.SpecialFolder.CommonApplicationData = " + Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData) + "\r\n";
            info += "    Environment.SessionName = " + GetApplicationEnvironment () + "\r\n";
            info += "    Path.GetTempPath (%Temp%) = " + Path.GetTempPath () + "\r\n";
            info += "\r\n";

            // Get sizes of primitive types.
            size = sizeof (bool);
            // sizeof on these built-in types gives byte counts fixed by the language, for example
            // 2 for char, so this block shows type sizes and not the machine's settings.
            info += "    sizeof(bool)    = " + size + "\r\n";
            size = sizeof (byte);
            info += "    sizeof(byte)    = " + size + "\r\n";
            size = sizeof (char);
            info += "    sizeof(char)    = " + size + "\r\n";
            size = sizeof (int);
            info += "    sizeof(int)     = " + size + "\r\n";
            size = sizeof (float);
            info += "    sizeof(float)   = " + size + "\r\n";
            size = sizeof (double);
            info += "    sizeof(double)  = " + size + "\r\n";
            size = sizeof (decimal);
            info += "    sizeof(decimal) = " + size + "\r\n";
            info += "\r\n";

            return info;
            }

        private static string GetAdditionalInformation ()
            {
            // Reads six values with Registry.GetValue, which returns the "Not Found" default when
            // a value name is absent. An empty string value is replaced by the same text. DWORD
            // values come back as integers, and ToString turns them into decimal text.
            string value;
            string info = "";

            value = Registry.GetValue (
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\",
                "CurrentMajorVersionNumber", "Not Found").ToString ();
            if (string.IsNullOrEmpty (value))
                value = "Not Found";

            string currentMajorVersionNumber = value;

            value = Registry.GetValue (
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\",
                "CurrentMinorVersionNumber", "Not Found").ToString ();
            if (string.IsNullOrEmpty (value))
                value = "Not Found";

            string currentMinorVersionNumber = value;

            value = Registry.GetValue (
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\",
                "CurrentBuildNumber", "Not Found").ToString ();
            if (string.IsNullOrEmpty (value))
                value = "Not Found";

            string currentBuildNumber = value;

            value = Registry.GetValue (
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\",
                "ReleaseId", "Not Found").ToString ();
            if (string.IsNullOrEmpty (value))
                value = "Not Found";

            string releaseId = value;

            value = Registry.GetValue (
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\",
                "ProductName", "Not Found").ToString ();
            if (string.IsNullOrEmpty (value))
                value = "Not Found";

            string productName = value;

            value = Registry.GetValue (
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\",
                "CurrentVersion", "Not Found").ToString ();
            if (string.IsNullOrEmpty (value))
                value = "Not Found";

            string currentVersion = value;

            // The section heading is added only after all six reads, so the result always lists
            // every name, each followed by its value or the Not Found text.
            info += "Additional Information:\r\n";
            info += "    CurrentMajorVersionNumber=" + currentMajorVersionNumber + "\r\n";
            info += "    CurrentMinorVersionNumber=" + currentMinorVersionNumber + "\r\n";
            info += "    CurrentBuildNumber=" + currentBuildNumber + "\r\n";
            info += "    ReleaseId=" + releaseId + "\r\n";
            info += "    ProductName=" + productName + "\r\n";
            info += "\tCurrentVersion=" + currentVersion + "\r\n";

            info += "\r\n";

            return info;
            }

        /// <summary>
        /// Get Display information.
        /// </summary>
        private static string GetDisplayInformation ()
            {
            // AllScreens lists every monitor. Bounds are in virtual-screen pixels, so a monitor
            // placed left of or above the primary one has a negative X or Y.
            Screen[] screens = Screen.AllScreens;

            string info = "Display Information:\r\n";

            // The count comes first; each screen then adds five lines followed by a blank line,
            // with its index taken from the array order.
            info += string.Format ("    Number of screens: {0}\r\n\r\n", screens.Length);
            for (int n = 0; n < screens.Length; n++)
                {
                info += string.Format ("    Screens[{0}].Bounds.X      = {1}\r\n", n, screens[n].Bounds.X);
                info += string.Format ("    Screens[{0}].Bounds.Y      = {1}\r\n", n, screens[n].Bounds.Y);
                info += string.Format ("    Screens[{0}].Bounds.Width  = {1}\r\n", n, screens[n].Bounds.Width);
                info += string.Format ("    Screens[{0}].Bounds.Height = {1}\r\n", n, screens[n].Bounds.Height);
                info += string.Format ("    Screens[{0}].Primary       = {1}\r\n", n, screens[n].Primary.ToString ());
                info += "\r\n";
                }

            return info;
            }

        private static string GetConfigurationInformation ()
            {
            // Reads the main window placement from an XML file under the roaming application data
            // folder. Any exception, including malformed XML or an unreadable file, is caught, and
            // the whole section then becomes a single failure line.
            string info;
            string path;
            string xml;
            string left = "Unknown";
            string top = "Unknown";
            string width = "Unknown";
            string height = "Unknown";

            // Attempt to read information from the configuration file.
            try
                {
                info = "Configuration File Information:\r\n";

                path = Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData);
                path = Path.Combine (path, "EllaLin Software\\TValue\\6.0\\TValueApp.config");

                // A missing file is reported together with the path that was tried, and the method
                // returns early without parsing.
                if (!File.Exists (path))
                    {
                    info += string.Format ("    Configuration file not found. path={0}\r\n\r\n", path);
                    return info;
                    }

                xml = File.ReadAllText (path);

                var doc = new XmlDocument ();
                doc.LoadXml (xml);

                // This absolute XPath matches only a root element named Configuration,
                // case-sensitive, with direct MainWindow children.
                XmlNodeList nodes = doc.SelectNodes ("/Configuration/MainWindow");

                if (nodes != null)
                    {
                    // Values are read only when exactly one MainWindow node exists; zero or
                    // several nodes leave all four values as Unknown, and the section is still
                    // printed.
                    if (nodes.Count == 1)
                        {
                        XmlNode node = nodes[0];
                        // The indexer returns null when a child element is missing, so reading
                        // InnerText then throws and the catch below replaces the whole section.
                        left = node["Left"].InnerText;
                        top = node["Top"].InnerText;
                        width = node["Width"].InnerText;
                        height = node["Height"].InnerText;
                        }
                    }

                info += "    Configuration file path:\r\n";
                info += "        " + path + "\r\n";
                info += "    Configuration/MainWindow:\r\n";
                info += string.Format ("        Left:   {0}\r\n", left);
                info += string.Format ("        Top:    {0}\r\n", top);
                info += string.Format ("        Width:  {0}\r\n", width);
                info += string.Format ("        Height: {0}\r\n", height);
                info += "\r\n";

                return info;
                }
            catch (Exception ex)
                {
                info = "GetConfigurationInformation failed. " + ex.Message + "\r\n";
                return info;
                }
            }

        /// <summary>
        /// Get information about the execution environment.
        /// </summary>
        private static string GetApplicationEnvironment ()
            {
            // The SessionName environment variable is upper-cased so that the checks below ignore
            // letter case. For example, RDP-Tcp#5 becomes 'RDP-TCP#5' and falls into the Remote
            // Desktop case.
            string sessionName;
            string environment;

            try
                {
                sessionName = Environment.GetEnvironmentVariable ("SessionName");
                if (sessionName == null)
                    {
                    // A missing variable gets its own message, which is different from the
                    // unknown-environment result for a value that matches no rule.
                    return "Unable to find SessionName. Environment is unknown.";
                    }

                sessionName = sessionName.ToUpper ();

                environment = string.Format ("'{0}' ", sessionName);
                // CONSOLE must match exactly, while the ICA and RDP checks below only test the
                // prefix; the first rule that matches decides the message.
                if (sessionName == "CONSOLE")
                    {
                    return environment + "Running on PC.";
                    }
                if (sessionName.StartsWith ("ICA"))
                    {
                    return environment + "Running on Citrix.";
                    }
                if (sessionName.StartsWith ("RDP"))
                    {
                    return environment + "Running on Terminal Server/Remote Desktop.";
                    }

                return environment + "Running on Unknown environment.";
                }
            catch (Exception ex)
                {
                environment = "GetApplicationEnvironment failed. " + ex.Message + "\r\n";
                return environment;
                }
            }

        private static string GetDriveInformation ()
            {
            DriveInfo[] drives;

            string info = "";
            info += "Drive Information:\r\n";

            drives = DriveInfo.GetDrives ();
            for (int n = 0; n < drives.Length; n++)
                {
                if (drives[n].IsReady)
                    {
                    info += string.Format ("    Drive {0}, TotalFreeSpace = {1:n0}\r\n", drives[n].Name, drives[n].TotalFreeSpace);
                    }
                }

            info += "\r\n";

            return info;
            }

        private static string GetCurrentCultureInformation ()
            {
            // Reports the current thread's culture, which governs culture-dependent formatting and
            // parsing on this thread. Each separator and symbol is shown as text and as hex code
            // units, so invisible characters can be told apart, such as a no-break space (0xA0)
            // and an ordinary space (0x20). The section ends with notes that compare the currency
            // separators with the number separators.
            CultureInfo currentCulture;

            string info = "";

            currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            info += "Culture Information:\r\n";
            info += "    CultureInfo.Name        = " + currentCulture.Name + "\r\n";
            info += "    CultureInfo.DisplayName = " + currentCulture.DisplayName + "\r\n";
            info += "    CultureInfo.EnglishName = " + currentCulture.EnglishName + "\r\n";
            info += "    CultureInfo.Calendar    = " + currentCulture.Calendar.ToString () + "\r\n";
            info += "\r\n";

            info += "    CultureInfo.DateTimeFormat.ShortDatePattern = " + currentCulture.DateTimeFormat.ShortDatePattern + "\r\n";
            info += "    CultureInfo.DateTimeFormat.DateSeparator    = " + currentCulture.DateTimeFormat.DateSeparator + "\r\n";
            info += "\r\n";

            // CurrencyGroupSeparator value
            string s = "";
            // Each UTF-16 code unit is printed in X format without leading zeros, so a comma
            // separator appears as a comma followed by 0x2C.
            for (int n = 0; n < currentCulture.NumberFormat.CurrencyGroupSeparator.Length; n++)
                {
                int ch = currentCulture.NumberFormat.CurrencyGroupSeparator[n];
                s += string.Format ("0x{0:X} ", ch);
                }
            info += "    CultureInfo.NumberFormat.CurrencyGroupSeparator   = " + currentCulture.NumberFormat.CurrencyGroupSeparator + " " + s + "\r\n";

            // CurrencyDecimalSeparator value
            s = "";
            for (int n = 0; n < currentCulture.NumberFormat.CurrencyDecimalSeparator.Length; n++)
                {
                int ch = currentCulture.NumberFormat.CurrencyDecimalSeparator[n];
                s += string.Format ("0x{0:X} ", ch);
                }
            info += "    CultureInfo.NumberFormat.CurrencyDecimalSeparator = " + currentCulture.NumberFormat.CurrencyDecimalSeparator + " " + s + "\r\n";

            // CurrencySymbol value
            s = "";
            for (int n = 0; n < currentCulture.NumberFormat.CurrencySymbol.Length; n++)
                {
                int ch = currentCulture.NumberFormat.CurrencySymbol[n];
                s += string.Format ("0x{0:X} ", ch);
                }
            info += "    CultureInfo.NumberFormat.CurrencySymbol           = " + currentCulture.NumberFormat.CurrencySymbol + " " + s + "\r\n";

            info += "\r\n";

            s = "";
            for (int n = 0; n < currentCulture.NumberFormat.NumberGroupSeparator.Length; n++)
                {
                int ch = currentCulture.NumberFormat.NumberGroupSeparator[n];
                s += string.Format ("0x{0:X} ", ch);
                }
            info += "    CultureInfo.NumberFormat.NumberGroupSeparator     = " + currentCulture.NumberFormat.NumberGroupSeparator + " " + s + "\r\n";

            s = "";
            for (int n = 0; n < currentCulture.NumberFormat.NumberDecimalSeparator.Length; n++)
                {
                int ch = currentCulture.NumberFormat.NumberDecimalSeparator[n];
                s += string.Format ("0x{0:X} ", ch);
                }
            info += "    CultureInfo.NumberFormat.NumberDecimalSeparator   = " + currentCulture.NumberFormat.NumberDecimalSeparator + " " + s + "\r\n";

            info += "\r\n";

            s = "";
            for (int n = 0; n < currentCulture.NumberFormat.PercentGroupSeparator.Length; n++)
                {
                int ch = currentCulture.NumberFormat.PercentGroupSeparator[n];
                s += string.Format ("0x{0:X} ", ch);
                }
            info += "    CultureInfo.NumberFormat.PercentGroupSeparator    = " + currentCulture.NumberFormat.PercentGroupSeparator + " " + s + "\r\n";

            s = "";
            for (int n = 0; n < currentCulture.NumberFormat.PercentDecimalSeparator.Length; n++)
                {
                int ch = currentCulture.NumberFormat.PercentDecimalSeparator[n];
                s += string.Format ("0x{0:X} ", ch);
                }
            info += "    CultureInfo.NumberFormat.PercentDecimalSeparator  = " + currentCulture.NumberFormat.PercentDecimalSeparator + " " + s + "\r\n";

            // PercentSymbol value
            s = "";
            for (int n = 0; n < currentCulture.NumberFormat.PercentSymbol.Length; n++)
                {
                int ch = currentCulture.NumberFormat.PercentSymbol[n];
                s += string.Format ("0x{0:X} ", ch);
                }
            info += "    CultureInfo.NumberFormat.PercentSymbol            = " + currentCulture.NumberFormat.PercentSymbol + " " + s + "\r\n";

            info += "\r\n";

            // Determine if currency and number values are consistent.
            string notes = "";
            // Lengths are compared first, so the loop over characters never indexes past the end
            // of the shorter string.
            if (currentCulture.NumberFormat.CurrencyGroupSeparator.Length != currentCulture.NumberFormat.NumberGroupSeparator.Length)
                {
                notes += "    Note: CurrencyGroupSeparator and NumberGroupSeparator have different lengths.\r\n";
                }
            else
                {
                // One note is added for each position that differs, so a two-character pair that
                // differs in both positions adds the same note twice.
                for (int n = 0; n < currentCulture.NumberFormat.CurrencyGroupSeparator.Length; n++)
                    {
                    if (currentCulture.NumberFormat.CurrencyGroupSeparator[n] != currentCulture.NumberFormat.NumberGroupSeparator[n])
                        {
                        notes += "    Note: CurrencyGroupSeparator and NumberGroupSeparator are not equal.\r\n";
                        }
                    }
                }

            // The decimal separators go through the same check, using the length test first and
            // then a comparison at each position.
            if (currentCulture.NumberFormat.CurrencyDecimalSeparator.Length != currentCulture.NumberFormat.NumberDecimalSeparator.Length)
                {
                notes += "    Note: CurrencyDecimalSeparator and NumberDecimalSeparator have different lengths.\r\n";
                }
            else
                {
                for (int n = 0; n < currentCulture.NumberFormat.CurrencyDecimalSeparator.Length; n++)
                    {
                    if (currentCulture.NumberFormat.CurrencyDecimalSeparator[n] != currentCulture.NumberFormat.NumberDecimalSeparator[n])
                        {
                        notes += "    Note: CurrencyDecimalSeparator and NumberDecimalSeparator are not equal.\r\n";
                        }
                    }
                }

            // Empty notes mean no mismatch was found in either pair.
            if (notes == "")
                {
                notes = "    Currency and Number values for Group Separators and Decimal Separators are consistent.\r\n";
                }

            info += notes + "\r\n";
            return info;
            }

        private static string GetAllCultureInformation ()
            {
            CultureInfo[] cultures;

            string info = "";

            // Name, ShortDatePattern, CurrencyGroupSeparator, CurrencyDecimalSeparator
            cultures = CultureInfo.GetCultures (CultureTypes.AllCultures);
            for (int n = 0; n < cultures.Length; n++)
                {
                info += string.Format ("Name = {0,-50} ", cultures[n].DisplayName);
                info += string.Format ("Date = {0,-12}", cultures[n].DateTimeFormat.ShortDatePattern);
                info += string.Format ("GrpSep = {0,-3}", cultures[n].NumberFormat.CurrencyGroupSeparator);
                info += string.Format ("DecSep = {0,-3}", cultures[n].NumberFormat.CurrencyDecimalSeparator);
                info += string.Format ("\r\n");
                }

            info += "\r\n";

            return info;
            }

        private static string GetAllDateSeparators ()
            {
            CultureInfo[] cultures;

            string info = "";

            cultures = CultureInfo.GetCultures (CultureTypes.AllCultures);
            for (int n = 0; n < cultures.Length; n++)
                {
                string name = cultures[n].DisplayName;
                string d = cultures[n].DateTimeFormat.DateSeparator;
                if (!info.Contains (d))
                    {
                    info += d;
                    }
                }

            info += "\r\n";

            return info;
            }

        private static string GetPrinterInformation ()
            {
            PrinterSettings settings;
            string value;

            string info = "";
            info += "Printer Information:\r\n";

            // The constructor returns the default printer's settings. With no printer installed
            // they are not valid, and the properties read below would throw
            // InvalidPrinterException.
            settings = new PrinterSettings ();
            if (settings == null || !settings.IsValid)
                {
                // On this path info is replaced rather than appended, so the result is only this
                // message and a blank line, without the Printer Information heading.
                info = "    Unable to get Printer Information.\r\n\r\n";
                return info;
                }

            // PageSettings reports Bounds and Margins in hundredths of an inch, so a Width of 850
            // means 8.5 inches.
            info += "    Printer Name:     " + settings.PrinterName + "\r\n";
            info += "    IsDefaultPrinter: " + settings.IsDefaultPrinter + "\r\n";
            info += "    Landscape:        " + settings.DefaultPageSettings.Landscape.ToString () + "\r\n";
            value = string.Format ("    Bounds:           X={0}, Y={1}, Width={2}, Height={3}",
                settings.DefaultPageSettings.Bounds.X,
                settings.DefaultPageSettings.Bounds.Y,
                settings.DefaultPageSettings.Bounds.Width,
                settings.DefaultPageSettings.Bounds.Height);
            info += value + "\r\n";

            value = string.Format ("    Margins:          Left={0}, Top={1}, Right={2}, Bottom={3}",
                settings.DefaultPageSettings.Margins.Left,
                settings.DefaultPageSettings.Margins.Top,
                settings.DefaultPageSettings.Margins.Right,
                settings.DefaultPageSettings.Margins.Bottom);
            info += value + "\r\n";

            info += "    Paper Name:       " + settings.DefaultPageSettings.PaperSize.PaperName + "\r\n";

            info += "\r\n";

            return info;
            }

        private static string GetReportViewerInformation ()
            {
            // Checks an Install value under the WOW6432Node branch, where 64-bit Windows keeps
            // 32-bit registry entries, and then appends a listing of the matching GAC folders.
            string info = "";

            // Existence is tested separately because RegistryKeyValue returns an empty string both
            // for a missing value and for an empty one.
            bool valueExists = RegistryValueExists ("HKLM", "SOFTWARE\\WOW6432Node\\Microsoft\\ReportViewer\\v10.0", "Install");
            if (valueExists == false)
                {
                info += "Report Viewer not found.\r\n";
                }
            else
                {
                string value = RegistryKeyValue ("HKLM", "SOFTWARE\\WOW6432Node\\Microsoft\\ReportViewer\\v10.0", "Install");
                info += string.Format ("Report Viewer found. Install value = {0}\r\n", value);
                }

            info += "\r\n";

            info += ReportViewerInfo_2 ();
            info += ReportViewerInfo_4 ();

            return info;
            }

        /// <summary>
        /// Delete the log file.
        /// </summary>
        public static void DeleteLogFile ()
            {
            // Uses the same path as the writers. After deletion, the next Log or CreateLogFile
            // call creates a new file, because AppendAllText creates a file that is missing.
            string path;

            path = Path.GetTempPath () + LOG_FILE;

            File_Delete (path);
            }

        private static void File_Delete (string path)
            {
            // File.Delete raises no error when the file does not exist, so a missing log ends the
            // loop on the first try. Other failures, such as a lock held by another process, are
            // retried NUMBER_RETRIES times with DELAY_TIME ms sleeps and then given up without
            // throwing.
            int nRetry = 0;
            bool ok = false;

            while (ok == false && nRetry < NUMBER_RETRIES)
                {
                try
                    {
                    File.Delete (path);
                    ok = true;
                    }
                catch (Exception ex)
                    {
                    string msg = ex.Message;
                    nRetry++;
                    System.Threading.Thread.Sleep (DELAY_TIME);
                    }
                }
            }

        private static void File_Rename (string pathOld, string pathNew)
            {
            File.Move (pathOld, pathNew);
            }

        private static void File_Append (string path, string line)
            {
            // Each attempt opens, appends and closes the file, and creates it when missing. After
            // NUMBER_RETRIES failed attempts the text is discarded and the caller continues, so
            // logging never raises an exception to its caller.
            int nRetry = 0;
            bool ok = false;

            while (ok == false && nRetry < NUMBER_RETRIES)
                {
                try
                    {
                    File.AppendAllText (path, line);
                    ok = true;
                    }
                catch (Exception ex)
                    {
                    string msg = ex.Message;
                    nRetry++;
                    System.Threading.Thread.Sleep (DELAY_TIME);
                    }
                }
            }

        private static string File_Read (string path)
            {
            int nRetry = 0;
            bool ok = false;
            string data = "";

            while (ok == false && nRetry < NUMBER_RETRIES)
                {
                try
                    {
                    data = File.ReadAllText (path);
                    ok = true;
                    }
                catch (Exception ex)
                    {
                    string msg = ex.Message;
                    nRetry++;
                    System.Threading.Thread.Sleep (DELAY_TIME);
                    }
                }

            return data;
            }

        private static bool RegistryValueExists (string hive, string registryRoot, string valueName)
            {
            // Only the hive name "HKLM" is recognised; any other string, or a key that cannot be
            // opened, gives false. The key is opened read-only and closed before the result is
            // decided, and a value that exists with empty content still counts as present.
            RegistryKey registryKey;

            switch (hive)
                {
                case "HKLM":
                    registryKey = Registry.LocalMachine.OpenSubKey (registryRoot, false);
                    if (registryKey == null)
                        return false;
                    break;
                default:
                    return false;
                }

            object o = registryKey.GetValue (valueName);
            registryKey.Close ();
            if (o == null)
                {
                return false;
                }
            return true;
            }

        private static string RegistryKeyValue (string hive, string registryRoot, string valueName)
            {
            // Follows the same hive rule and returns an empty string for an unknown hive, a
            // missing key or a missing value; otherwise it returns the value's ToString, so a
            // DWORD comes back as decimal text.
            RegistryKey registryKey;
            object o;
            string sValue = "";

            switch (hive)
                {
                case "HKLM":
                    registryKey = Registry.LocalMachine.OpenSubKey (registryRoot, false);
                    if (registryKey != null)
                        {
                        o = registryKey.GetValue (valueName);
                        registryKey.Close ();
                        if (o != null)
                            {
                            sValue = o.ToString ();
                            }
                        }
                    break;
                }

            return sValue;
            }

        public static string ReportViewerInfo_2 ()
            {
            string assemblyFolder = Environment.ExpandEnvironmentVariables ("%windir%\\assembly");
            var asmFiles = Directory.EnumerateFiles (assemblyFolder);
            return "";
            }

        public static string ReportViewerInfo_4 ()
            {
            // Walks the four GAC folders under %systemroot%\assembly and skips any that do not
            // exist. It lists each immediate subfolder whose full path contains ReportViewer, with
            // case-sensitive matching. GAC subfolders carry assembly names, so for example a
            // GAC_MSIL\Microsoft.ReportViewer.WinForms folder would be listed. With no match, only
            // the heading and a blank line are returned.
            string assemblyFolder;
            string bitTypeFolder;
            string[] assemblyFolders;

            string info = "";

            // The names of the four GAC folders to search.
            var gacList = new System.Collections.Generic.List<string> { "GAC", "GAC_32", "GAC_64", "GAC_MSIL" };

            info += "GAC contains:\r\n";

            for (int i = 0; i < gacList.Count; i++)
                {
                bitTypeFolder = gacList[i];
                assemblyFolder = Environment.ExpandEnvironmentVariables ("%systemroot%\\assembly") + "\\" + bitTypeFolder;
                if (Directory.Exists (assemblyFolder))
                    {
                    // GetDirectories returns full paths, so the Contains test below sees the whole
                    // path and not just the folder name.
                    assemblyFolders = Directory.GetDirectories (assemblyFolder);
                    for (int n = 0; n < assemblyFolders.Length; n++)
                        {
                        if (assemblyFolders[n].Contains ("ReportViewer"))
                            {
                            info += "    " + assemblyFolders[n] + "\r\n";
                            }
                        }
                    }
                }

            info += "\r\n";

            return info;
            }
        /// <summary>
        /// Perform test file data operations.
        /// </summary>
        public static void TestFileOperations ()
            {
            // Writes, reads back, appends to and deletes a separate test file under the common
            // application data folder, logging the result of each step. The first failed write,
            // read or append stops the sequence. The folder must already exist, because
            // AppendAllText does not create directories, so a missing folder is logged as a failed
            // write.
            string filePath;
            string line1 = "This is line 1.\r\n";
            string line2 = "This is line 2.\r\n";
            string fileData;
            Exception ex;

            filePath = Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData);
            filePath += "\\EllaLin Software\\TValue 6\\TValue6Test.txt";

            Log ("TestFileOperations: path = " + filePath);

            // The file calls are made directly, not through the retrying helpers that never
            // throw, so that a failure reaches its catch below with its own message.

            // Write
            try
                {
                File.AppendAllText (filePath, line1);
                Log ("TestFileOperations: Write OK.");
                }
            catch (Exception e)
                {
                ex = e;
                Log ("TestFileOperations: Write Failed. " + ex.Message);
                return;
                }

            // Read
            try
                {
                fileData = File.ReadAllText (filePath);
                // The exact match assumes the file held nothing before this run. Leftover text,
                // for example from an earlier run whose delete failed, is logged as incorrect
                // data, but the steps still go on.
                if (fileData == line1)
                    {
                    Log ("TestFileOperations: Read OK.");
                    }
                else
                    {
                    Log ("TestFileOperations: Read Failed, data is incorrect.");
                    }
                }
            catch (Exception e)
                {
                ex = e;
                Log ("TestFileOperations: Read Failed. " + ex.Message);
                return;
                }

            // Write Append
            try
                {
                File.AppendAllText (filePath, line2);
                Log ("TestFileOperations: Write Append OK.");
                }
            catch (Exception e)
                {
                ex = e;
                Log ("TestFileOperations: Write Append Failed. " + ex.Message);
                return;
                }

            // Delete
            try
                {
                // This is the last step, so its failure is only logged; the file then stays behind
                // and the next run's read check will see extra data.
                File.Delete (filePath);
                // The extra CRLF leaves a blank line after the test report in the log.
                Log ("TestFileOperations: Delete OK.\r\n");
                }
            catch (Exception e)
                {
                ex = e;
                Log ("TestFileOperations: Delete Failed. " + ex.Message);
                }
            }

        public static void TestDllOperations ()
            {
            // Writes only its own name to the log and has no other effect.
            Log ("TestDllOperations");
            }
        }
    }
