using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace IntraWeb.IWP
{
    /// <summary>
    /// The web application named by Global.asax: every path goes to SiteController.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Site", "{*path}", new { controller = "Site", action = "Index" });
        }
    }
}
