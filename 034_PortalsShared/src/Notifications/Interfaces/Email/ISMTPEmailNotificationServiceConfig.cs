namespace Portals.Shared.Notifications.Interfaces.Email
{
    /// <summary>
    /// Settings of a service that sends through an SMTP server; Port is text as the portal
    /// settings keep it.
    /// </summary>
    public interface ISMTPEmailNotificationServiceConfig : IEmailNotificationServiceConfig
    {
        string Host { get; }
        string Port { get; }
        string User { get; }
        string Password { get; }
        string Domain { get; }
        bool EnableSSL { get; }
        bool UseDefaultCredentials { get; }
    }
}
