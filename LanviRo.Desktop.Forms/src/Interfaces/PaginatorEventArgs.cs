using System;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The result page the user asked for; pages start at 1.
    /// </summary>
    public class PaginatorEventArgs : EventArgs
    {
        public PaginatorEventArgs(int page)
        {
            Page = page;
        }

        public int Page { get; private set; }
    }
}
