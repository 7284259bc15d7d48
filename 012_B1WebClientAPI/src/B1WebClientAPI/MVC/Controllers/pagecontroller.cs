using System.Web;
using System.Web.Security;
using System.Web.UI;
using B1WebClientAPI.DAL;

namespace B1WebClientAPI.MVC.Controllers
{
    using System.Xml.Serialization;
    using System.Xml.XPath;
	using System.Web.Mvc;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using B1WebClientAPI.MVC.Models;


	/// <summary>
	///     The page controller
	/// </summary>
	public partial class PageController : BaseController
	{
	}
}
