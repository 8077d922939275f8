using System;
using Solbenex.Components.Common;

namespace LanviRo.Infrastructure.Themes
{
    /// <summary>
    /// Open browser for store authorization
    /// </summary>
    public class OpenBrowserForStoreAuthCommand : CancelableCommandBase
    {
        /// <summary>
        /// Store Item
        /// </summary>
        public String Asin { get; private set; }

        /// <summary>
        /// Device Serial number (dsn)
        /// </summary>
        public String Did { get; private set; }

        /// <summary>
        /// Auth link to open
        /// </summary>
        public String AuthLink { get; private set; }

        /// <summary>
        /// is browser open success
        /// </summary>
        public Boolean IsBrowserSuccessful { get; private set; }

        /// <summary>
        /// Link Code
        /// </summary>
        public String Plc { get; private set; }
              

        /// <summary>
        /// Constructor
        /// </summary>
        public OpenBrowserForStoreAuthCommand(String did, String asin)
        {
            // Both values are kept so that execution can request the auth link later without
            // taking arguments.
            Did = did;
            Asin = asin;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void ExecuteCommand()
        {
            string plc;

            // The link code comes back through the out parameter together with the link. It is
            // exposed as Plc so the caller can pass it to UserLinkPollCommand.
            AuthLink = ThemeManager.GetAuthLink(Did, Asin, out plc);
            // Plc is set before the browser opens, so it is available even when
            // IsBrowserSuccessful is false.
            Plc = plc;

            // Open browser
            IsBrowserSuccessful = CommonFunctions.OpenBrowser(AuthLink);
        }
    }
}
