/*
 * Carries one progress update from a command: the item text, its index and the total, plus the
 * item X of Y format string. That string is read from the IOperationFormatStrings instance given
 * at construction, which in these commands is always the sending command.
 */
using System;

namespace LanviRo.Desktop.Command
{
    public class AsyncProgressEventArgs : EventArgs, IOperationFormatStrings
    {
        private readonly IOperationFormatStrings operationFormatStrings;
        public string CurrentItem { get; private set; }
        public int ItemIndex { get; private set; }
        public int TotalItems { get; private set; }

        public AsyncProgressEventArgs(string item, int currentItem, int totalItems, IOperationFormatStrings operationFormatStrings)
        {
            CurrentItem = item;
            ItemIndex = currentItem;
            TotalItems = totalItems;
            this.operationFormatStrings = operationFormatStrings;
        }

        #region IOperationFormatStrings
        public string OperationOnItemXofYTotal
        {
            get { return operationFormatStrings.OperationOnItemXofYTotal; }
        }
        #endregion
    }
}
