using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// The process-wide engine state: the workspace defaults (kept in TValue6.wks), the licence and
    /// every live document.
    /// </summary>
    /// <remarks>
    /// TValue6.wks is a text file: a header line, then one "key=value" line per saved tag, then a
    /// "Groups: N" line followed by N group lines and an "Events: N" line followed by N event lines.
    /// OptionsVM.ResetOptions deletes the two blocks by hand, so only SaveSettingsAsDefault(All)
    /// writes them; every other save keeps the blocks as they stand in the file.
    /// </remarks>
    public class Workspace
    {
        internal const string FileName = "TValue6.wks";
        private const string FileHeader = "TValue 6 Workspace";
        internal const string GroupsHeader = "Groups: ";
        internal const string EventsHeader = "Events: ";

        private static Workspace singletonInstance;

        /// <summary>The engine's build string, logged and shown on the Info page.</summary>
        public static string Build { get { return "6.0.0.1"; } }

        /// <summary>The one workspace of this process, made on first use.</summary>
        public static Workspace SingletonInstance
        {
            get { return singletonInstance ?? (singletonInstance = new Workspace()); }
        }

        /// <summary>The folder of TValue6.wks. Tests point it at a folder of their own.</summary>
        internal static string DataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EllaLin Software", "TValue 6");

        /// <summary>Forgets the workspace, so the next SingletonInstance reads the defaults file again.</summary>
        internal static void Reset() { singletonInstance = null; }

        internal static string FilePath { get { return Path.Combine(DataFolder, FileName); } }

        internal readonly List<TValueDocument> Documents = new List<TValueDocument>();

        /// <summary>The saved defaults, shared by the three default settings objects.</summary>
        internal readonly SortedDictionary<string, string> Tags = new SortedDictionary<string, string>(StringComparer.Ordinal);

        /// <summary>The Groups and Events blocks as read at start; null when the file has none.</summary>
        internal List<string> SavedGroupLines { get; private set; }
        internal List<string> SavedEventLines { get; private set; }

        /// <summary>The document of the window that was activated last.</summary>
        public TValueDocument ActiveDocument { get; set; }

        public CashFlowSettings DefaultCashFlowSettings { get; private set; }
        public ComputeSettings DefaultComputeSettings { get; private set; }
        public AmortizationScheduleSettings DefaultAmortizationScheduleSettings { get; private set; }

        private Workspace()
        {
            bool exists = File.Exists(FilePath);
            if (exists)
            {
                List<string> groups, events;
                ReadFile(Tags, out groups, out events);
                SavedGroupLines = groups;
                SavedEventLines = events;
            }

            DefaultCashFlowSettings = new CashFlowSettings(this, null);
            DefaultComputeSettings = new ComputeSettings(this, null);
            DefaultAmortizationScheduleSettings = new AmortizationScheduleSettings(this);

            // ResetOptions reads the file without a check, so it is made on first use.
            if (!exists)
                WriteFile(true);
        }

        /// <summary>
        /// Makes a document with the workspace defaults and no lines. A parent document (the one a
        /// window shows) needs a licence; without one this throws with [E 220].
        /// </summary>
        public TValueDocument CreateTValueDocument(bool isParent, bool useDefaults, long kind)
        {
            if (isParent && !Licence.IsLicensed)
                throw new InvalidOperationException("TValue 6 is not registered on this computer, so no document window can be opened. [E 220]");

            TValueDocument document = new TValueDocument(this);
            Documents.Add(document);
            return document;
        }

        /// <summary>Installs a licence key file: 0 accepted, 1 accepted after a restart, 2 too many updates, else refused.</summary>
        public int UpdateKeyFile(string keyFile)
        {
            return Licence.InstallKeyFile(keyFile);
        }

        /// <summary>Re-applies the workspace defaults (event names and groups) to an open document.</summary>
        public void RefreshDocumentWorkspace(TValueDocument doc)
        {
            if (doc == null || doc.CashFlowSettings == null || doc.CashFlowSettings == DefaultCashFlowSettings)
                return;
            doc.CashFlowSettings.CopyGroupsAndEvents(DefaultCashFlowSettings, false);
        }

        /// <summary>True when the licence carries the system tag with exactly this value.</summary>
        public static bool TagExistsWithValue(string tag, string value)
        {
            string text;
            return Licence.TryGetSystemTag(tag, out text) && text == value;
        }

        /// <summary>Reads a system tag of the licence; false when it is absent.</summary>
        public static bool TagGetSystemValue(string tag, ref string value)
        {
            string text;
            if (!Licence.TryGetSystemTag(tag, out text))
                return false;
            value = text;
            return true;
        }

        /// <summary>The settings of the workspace defaults and of every live document.</summary>
        internal IEnumerable<CashFlowSettings> AllCashFlowSettings()
        {
            if (DefaultCashFlowSettings != null)
                yield return DefaultCashFlowSettings;
            foreach (TValueDocument document in Documents)
                if (document.CashFlowSettings != null)
                    yield return document.CashFlowSettings;
        }

        /// <summary>Sets the default objects from the tags again, after a tag was deleted.</summary>
        internal void ApplyTags()
        {
            DefaultCashFlowSettings.ApplyTags();
            DefaultComputeSettings.ApplyTags();
        }

        #region TValue6.wks

        /// <summary>
        /// Writes the header and the tags, then the Groups and Events blocks: from the default
        /// cash-flow settings when writeGroupsAndEvents, otherwise as they stand in the file now.
        /// </summary>
        internal void WriteFile(bool writeGroupsAndEvents)
        {
            List<string> groups = null, events = null;
            if (writeGroupsAndEvents)
            {
                groups = DefaultCashFlowSettings.GroupLines();
                events = DefaultCashFlowSettings.EventLines();
            }
            else if (File.Exists(FilePath))
            {
                ReadFile(new SortedDictionary<string, string>(), out groups, out events);
            }

            List<string> lines = new List<string> { FileHeader };
            foreach (KeyValuePair<string, string> tag in Tags)
                lines.Add(tag.Key + "=" + Escape(tag.Value));
            if (groups != null)
            {
                lines.Add(GroupsHeader + groups.Count);
                lines.AddRange(groups);
            }
            if (events != null)
            {
                lines.Add(EventsHeader + events.Count);
                lines.AddRange(events);
            }

            Directory.CreateDirectory(DataFolder);
            File.WriteAllLines(FilePath, lines.ToArray());
        }

        private static void ReadFile(IDictionary<string, string> tags, out List<string> groups, out List<string> events)
        {
            groups = null;
            events = null;
            string[] lines = File.ReadAllLines(FilePath);
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i];
                bool isGroups = line.StartsWith(GroupsHeader);
                if (isGroups || line.StartsWith(EventsHeader))
                {
                    int count = int.Parse(line.Substring((isGroups ? GroupsHeader : EventsHeader).Length));
                    List<string> block = lines.Skip(i + 1).Take(count).ToList();
                    if (isGroups)
                        groups = block;
                    else
                        events = block;
                    i += count;
                }
                else
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                        tags[line.Substring(0, equals)] = Unescape(line.Substring(equals + 1));
                }
            }
        }

        /// <summary>Keeps a value on one line of the file (a name may hold a tab or a line break).</summary>
        internal static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        internal static string Unescape(string text)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    i++;
                    c = text[i] == 't' ? '\t' : text[i] == 'r' ? '\r' : text[i] == 'n' ? '\n' : text[i];
                }
                result.Append(c);
            }
            return result.ToString();
        }

        #endregion
    }
}
