/*
 * A disposable unit of work that exposes its ISession and offers Commit and Rollback.
 */
using NHibernate;
using System;
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary {
  public interface IPLTransaction : IDisposable {
    ISession Session { get; }
    void Commit();
    void Rollback();
  }
}
