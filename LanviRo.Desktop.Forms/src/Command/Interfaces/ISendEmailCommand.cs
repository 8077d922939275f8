using System.Net.Mail;
using LanviRo.Infrastructure;

namespace LanviRo.Desktop.Command.Interfaces
{
    /// <summary>
    /// Sends one e-mail through the given SMTP server.
    /// </summary>
    public interface ISendEmailCommand : ICancelableCommand
    {
        string SmtpHost { get; set; }

        int SmtpPort { get; set; }

        MailAddress FromAddress { get; set; }

        MailAddress ToAddress { get; set; }

        string Subject { get; set; }

        string Body { get; set; }
    }
}
