using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace IntraWeb.IWP.Tests
{
    /// <summary>
    /// A request as MVC hands it to Session.Render.
    /// </summary>
    public class TestRequest : HttpRequestBase
    {
        private readonly string mPath;
        private readonly NameValueCollection mQuery;

        public TestRequest(string aPath, string aQuery)
        {
            mPath = aPath;
            mQuery = HttpUtility.ParseQueryString(aQuery);
        }

        public override string AppRelativeCurrentExecutionFilePath { get { return mPath; } }
        public override NameValueCollection QueryString { get { return mQuery; } }
    }

    /// <summary>
    /// A site folder made for one test, with a Site#.cfg, removed when disposed.
    /// </summary>
    public class TestSite : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "iwp-" + Guid.NewGuid().ToString("N"));

        public TestSite()
        {
            Write("Site#.cfg", "<IWS><Version>1</Version><Site><Name>Test</Name></Site></IWS>");
        }

        public TestSite Write(string aName, string aText)
        {
            var lPathname = Path.Combine(Root, aName);
            Directory.CreateDirectory(Path.GetDirectoryName(lPathname));
            File.WriteAllText(lPathname, aText);
            return this;
        }

        /// <summary>
        /// Writes a Dir#.cfg whose Dir element holds aDir, with the given data items.
        /// </summary>
        public TestSite WriteDir(string aFolder, string aDir, params string[] aKeysAndValues)
        {
            var lData = "";
            for (int i = 0; i < aKeysAndValues.Length; i += 2)
            {
                lData += "<Item><Key>" + aKeysAndValues[i] + "</Key><Value>" + aKeysAndValues[i + 1] + "</Value></Item>";
            }
            return Write(Path.Combine(aFolder, "Dir#.cfg"), "<IWS><Version>1</Version><Dir>" + aDir + "</Dir><Data>" + lData + "</Data></IWS>");
        }

        /// <summary>
        /// A page with a title, head comments and a body.
        /// </summary>
        public TestSite WritePage(string aName, string aTitle, string aHead, string aBody)
        {
            return Write(aName, "<html><head><title>" + aTitle + "</title>" + aHead + "</head><body>" + aBody + "</body></html>");
        }

        public ActionResult Render(string aPath, string aQuery = "")
        {
            return new Session(Root).Render(new TestRequest(aPath, aQuery));
        }

        public string Get(string aPath, string aQuery = "")
        {
            return new StreamReader(((FileStreamResult)Render(aPath, aQuery)).FileStream).ReadToEnd();
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
