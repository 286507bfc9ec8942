/*
 * Converts an HTML page into an IwpDoc and checks the kind and content of each part it yields. It
 * then saves the document as a .iwp file and reloads it. The test expects the same HTML before and
 * after the round trip, and expects the site to serve that HTML for the file's .html path.
 */
using System.IO;
using System.Linq;
using IntraWeb.IWP.IwpParts;
using Xunit;

namespace IntraWeb.IWP.Tests
{
    public class IwpDocTests
    {
        [Fact]
        public void HtmlPageBecomesAStructuredPageWithAllItsText()
        {
            using (var site = new TestSite())
            {
                // The newlines between the elements are white-space-only text. The expected part
                // list has exactly five entries, one for each element: h2, p, img, ul and ol.
                site.WritePage("source.html", "Source", "", "\n<h2>Intro <i>part</i></h2>\n"
                    + "<p>Some <b>bold <i>nested</i></b> and <i>slanted</i> text, see <a href=\"/x.html\">the <span>site</span></a>.</p>\n"
                    + "<img src=\"pic.png\">\n<ul><li>one</li><li>two <span>s</span></li></ul>\n<ol><li>first</li></ol>\n");
                var doc = IwpDoc.LoadHTML(Path.Combine(site.Root, "source.html"));

                Assert.Equal(new[] { typeof(SectionHeader), typeof(Content), typeof(Image), typeof(List), typeof(List) }, doc.Items.Select(p => p.GetType()));
                Assert.Equal("Intro part", ((SectionHeader)doc[0]).Title);
                // Inline tags become name{...} forms: b becomes bold{}, i becomes italic{} and a
                // becomes link{text|href}. The i nested inside b is flattened, so "<b>bold
                // <i>nested</i></b>" gives "bold{bold nested}". The span is dropped but its text
                // is kept.
                Assert.Equal("Some bold{bold nested} and italic{slanted} text, see link{the site|/x.html}.", ((Content)doc[1]).Text);
                Assert.Equal("pic.png", ((Image)doc[2]).Source);
                Assert.Equal(new[] { "one", "two s" }, ((List)doc[3]).Items);
                Assert.True(((List)doc[4]).Ordered);

                // The file is saved as guide#.iwp, and the last assertion fetches ~/guide.html,
                // which the test expects to render this file.
                doc.Save(Path.Combine(site.Root, "guide#.iwp"));
                var html = string.Concat(doc.Items.Select(p => p.ToHTML()));
                Assert.Equal(html, string.Concat(IwpDoc.Load(Path.Combine(site.Root, "guide#.iwp")).Items.Select(p => p.ToHTML())));
                // On output, the h2 comes back as h3, the image gets a wrapping p and a display:
                // block style, and the span inside the li is gone.
                Assert.Equal("<h3>Intro part</h3><p>Some <b>bold nested</b> and <i>slanted</i> text, see <a href=\"/x.html\">the site</a>.</p>"
                    + "<p><img src=\"pic.png\" style=\"display: block;\"></p><ul><li>one</li><li>two s</li></ul><ol><li>first</li></ol>", html);
                Assert.Contains("<body>\n" + html + "</body>", site.Get("~/guide.html"));
            }
        }
    }
}
