using System.IO;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;

namespace IntraWeb.IWP
{
    /// <summary>
    /// Hands each request to a Session on the site folder named by the SiteRoot app setting.
    /// </summary>
    public class SiteController : Controller
    {
        public ActionResult Index()
        {
            // URL needs the root without a trailing separator.
            string root = Path.GetFullPath(Path.Combine(HttpRuntime.AppDomainAppPath, WebConfigurationManager.AppSettings["SiteRoot"]));
            return new Session(root.TrimEnd(Path.DirectorySeparatorChar)).Render(Request) ?? HttpNotFound();
        }
    }
}
