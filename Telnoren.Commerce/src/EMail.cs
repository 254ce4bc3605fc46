/*
 * Builds and sends one mail message. The parameterless Send copies Receivers, Subject, Body and
 * HtmlEmail into a MailMessage and passes it to an SmtpClient created with no arguments. The
 * overload first replaces ##key## tokens in Subject and Body, stores the results back into those
 * properties, and then calls it.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace Telnoren.Commerce
{
    public class EMail
    {
        /// <summary>
        /// Token pattern used for substitution: the key "name" matches the text "##name##".
        /// </summary>
        const string Replacement_Format = "##{0}##";

        public string Subject { get; set; }

        public string Body { get; set; }

        public bool HtmlEmail { get; set; }
        
        public IEnumerable<string> Receivers { get; set; }

        public bool Send()
        {
            try
            {
                using (MailMessage message = new MailMessage())
                {
                    foreach (string address in Receivers)
                    {
                        message.To.Add(address);
                    }
                    message.Subject = Subject;
                    message.Body = Body;
                    message.IsBodyHtml = HtmlEmail;

                    using (SmtpClient smtp = new SmtpClient())
                    {
                        smtp.Send(message);
                    }
                    // Reached only after the SMTP send returns. A failure leaves as an exception,
                    // so this method never returns false.
                    return true;
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Replacements overwrite Subject and Body, so later calls see the substituted text. Tokens
        /// with no matching key stay as they are. For example, the Subject "Hi ##name##" with
        /// name=Ann becomes "Hi Ann". A null dictionary or an empty text is skipped.
        /// </summary>
        public bool Send(Dictionary<string,string> subjectArgs,Dictionary<string,string> bodyArgs)
        {
            if (subjectArgs != null && !string.IsNullOrEmpty(Subject))
            {
                foreach (var arg in subjectArgs)
                {
                    Subject = Subject.Replace(string.Format(Replacement_Format, arg.Key), arg.Value);
                }
            }

            if (bodyArgs != null && !string.IsNullOrEmpty(Body))
            {
                foreach (var arg in bodyArgs)
                {
                    Body = Body.Replace(string.Format(Replacement_Format, arg.Key), arg.Value);
                }
            }

            return Send();
        }
    }

    
}
