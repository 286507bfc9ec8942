/*
 * Checks that doc.Title and doc.Summary with a Src parameter describe the named page rather than
 * the current one, and that an empty name on head.template fails at render time.
 */
using System;
using Xunit;

namespace IntraWeb.IWP.Tests
{
    public class TagTests
    {
        [Fact]
        public void DocTagsWithSrcDescribeThatPage()
        {
            using (var site = new TestSite())
            {
                site.WritePage("news/first.html", "First news", "", "<h2>Lead</h2><p>Opening words.</p><p>More words.</p>")
                    .WritePage("index.html", "Home", "", "[{%doc.Title Src=news/first.html%}: {%doc.Summary Src=news/first.html%}]");
                // The summary is the text of the first p only, "Opening words.". The h2 and the
                // second p are left out, and it is followed by a space and a More... link to the
                // source page.
                Assert.Contains("[First news: Opening words. <a href=\"!/news/first.html\">More...</a>]", site.Get("~/index.html"));
            }
        }

        [Fact]
        public void HeadTemplateWithNoNameFails()
        {
            using (var site = new TestSite())
            {
                site.WritePage("index.html", "Home", "<!-- {%head.template name=%} -->", "");
                // "name=" with nothing after it counts as empty, and the error surfaces from
                // Render as an Exception.
                Assert.Equal("Required parameter name is empty or null.", Assert.Throws<Exception>(() => site.Render("~/index.html")).Message);
            }
        }
    }
}
