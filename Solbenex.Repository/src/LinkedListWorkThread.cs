using System;
using System.Collections.Generic;
using System.Threading;
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
    /// <summary>
    /// A background thread that works through a queue of items, one at a time. Items are queued at
    /// either end; AddFirst lets requested work overtake work queued earlier. Subclasses do the
    /// work in DoWork, may fill the queue when the thread starts (Bootstrap) and may rearrange it
    /// after each item (DoPostWork).
    /// </summary>
    public abstract class LinkedListWorkThread<T> : IDisposable
    {
        private readonly LinkedList<T> workList = new LinkedList<T>();
        private readonly object listLock = new object();
        private readonly ThreadPriority priority;
        private Thread thread;
        private bool stopped;

        /// <param name="run">Whether the thread starts now; otherwise Run starts it and queued
        /// items wait until then.</param>
        /// <param name="priority">Priority of the worker thread.</param>
        protected LinkedListWorkThread(bool run, ThreadPriority priority)
        {
            this.priority = priority;
            if (run)
            {
                Run();
            }
        }

        /// <summary>
        /// Starts the worker thread; does nothing when it already runs or after Dispose.
        /// </summary>
        public void Run()
        {
            lock (listLock)
            {
                if (thread != null || stopped)
                {
                    return;
                }
                thread = new Thread(WorkLoop)
                {
                    IsBackground = true,
                    Priority = priority,
                    Name = GetType().Name
                };
                thread.Start();
            }
        }

        /// <summary>
        /// Queues an item ahead of all queued items.
        /// </summary>
        public void AddFirst(T data)
        {
            lock (listLock)
            {
                workList.AddFirst(data);
                Monitor.Pulse(listLock);
            }
        }

        /// <summary>
        /// Queues an item behind all queued items.
        /// </summary>
        public void AddLast(T data)
        {
            lock (listLock)
            {
                workList.AddLast(data);
                Monitor.Pulse(listLock);
            }
        }

        /// <summary>
        /// A queued item is taken off the queue; an item the thread has already taken is asked to
        /// stop through DoCancel.
        /// </summary>
        public void Cancel(T data)
        {
            lock (listLock)
            {
                if (workList.Remove(data))
                {
                    return;
                }
            }
            DoCancel(data);
        }

        /// <summary>
        /// Drops every queued item; the item being worked on finishes.
        /// </summary>
        public void Clear()
        {
            lock (listLock)
            {
                workList.Clear();
            }
        }

        /// <summary>
        /// Called on the worker thread before the first item; the subclass may queue work into
        /// the list, holding listLock while it changes it.
        /// </summary>
        protected virtual void Bootstrap(LinkedList<T> dataListToFill, object listLock)
        {
        }

        /// <summary>
        /// Does the work of one item on the worker thread.
        /// </summary>
        protected abstract void DoWork(T data);

        /// <summary>
        /// Asks an item that is being worked on to stop; returns false when it had not started
        /// anything that could be stopped.
        /// </summary>
        protected virtual bool DoCancel(T data)
        {
            return false;
        }

        /// <summary>
        /// Called after each item with the queue, under the queue's lock, so the subclass can
        /// drop or change queued items.
        /// </summary>
        protected virtual void DoPostWork(T data, LinkedList<T> dataListToMassage)
        {
        }

        private void WorkLoop()
        {
            try
            {
                Bootstrap(workList, listLock);
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, GetType().Name + ".Bootstrap");
            }

            while (true)
            {
                T data;
                lock (listLock)
                {
                    while (!stopped && workList.Count == 0)
                    {
                        Monitor.Wait(listLock);
                    }
                    if (stopped)
                    {
                        return;
                    }
                    data = workList.First.Value;
                    workList.RemoveFirst();
                }

                // A failing item is logged and the thread goes on with the next one.
                try
                {
                    DoWork(data);
                    lock (listLock)
                    {
                        DoPostWork(data, workList);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, GetType().Name + ".DoWork");
                }
            }
        }

        /// <summary>
        /// Drops the queue and stops the thread once its current item is done, then lets the
        /// subclass release its resources.
        /// </summary>
        public void Dispose()
        {
            lock (listLock)
            {
                if (stopped)
                {
                    return;
                }
                stopped = true;
                workList.Clear();
                Monitor.PulseAll(listLock);
            }
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
