using System;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// The link the user typed or dropped to import, as entered.
    /// </summary>
    public class ImportEventArgs : EventArgs
    {
        public ImportEventArgs(string importLink)
        {
            ImportLink = importLink;
        }

        public string ImportLink { get; private set; }
    }
}
