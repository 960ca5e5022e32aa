// Stand-in for Xam.Plugins.Messaging (not served here): the phone's mail app and dialer, which keep each mail
// and each call they are handed.
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }

    public class Messaging
    {
        public EmailTask EmailMessenger { get; } = new EmailTask();
        public PhoneCallTask PhoneDialer { get; } = new PhoneCallTask();
    }

    public record Email(string To, string Subject, string Message);

    public class EmailTask
    {
        public List<Email> Sent { get; } = new List<Email>();
        public void SendEmail(string to, string subject, string message) => Sent.Add(new Email(to, subject, message));
    }

    public class PhoneCallTask
    {
        public List<string> Calls { get; } = new List<string>();
        public void MakePhoneCall(string number) => Calls.Add(number);
    }
}
