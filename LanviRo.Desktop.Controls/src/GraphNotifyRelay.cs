/*
 * Pairs an int notification message with a MsgHandler; both are set only by the constructor,
 * because the setters are private.
 */
namespace LanviRo.Desktop.Controls
{
    public struct GraphNotifyRelay
    {
        public GraphNotifyRelay(int notifyMsg, MsgHandler msgHandler) : this()
        {
            NotifyMsg = notifyMsg;
            MsgHandler = msgHandler;
        }

        public int NotifyMsg { get; private set; }
        public MsgHandler MsgHandler { get; private set; }
    }
}
