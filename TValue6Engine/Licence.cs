// Licence stand-in. The engine's licence comes only from a key file installed by
// Workspace.UpdateKeyFile; this stand-in refuses every key, makes none and has no setting, date or
// flag that passes it. So there is never a licence: parent documents are refused with [E 220],
// system tags are absent and the program reports an evaluation copy.
using System;

namespace EllaLinSoftware.TValue6Engine
{
    internal static class Licence
    {
        public static string ActivationStatus { get { throw new NotImplementedException(); } }
        public static string SerialNumber { get { throw new NotImplementedException(); } }
        public static string Expiration { get { throw new NotImplementedException(); } }
    }
}
