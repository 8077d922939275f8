/*
 * Shared text for empty descriptions, and a helper that drops a StringBuilder's last character to
 * trim trailing separators.
 */
namespace Solbenex.Components.DeviceAdapters
{
    using System.Text;

    internal static class Constants
    {
        public const string EmptyValue = "<Empty>";
    }

    internal static class StringBuilderExtensions
    {
        public static void RemoveTrailing(this StringBuilder sb)
        {
            if (sb.Length > 0)
            {
                sb.Length -= 1;  // remove trailing character
            }
        }
    }
}
