/*
 * Enumerates where an error came from and which portal application raised it.
 */
namespace B1WebClientAPI.MVC.Models
{
	using System.Web;

	using B1WebClientAPI.DAL;

	using Resources;

	public enum ErrorSource
	{
		Data = 0,
		Server = 1,
		Client = 2
	}

    public enum ErrorApp
    {
        CustomerPortal = 0,
        EmployeePortal = 1
    }

}
