using System;
using System.Threading;
using Solbenex.Components.Common;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary {
  /// <summary>
  /// Provides a wrapper around the NHibernate transaction pattern.  Since NHibernate sessions
  /// are *NOT* thread-safe, transactions need to wait for a lock, then gets its own session.
  /// The session remains open until the transaction is committed.  This allows for
  /// deferred loading.
  ///  
  /// The transaction implements IDisposable, which ensures proper closing of the
  /// session.  Hence the using pattern should be prefered.
  /// 
  /// Example:
  /// <code>          
  ///  using( IPLTransaction tx = sessionFactory.BeginTransaction() ) {
  ///     <![CDATA[
  ///     IQuery query = tx.Session.CreateQuery("select m from AbstractData");
  ///     IList<GenericMediaData> results = query.List<GenericMediaData>();
  ///     ]]>
  ///     tx.Commit();
  /// }
  /// </code>
  /// </summary>
  public class PLTransaction : IPLTransaction {            
    readonly ISession session;        
    readonly ITransaction transaction;
    readonly bool ownsSession;

    private bool disposed;
    /// <summary>
    /// A single static event shared by every PLTransaction, so at most one write transaction is
    /// open at a time across the process; it starts signalled, so the first waiter gets through
    /// straight away.
    /// </summary>
    private static readonly AutoResetEvent writeLock = new AutoResetEvent(true);

    /// <summary>
    /// Gets the underlying NHibernate session.
    /// </summary>
    public ISession Session {
      get {
        if (disposed) {
          throw new ObjectDisposedException("The PLTransaction is disposed!");
        }
        return session;
      }
    }

    /// <summary>
    /// Initialize a new instance of the <see cref="PLTransaction" /> class.
    /// </summary>
    /// <param name="factory">IPLSessionFactory instance.</param>    
    public PLTransaction(IPLSessionFactory factory) {            
      // The lock is taken before the session is opened; if opening the session or beginning the
      // transaction throws, Dispose never runs, so the lock is released here instead.
      WaitForWriteLock();
      try {
        session = factory.OpenSession();      
        ownsSession = true;
        transaction = session.BeginTransaction();      
      } catch {
        writeLock.Set();
        throw;
      }
    }

    private static void WaitForWriteLock()
    {      
      // Wait for the lock
      WaitHandle[] waitHandles = { CommonFunctions.AppShutdownEvent, writeLock };
      // WaitAny returns the lowest signalled index, so a shutdown signal wins when both handles
      // are set.
      int index = WaitHandle.WaitAny(waitHandles);
      if (index == 0) {
        // Shutdown ends the wait by throwing instead of granting the lock; the lock stays untaken.
        throw new AppShutdownException();
      }     
    }

    /// <summary>
    /// Initialize a new instance of the <see cref="PLTransaction" /> class.
    /// </summary>
    /// <param name="session">ISession instance.</param>    
    public PLTransaction(ISession session) {
      WaitForWriteLock();
      this.session = session;
      ownsSession = false;
      // A session passed in by the caller is used but not closed on Dispose.
      try {
        transaction = session.BeginTransaction();
      } catch {
        writeLock.Set();
        throw;
      }
    }

    /// <summary>
    /// Commits changes made in the data store during the transaction and releases the  
    /// session lock.
    /// </summary>    
    public void Commit() {      
      transaction.Commit();
      // Commit and Rollback both dispose, so the Session property throws ObjectDisposedException
      // afterwards.
      Dispose();
    }

    /// <summary>
    /// Rollback changes made in the data store during the transaction
    /// and releases the session lock.
    /// </summary>        
    public void Rollback() {      
      transaction.Rollback();
      Dispose();      
    }

    /// <summary>
    /// Releases the session and the transaction.
    /// </summary>
    public void Dispose() {
      // Disposing twice returns straight away, so the lock is released at most once per
      // transaction.
      if (disposed) { return; }
      transaction.Dispose();      
      if (ownsSession) {
        session.Dispose();
      }
      disposed = true;
      // Because the AutoResetEvent is set on release, exactly one waiting transaction is let
      // through next.
      writeLock.Set();
    }
  }
}
