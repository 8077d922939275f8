/*
 * Sends one plain email through SMTP, using the host, port, sender, recipient, subject and body
 * set through the properties beforehand. ExecuteCommand builds the message from the stored fields
 * and sends it synchronously, so the calling thread waits for the server or the timeout.
 */
using System.Net.Mail;
using LanviRo.Infrastructure;
using LanviRo.Desktop.Command.Interfaces;

namespace LanviRo.Desktop.Command
{
    public class SendEmailCommand : CancelableCommandBase, ISendEmailCommand
    {
        private int smtpPort;
        private string smtpHost;

        private string subject;
        private string body;

        private MailAddress _fromAddress = null;
        private MailAddress to;

        protected override void ExecuteCommand()
        {
            // The MailMessage constructor throws if either address is still null, so FromAddress
            // and ToAddress must be set first.
            using (MailMessage message = new MailMessage(_fromAddress, to))
            {
                message.Subject = subject;
                message.Body = body;
                // The timeout is in milliseconds, so a send that waits more than 30 seconds fails
                // with an exception raised from Send.
                SmtpClient client = new SmtpClient(smtpHost, smtpPort)
                                        {
                                            Timeout = 30000
                                        };
                // Exceptions from Send are not caught here and propagate out of the command.
                client.Send(message);
            }
        }
    
        #region ISendEmailCommand Members

        public string SmtpHost
        {
            get { return smtpHost; }
            set
            {
                smtpHost = value;
            }
        }

        public int SmtpPort
        {
            get { return smtpPort; }
            set
            {
                smtpPort = value;
            }
        }
        
        public MailAddress FromAddress
        {
            get { return _fromAddress; }
            set
            {
                _fromAddress = value;
            }
        }
        public MailAddress ToAddress
        {
            get { return to; }
            set
            {
                to = value;
            }
        }

        public string Subject
        {
            get { return subject; }
            set
            {
                subject = value;
            }
        }
        public string Body
        {
            get
            {
                return body;
            }
            set
            {
                body = value;
            }
        }
        #endregion
    }
}
