using System;
using System.Configuration;
using System.Net;
using System.Net.Mail;

namespace BrataVan.Helpers
{
    public class SendMail_Helper
    {
        /// <summary>
        /// Sends one HTML message through a fixed SMTP account whose password is the SmtpPassword
        /// setting. Returns false on any failure, including an invalid recipient address.
        /// </summary>
        public bool SendMail(string Subject, string Body, string mailDestinatary, string HeaderName)
        {
            bool blnBanderaEnvio = true;
          
            try
            {
                using SmtpClient mailSender = new SmtpClient("mail.notifyhost.example")
                {
                    Port = 587,
                    Credentials = new NetworkCredential("notificaciones@notifyhost.example", ConfigurationManager.AppSettings["SmtpPassword"]),
                    EnableSsl = true
                };

                using MailMessage msg = new MailMessage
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
