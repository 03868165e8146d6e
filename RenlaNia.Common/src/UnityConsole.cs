using System;
using UnityEngine;

namespace RenlaNia.Common {
    public static class UnityConsole {
        /// <summary>
        /// Logs "[tag] " followed by string.Format(format, args) through Debug.Log.
        /// </summary>
        public static void LogFormat(string tag, string format, params object[] args) {
            Debug.Log("[" + tag + "] " + string.Format(format, args));
        }
    }
}
