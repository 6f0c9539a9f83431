using System;
using System.Net;
using System.Net.Mail;

namespace BrataVan.Helpers
{
    public class SendMail_Helper
    {
        /// <summary>
        /// Sends one HTML message through a fixed SMTP account. Returns false on any failure,
        /// including an invalid recipient address.
        /// </summary>
        public bool SendMail(string Subject, string Body, string mailDestinatary, string HeaderName)
        {
            bool blnBanderaEnvio = true;
          
            try
            {
                SmtpClient mailSender = new SmtpClient("mail.notifyhost.example")
                {
                    Port = 587,
                    Credentials = new NetworkCredential("notificaciones@notifyhost.example", "SMTP_PASSWORD"),
                    EnableSsl = true
                };

                MailMessage msg = new MailMessage
                {
                    From = new MailAddress("notificaciones@notifyhost.example", HeaderName),
                    Subject = Subject,
                    Body = Body,
                    IsBodyHtml = true
                };
  
                // mailDestinatary may hold several addresses separated by commas, since
                // MailAddressCollection.Add accepts that form.
                msg.To.Add(mailDestinatary);
                mailSender.Send(msg);
            }
            catch (Exception)
            {
                blnBanderaEnvio = false;
            }

                return blnBanderaEnvio;
        }
    }
}
