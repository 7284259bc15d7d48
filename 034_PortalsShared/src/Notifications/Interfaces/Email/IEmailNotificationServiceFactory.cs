namespace Portals.Shared.Notifications.Interfaces.Email
{
    public interface IEmailNotificationServiceFactory
    {
        IEmailNotificationService Create(IEmailNotificationServiceConfig config);
    }
}
