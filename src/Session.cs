using System;
using System.IO;
using System.Web.Mvc;
using IntraWeb.IWP.Configs;
using IntraWeb.IWP.Docs;
using IntraWeb.IWP.Parsers;
using System.Web;
using System.Collections.Generic;
using Atozed.Core;

namespace IntraWeb.IWP
{
  public class Session
  {
    /// <summary>
    /// Every URL is resolved under Root, and Site#.cfg must exist there or the constructor throws.
    /// </summary>
    public readonly string Root;                // Base file path of site (where Site#.cfg exists).
    public readonly Site Site;                  // Site configuration file.

    public Session(string aRoot)
    {
      Root = aRoot;
      string p = Path.Combine(aRoot, "Site#.cfg");
      if (!File.Exists(p))
        throw new Exception("Site#.cfg file not found.");

      Site = Site.Load(p);
    }

    protected Document GetStartDoc(Document aSrcDoc)
    {
      // Looks for Template#<name>.html in the document's folder or its parents.
      // Falls back to the original document if no template is found.
      string template = aSrcDoc.Template;
      if (template != null)
      {
        // Searches from the document's own folder upward, but not above Root.
        string path = PathFinder.CrawlUp(Root, Path.GetDirectoryName(aSrcDoc.URL.PathName), "Template#" + template + ".html");
        if (path != null && File.Exists(path))
          return aSrcDoc.NewChildDoc(path);
      }
      return aSrcDoc;
    }
    protected void WriteFeedLink(TextWriter aWriter, Dir aDirCfg, URL aURL)
    {
      if (aDirCfg.Feed != null)
      {
        var feed = new Feed(aDirCfg, aURL);
        aWriter.WriteLine(@"<link href=""atom.xml"" type=""application/atom+xml"" rel=""alternate"" title=""" + feed.Title + @" [Atom]"">");
        aWriter.WriteLine(@"<link href=""RSS.xml"" type=""application/rss+xml"" rel=""alternate"" title=""" + feed.Title + @" [RSS]"">");
      }
    }

    /// <summary>
    /// Builds the HTML page shell around the start document's head and body. The stream is rewound
    /// so the tag parser reads it from the beginning.
    /// </summary>
    protected Stream GenerateStartStream(Document aStartDoc, Dir aDirCfg, URL aURL)
    {
      var s = new HsmStream();
      using (var sw = new StreamWriter2(s))
      {
        sw.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\">");
        sw.WriteLine("<html>");
        sw.WriteLine("<head>");

        sw.Write(aStartDoc.Head);

        WriteFeedLink(sw, aDirCfg, aURL);

        sw.WriteLine("</head>");
        sw.WriteLine("<body>");

        aStartDoc.GetBody().CopyTo(sw);

        sw.WriteLine("</body>");
        sw.WriteLine("</html>");
      }
      s.Position = 0;
      return s;
    }

    public ActionResult RenderIWP(URL aURL, HttpRequestBase aRequest)
    {
      var doc = new Document(aURL, aRequest);
      var startdoc = GetStartDoc(doc);

      // The shell still holds tags, and they are expanded against the requested document, not
      // against the template.
      var r = TagParser.ExecuteUntilDone(new StreamReader(GenerateStartStream(startdoc, doc.DirCfg, aURL)), doc, false);

      return new FileStreamResult(r, "text/html");
    }

    public ActionResult RenderFeed(URL aURL, bool aAtom)
    {
      string p = Path.Combine(aURL.Path, "Dir#.cfg");
      if (File.Exists(p))
      {
        var d = Dir.Load(p);
        if (d.Feed != null)
        {
          HsmStream s = new HsmStream();
          using (var sw = new StreamWriter2(s))
          {
            var feed = new Feed(d, aURL);
            if (aAtom)
              feed.WriteAtom(aURL, sw);
            else
              feed.WriteRSS(aURL, sw);
          }
          s.Position = 0;
          return new FileStreamResult(s, aAtom ? "application/atom+xml" : "application/rss+xml");
        }
      }
      return null;
    }

    /// <summary>
    /// Checks are made in order: a legacy "!" URL redirect, a folder, a page, a plain file, and then
    /// the feeds. A folder requested without a trailing slash is redirected with a slash added
    /// and its query string kept, so relative links resolve inside it. Null means nothing matched.
    /// </summary>
    public ActionResult Render(HttpRequestBase aRequest)
    {
      URL url = URL.FromURL(Root, aRequest.AppRelativeCurrentExecutionFilePath); // Script path         
      int i = url.LocalURL.IndexOf("!");
      if (i >= 0)       // Old iO URL
        return new RedirectResult("~/" + url.LocalURL.Substring(i + 1));
      else if (url.LocalURL != "" && !url.LocalURL.EndsWith("/") && Directory.Exists(Root + url.LocalURL))
      {
        string s = "~" + url.LocalURL + "/";
        if (aRequest.QueryString.Count > 0)
          s += "?" + aRequest.QueryString;
        return new RedirectResult(s);
      }
      else if (Docs.Base.Exists(url.PathName))
        return RenderIWP(url, aRequest);
      else if (File.Exists(url.PathName))
        return new FilePathResult(url.PathName, PathFinder.GetContentType(url.Ext));
      else if (url.FileName == "atom.xml")
        return RenderFeed(url, true);
      else if (url.FileName == "rss.xml")
        return RenderFeed(url, false);

      return null;
    }
  }
}
