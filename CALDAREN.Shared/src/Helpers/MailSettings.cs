/*
 * SMTP sender and login values held as plain strings; an unset Port reads as 0.
 */
namespace CALDAREN.Shared.Helpers
{
    public class MailSettings
    {
        public string From { get; set; }
        public string SmtpServer { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
