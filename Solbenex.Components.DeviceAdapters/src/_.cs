/*
 * Holds the placeholder text for empty summaries and an extension that drops a StringBuilder's
 * last character.
 */
using System;
using System.Text;

namespace Solbenex.Components.DeviceAdapters {
    /// <summary>
    /// General-purpose unavoidable stuff.
    /// </summary>
    internal static class _ {

        public const String EmptyValue = "<Empty>";

        public static void RemoveTrailing(this StringBuilder sb) {
            // An empty builder stays unchanged.
            if (sb.Length > 0) {
                sb.Length--;
            }
        }
    }
}
