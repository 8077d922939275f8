/*
 * Abstraction over the NHibernate session factory. It exposes the Configuration and opens sessions
 * with or without the schema check. It reports whether the schema was updated or the database
 * newly created, forwards post insert, update and delete events, and accepts extra pre-insert
 * listeners.
 */
using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Event;

namespace Solbenex.PersistentMediaLibrary {
  public interface IPLSessionFactory : IDisposable {
    Configuration Configuration { get; }
    ISession OpenSession();
    bool SchemaUpdated { get; }
    bool IsNewDb { get; }
    void SendInsertEvent(ICollection<PostInsertEvent> postInsertEvents);
    void SendUpdateEvent(ICollection<PostUpdateEvent> postUpdateEvents);
    void SendDeleteEvent(ICollection<PostDeleteEvent> postDeleteEvents);
    ISession OpenSessionWithoutCheckingSchema();
    void AddPreInsertListener(IPreInsertEventListener listener);
  }
}
