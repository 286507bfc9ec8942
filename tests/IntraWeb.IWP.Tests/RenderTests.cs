/*
 * Renders paths of temporary sites through Session and checks both the kind of ActionResult and
 * the output. It covers HTML and .iwp pages inside named templates, plain files, "!" URLs, folders
 * requested without a slash, XML data pages rendered through a transform chosen by root element,
 * and paths that must be refused.
 */
using System;
using System.IO;
using System.Web.Mvc;
using Xunit;

namespace IntraWeb.IWP.Tests
{
    public class RenderTests
    {
        [Fact]
        public void HtmlPageRendersInsideItsTemplate()
        {
            using (var site = new TestSite())
            {
                // $Author is set only in the root folder's data, and the page in docs sets
                // $PubDate itself. The expected "by Ann" shows that root data reaches a page in a
                // subfolder. head.template name=Main selects Template#Main.html.
                site.WriteDir("", "", "$Author", "Ann")
                    .WritePage("Template#Main.html", "{%doc.Title%} - Site", "", "<h1>{%doc.Title%}</h1>{%doc.Body%}<i>{%data.$PubDate%} by {%data.$Author%}</i>")
                    .WritePage("docs/page.html", "Hello", "<!-- {%head.template name=Main%} --><!-- {%head.data $PubDate=2026-01-05%} -->", "<p>First words.</p>");
                var html = site.Get("~/docs/page.html");
                Assert.Contains("<h1>Hello</h1><p>First words.</p><i>2026-01-05 by Ann</i>", html);
                // The template's title is "{%doc.Title%} - Site", so the page title "Hello" is
                // expected as "Hello - Site".
                Assert.Contains("<title>Hello - Site</title>", html);
            }
        }
    
        [Fact]
        public void IwpPageRendersItsPartsInsideTheFolderTemplate()
        {
            using (var site = new TestSite())
            {
                // Here the docs folder names the template in its Dir#.cfg rather than in a head
                // comment.
                site.WriteDir("docs", "<Template>Main</Template>")
                    .WritePage("Template#Main.html", "{%doc.Title%}", "", "<div>{%doc.Body%}</div>")
                    .Write("docs/guide#.iwp", "<IWS><Version>1</Version><IwpDoc><Title>Guide</Title></IwpDoc><Items>"
                        + "<Content><Text>Some bold{strong} words, see link{Home|/index.html}</Text></Content>"
                        + "<SectionHeader><Title>Steps</Title></SectionHeader>"
                        + "<List><Items><string>one</string><string>italic{two}</string></Items><Ordered>true</Ordered></List>"
                        + "<Image><AlternateText>x</AlternateText><HorizontalAlignment>Center</HorizontalAlignment><Source>a.png</Source></Image>"
                        + "</Items></IWS>");
                var html = site.Get("~/docs/guide.html");
                Assert.Contains("<title>Guide</title>", html);
                // strong{} is expected as b, AlternateText as alt, and Center alignment as margin:
                // auto added after display: block.
                Assert.Contains("<div><p>Some <b>strong</b> words, see <a href=\"/index.html\">Home</a></p><h3>Steps</h3>"
                    + "<ol><li>one</li><li><i>two</i></li></ol>"
                    + "<p><img src=\"a.png\" alt=\"x\" style=\"display: block; margin: auto;\"></p></div>", html);
            }
        }
    
        [Fact]
        public void PlainFilesOldUrlsAndUnknownPaths()
        {
            using (var site = new TestSite())
            {
                site.Write("style.css", "p {}").WritePage("news/a.html", "A", "", "");
                // A file that is not a page comes back as a FilePathResult at its full path, with
                // content type application/octet-stream.
                var file = (FilePathResult)site.Render("~/style.css");
                Assert.Equal(Path.Combine(site.Root, "style.css"), file.FileName);
                Assert.Equal("application/octet-stream", file.ContentType);
                // A root given with a trailing separator is still expected to serve the file.
                Assert.IsType<FilePathResult>(new Session(site.Root + Path.DirectorySeparatorChar).Render(new TestRequest("~/style.css", "")));
                // The part from "!" onward is treated as site-rooted, so "~/news/!/news/a.html"
                // redirects to a URL ending in "/news/a.html".
                Assert.EndsWith("/news/a.html", ((RedirectResult)site.Render("~/news/!/news/a.html")).Url);
                // A missing page gives null; SiteController turns null into HttpNotFound.
                Assert.Null(site.Render("~/missing.html"));
            }
        }
    
        [Fact]
        public void FolderWithoutTrailingSlashIsRedirectedWithItsQuery()
        {
            using (var site = new TestSite())
            {
                site.WritePage("news/index.html", "News", "", "");
                Assert.Equal("~/news/", ((RedirectResult)site.Render("~/news")).Url);
                // The redirect appends the slash and keeps the query string.
                Assert.Equal("~/news/?StartAt=2", ((RedirectResult)site.Render("~/news", "StartAt=2")).Url);
            }
        }
    
        [Fact]
        public void XmlDataPageRendersThroughItsTransform()
        {
            using (var site = new TestSite())
            {
                // The transform is picked by root element name, so Person selects
                // Transform#Person.html. IWS.Title supplies doc.Title. data.name and data.role are
                // expected to read the Name and Role elements despite the difference in case.
                site.WritePage("Transform#Person.html", "Person", "", "<h1>{%doc.Title%}</h1><p>{%data.name%} is {%data.role%}</p>")
                    .Write("people/ann#.xml", "<Person><IWS.Title>Ann Smith</IWS.Title><Name>Ann</Name><Role>Editor</Role></Person>")
                    .Write("people/bob#.xml", "<Robot><Name>Bob</Name></Robot>");
                var html = site.Get("~/people/ann.html");
                Assert.Contains("<body>\n<h1>Ann Smith</h1><p>Ann is Editor</p></body>", html);
                // Exactly one <html> is expected, so the transform page's html wrapper is not
                // nested inside another page.
                Assert.Equal(html.IndexOf("<html>"), html.LastIndexOf("<html>"));
                // No Transform#Robot.html exists, so rendering throws an Exception.
                Assert.Equal("No transform found for Robot", Assert.Throws<Exception>(() => site.Render("~/people/bob.html")).Message);
            }
        }
    
        [Fact]
        public void ConfigFilesAndPathsOutsideTheRootAreNeverServed()
        {
            using (var site = new TestSite())
            {
                // Every TestSite writes Site#.cfg, so the file exists and is still refused. The
                // "../" path would leave the root.
                Assert.Equal("Invalid URL", Assert.Throws<Exception>(() => site.Render("~/Site#.cfg")).Message);
                Assert.Equal("Invalid URL", Assert.Throws<Exception>(() => site.Render("~/../outside.html")).Message);
            }
        }
    }
}
