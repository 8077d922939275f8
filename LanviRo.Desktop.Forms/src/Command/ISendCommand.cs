using System.Collections.Generic;
using LanviRo.Infrastructure;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Sends media items to the given addresses.
    /// </summary>
    public interface ISendCommand : ICancelableCommand
    {
        IList<IMedia> MediaItems { get; set; }

        string SendTo { get; set; }

        string Subject { get; set; }
    }
}
