/*
 * Details kept about a logged-in user, including their user name and roles.
 */
namespace Portals.Shared.PushClient
{
    public class UserProfile
    {
        public string UserName { get; set; }
        public string UserId { get; set; }
        public string FullName { get; set; }
        public string[] Roles { get; set; }
    }
}
