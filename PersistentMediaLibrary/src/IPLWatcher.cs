/*
 * A disposable watcher that accepts a directory path for a given MediaType.
 */
using System;
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary {
  public interface IPLWatcher : IDisposable {
    void SetDirectory(MediaType mediaType, string path);
  }
}
