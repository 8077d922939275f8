using System.Collections.Generic;
using LanviRo.Infrastructure;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Opens the send view for the given media items.
    /// </summary>
    public interface ISendMediaCommand : ICommand
    {
        IEnumerable<IMedia> MediaItems { get; set; }
    }
}
