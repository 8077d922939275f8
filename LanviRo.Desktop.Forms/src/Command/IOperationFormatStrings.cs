namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// The text of a long operation's progress: a format with {0} for the item number and {1} for
    /// the number of items.
    /// </summary>
    public interface IOperationFormatStrings
    {
        string OperationOnItemXofYTotal { get; }
    }
}
