using System;
using System.Collections.Generic;
using System.IO;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// The process-wide engine state: the workspace defaults (kept in TValue6.wks), the licence and
    /// every live document.
    /// </summary>
    public class Workspace
    {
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

        internal readonly List<TValueDocument> Documents = new List<TValueDocument>();

        /// <summary>The document of the window that was activated last.</summary>
        public TValueDocument ActiveDocument { get; set; }

        public CashFlowSettings DefaultCashFlowSettings { get; private set; }
        public ComputeSettings DefaultComputeSettings { get; private set; }
        public AmortizationScheduleSettings DefaultAmortizationScheduleSettings { get; private set; }

        private Workspace()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Makes a document with the workspace defaults and no lines. A parent document (the one a
        /// window shows) needs a licence; without one this throws with [E 220].
        /// </summary>
        public TValueDocument CreateTValueDocument(bool isParent, bool useDefaults, long kind)
        {
            throw new NotImplementedException();
        }

        /// <summary>Installs a licence key file: 0 accepted, 1 accepted after a restart, 2 too many updates, else refused.</summary>
        public int UpdateKeyFile(string keyFile)
        {
            throw new NotImplementedException();
        }

        /// <summary>Re-applies the workspace defaults (event names and groups) to an open document.</summary>
        public void RefreshDocumentWorkspace(TValueDocument doc)
        {
            throw new NotImplementedException();
        }

        /// <summary>True when the licence carries the system tag with exactly this value.</summary>
        public static bool TagExistsWithValue(string tag, string value)
        {
            throw new NotImplementedException();
        }

        /// <summary>Reads a system tag of the licence; false when it is absent.</summary>
        public static bool TagGetSystemValue(string tag, ref string value)
        {
            throw new NotImplementedException();
        }
    }
}
