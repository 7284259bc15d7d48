namespace Portals.Shared.Notifications.Interfaces.Email
{
    /// <summary>
    /// Settings every e-mail notification service needs.
    /// </summary>
    public interface IEmailNotificationServiceConfig
    {
        string DefaultFromEmail { get; }
    }
}
