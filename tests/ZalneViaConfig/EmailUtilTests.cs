/*
 * Checks that EmailUtil builds a MailMessage and an SmtpClient from plain option values without
 * sending anything, and that sending with neither object fails.
 */
using System.Net;
using Xunit;
using ZalneVia.Email;

namespace Fenvonix.Tests.ZalneViaConfig
{
    // The mail SendEmailTestWindow builds from the options EmailSMTPOptionWindow sets (not sent).
    public class EmailUtilTests
    {
        [Fact]
        public void MessageAndSmtpAreBuiltFromTheOptions()
        {
            // as SendEmailTestWindow: one-slot attachment array with an empty slot
            string[] reserved = new string[1];
            // The body is passed before the subject. Empty strings for the copy addresses leave CC
            // and Bcc empty, and a null slot in the attachment array adds no attachment.
            using (var msg = EmailUtil.CreateMsg("shop@example.com", "", "customer@example.com", "", "", "",
                                                 "테스트 메일입니다.", "[본 메일은 테스트입니다.]", false, reserved))
            {
                Assert.Equal("shop@example.com", msg.From.Address);
                Assert.Equal("customer@example.com", Assert.Single(msg.To).Address);
                Assert.Empty(msg.CC);
                Assert.Empty(msg.Bcc);
                Assert.Equal("[본 메일은 테스트입니다.]", msg.Subject);
                Assert.Equal("테스트 메일입니다.", msg.Body);
                Assert.False(msg.IsBodyHtml);
                Assert.Empty(msg.Attachments);
            }

            using (var smtp = EmailUtil.CreateSmtp("smtp.example.com", 587, true, "shopid", "secret"))
            {
                Assert.Equal("smtp.example.com", smtp.Host);
                Assert.Equal(587, smtp.Port);
                Assert.True(smtp.EnableSsl);
                // The user ID and password end up in a NetworkCredential set as the client's
                // credentials.
                var cred = (NetworkCredential)smtp.Credentials;
                Assert.Equal("shopid", cred.UserName);
                Assert.Equal("secret", cred.Password);
            }
        }

        [Fact]
        public void SendMailWithoutClientOrMessageFails()
        {
            // A null client and a null message return false rather than throwing an exception.
            Assert.False(EmailUtil.SendMail(null, null));
        }
    }
}
