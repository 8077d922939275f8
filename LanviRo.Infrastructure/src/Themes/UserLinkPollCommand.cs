using System;

namespace LanviRo.Infrastructure.Themes
{
    /// <summary>
    /// Repeatable command to poll for a link
    /// </summary>
    public class UserLinkPollCommand : RepeatableCommandBase
    {
        private const double timeOutInSeconds = 3600;
        private readonly int pollMaxCount;
        private int pollCount;

        /// <summary>
        /// device serial number
        /// </summary>
        public String Did { get; private set; }

        /// <summary>
        /// passcode to find
        /// </summary>
        public String Plc { get; private set; }

        /// <summary>
        /// token established
        /// </summary>
        public String Token { get; private set; }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="initialDelay"></param>
        /// <param name="did"></param>
        /// <param name="plc"></param>
        public UserLinkPollCommand(TimeSpan interval, TimeSpan initialDelay, String did, String plc)
            : base(interval, initialDelay)
        {
            // A failed poll ends the repetition instead of retrying until the timeout.
            StopOnException = true;
            Did = did;
            Plc = plc;

            // The timeout counts polls, not elapsed time, and ignores the initial delay. For
            // example, a 5 s interval gives 3600 / 5 = 720 polls. Any interval longer than 3600 s
            // gives 0, so polling stops after the first attempt.
            pollMaxCount = (int) (timeOutInSeconds/interval.TotalSeconds);
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void ExecuteCommand()
        {
            // Token is overwritten on every poll, so it stays null until the link completes.
            Token = ThemeManager.PollForLink(Did, Plc);
            if (Token != null)
            {
                StopCommand();
            }

            // Time out check
            pollCount++;
            // This check runs even after a token arrives. StopCommand may then be called twice in
            // the same execution.
            if (pollCount >= pollMaxCount)
            {
                StopCommand();
            }
        }
    }
}
