using System;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// Hands the messages pushed to it to the OnMessage handlers one after another, in order, on
    /// its own thread, so the pusher is never held up by a handler.
    /// </summary>
    public sealed class MessagePump<T> : IDisposable
    {
        public delegate void MessageHandler(T message);

        private readonly JobQueue queue;

        public event MessageHandler OnMessage;

        public MessagePump(string name)
        {
            queue = new JobQueue(name);
        }

        public void PushMessage(T message)
        {
            queue.PushJob(delegate
            {
                MessageHandler handler = OnMessage;
                if (handler != null)
                {
                    handler(message);
                }
            });
        }

        public void Dispose()
        {
            queue.Dispose();
        }
    }
}
