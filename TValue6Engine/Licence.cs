// Licence stand-in. The engine's licence comes only from a key file installed by
// Workspace.UpdateKeyFile; this stand-in refuses every key, makes none and has no setting, date or
// flag that passes it. So there is never a licence: parent documents are refused with [E 220],
// system tags are absent and the program reports an evaluation copy.

namespace EllaLinSoftware.TValue6Engine
{
    internal static class Licence
    {
        /// <summary>The code UpdateKeyFile returns for a refused key (0, 1 and 2 mean accepted or used up).</summary>
        internal const int KeyRefused = 3;

        /// <summary>Never true: no key is ever installed.</summary>
        internal static bool IsLicensed { get { return false; } }

        public static string ActivationStatus { get { return "Not activated"; } }
        public static string SerialNumber { get { return "None"; } }
        public static string Expiration { get { return "None"; } }

        /// <summary>Refuses the key file, whatever it holds; nothing is written.</summary>
        internal static int InstallKeyFile(string keyFile)
        {
            return KeyRefused;
        }

        /// <summary>The keys that only a licence answers (GetString never reads them from the tags).</summary>
        internal static bool IsLicenceKey(string key)
        {
            return key == "ACTIVE" || key == "SERIALNUMBER" || key == "EDITION" || key == "EXPIRATION";
        }

        /// <summary>A licence string such as "ACTIVE"; null, as there is no licence.</summary>
        internal static string GetString(string key)
        {
            return null;
        }

        /// <summary>System tags ("APRInfo", "Per") come only from a licence, so there are none.</summary>
        internal static bool TryGetSystemTag(string tag, out string value)
        {
            value = null;
            return false;
        }
    }
}
