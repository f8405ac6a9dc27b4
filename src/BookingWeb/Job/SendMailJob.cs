/*
 * Runs as a Quartz job that sends at most one queued e-mail per run. It takes the oldest mail in
 * Create status, marks it Sending with a time and a raised try count, and saves. It then reads the
 * owning client's SMTP settings and sends through MailKit. A successful send sets the mail to
 * Success. A mail whose client or SMTP settings are missing goes to Fail. On an exception while
 * the message is built or sent the mail goes back to Create while tries remain, or else to Fail. The
 * database context is a field, so it lives as long as the job instance.
 */
using BookingWeb.DB;
using BookingWeb.DB.Model;
using log4net;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using MimeKit.Utils;
using Quartz;
using System;
using System.Linq;

namespace BookingWeb.Job
{
    public class SendMailJob : IJob
    {
        BookingDB bookingDB = new BookingDB();
        /// <summary>
        /// Number of tries per mail. With 3, a mail that fails on its first and second tries is
        /// requeued each time. On its third failure, TRY_COUNT reaches 3, 3 &lt; 3 is false, and it
        /// becomes Fail.
        /// </summary>
        static readonly int MailSendTryCount = 3;
        ILog log = LogManager.GetLogger("SendMailJob");
        public void Execute(IJobExecutionContext context)
        {
            // Statuses are stored as enum names, so the strings are built once here and the query
            // lambda compares plain variables.
            string staCreate = SendMailStatus.Create.ToString();
            string staSending = SendMailStatus.Sending.ToString();
            string staSuccess = SendMailStatus.Success.ToString();
            string staFail = SendMailStatus.Fail.ToString();
            // 未发送的邮件
            OP_SEND_MAIL sendMail = bookingDB.SendMails.Where(m => m.STATUS == staCreate).OrderBy(m => m.CREATE_TIME).FirstOrDefault();
            if (sendMail!=null)
            {
                log.Debug("准备发送邮件：" + sendMail.TITLE);
                // Saved before any network work, so the mail leaves Create status and a later run
                // will not pick it up while this one is sending.
                sendMail.STATUS = staSending;
                sendMail.SEND_TIME = DateTime.Now;
                // The try is counted when the mail is claimed, so it is recorded even if the send
                // later throws.
                sendMail.TRY_COUNT = sendMail.TRY_COUNT + 1;
                bookingDB.SaveChanges();
                SysClient client = bookingDB.Clients.FirstOrDefault(c => c.GID == sendMail.CLIENT_ID);
                if (client==null)
                {
                    log.Error("邮件<" + sendMail.TITLE + ">发送失败：找不到ID为" + sendMail.CLIENT_ID + "的CLIENT");
                    sendMail.STATUS = staFail;
                    bookingDB.SaveChanges();
                    return;
                }
                if (string.IsNullOrEmpty(client.SMTP_SERVER) ||
                    string.IsNullOrEmpty(client.MAIL_ACCOUNT) ||
                    string.IsNullOrEmpty(client.MAIL_PASSWORD))
                {
                    log.Error("邮件<" + sendMail.TITLE + ">发送失败：ID为" + sendMail.CLIENT_ID + "的CLIENT未正确配置邮件发送服务器");
                    sendMail.STATUS = staFail;
                    bookingDB.SaveChanges();
                    return;
                }
                var message = new MimeMessage();
                message.Subject = sendMail.TITLE;
                try
                {
                    // SEND_TO is taken as a single address; one that does not parse is a failed try.
                    message.To.Add(MailboxAddress.Parse(sendMail.SEND_TO));
                    message.MessageId = MimeUtils.GenerateMessageId();
                    message.Date = DateTimeOffset.Now;
                    message.From.Add(MailboxAddress.Parse(client.MAIL_ACCOUNT));
                    // CC_TO is added as one address, not as a list.
                    if (!string.IsNullOrEmpty(sendMail.CC_TO))
                    {
                        message.Cc.Add(MailboxAddress.Parse(sendMail.CC_TO));
                    }
                    if (sendMail.BODY_TYPE == SendMailBodyType.Text.ToString())
                    {
                        message.Body = new TextPart("plain")
                        {
                            Text = sendMail.BODY
                        };
                    }
                    else
                    {
                        message.Body = new TextPart("html")
                        {
                            Text = sendMail.BODY
                        };
                    }
                    using (var smtpClient = new SmtpClient())
                    {
                        // SMTP_SSL is the useSsl flag of Connect, so true opens an SSL connection
                        // from the start, and SMTP_PORT must match that mode.
                        smtpClient.Connect(client.SMTP_SERVER, client.SMTP_PORT, client.SMTP_SSL);
                        smtpClient.Authenticate(client.MAIL_ACCOUNT, client.MAIL_PASSWORD);
                        smtpClient.Send(message);
                        log.Debug("已发送邮件：" + message.Subject);
                        smtpClient.Disconnect(true);
                    }
                    sendMail.STATUS = staSuccess;
                    bookingDB.SaveChanges();

                }
                catch (Exception e)
                {
                    // TRY_COUNT already includes this try, so a mail on its first try (count 1) is
                    // requeued as Create and picked up again on a later run.
                    if (sendMail.TRY_COUNT < MailSendTryCount )
                    {
                        sendMail.STATUS = staCreate;
                        bookingDB.SaveChanges();
                    }
                    else
                    {
                        sendMail.STATUS = staFail;
                        bookingDB.SaveChanges();
                    }
                    // Logs the subject, the message and the stack trace as three separate error
                    // entries, and the job itself returns normally.
                    log.Error("发送邮件<" + message.Subject + ">时出错：");
                    log.Error(e.Message??"");
                    log.Error(e.StackTrace??"");
                }
            }

        }

    }
}
