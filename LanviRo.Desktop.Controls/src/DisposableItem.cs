using System;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Owns one disposable item (an icon image, for example) and disposes it with itself.
    /// </summary>
    public sealed class DisposableItem<T> : DisposableBase where T : class, IDisposable
    {
        public T Item { get; private set; }

        public DisposableItem(T item)
        {
            Item = item;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Item != null)
            {
                Item.Dispose();
                Item = null;
            }
        }
    }
}
