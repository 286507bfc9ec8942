/*
 * Builds a site whose news folder has a Dir#.cfg naming a feed, an index page, an undated page and
 * three pages dated through head.data comments. It then fetches atom.xml and rss.xml from the
 * folder and checks the feed title, the entry order and the links. It also checks that a page in
 * the folder advertises both feeds. Finally it empties the Feed element and checks that the Atom
 * title falls back to the index page's title.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace IntraWeb.IWP.Tests
{
    public class FeedTests
    {
        [Fact]
        public void FolderPublishesAtomAndRssFeedsOfItsPages()
        {
            using (var site = new TestSite())
            {
                // index.html and undated.html set no $PubDate, and the entry lists asserted below
                // hold only the three dated pages, so the test expects both of them to be left out
                // of the feeds.
                site.WriteDir("news", "<Feed><Title>News feed</Title></Feed>")
                    .WritePage("news/index.html", "News", "", "<p>All the news.</p>")
                    .WritePage("news/undated.html", "Undated", "", "<p>Text.</p>");
                string[] titles = { "One", "Two", "Three" };
                for (int i = 0; i < 3; i++)
                {
                    // The day is i + 1 appended to a fixed month prefix, so One is the earliest
                    // page and Three the latest.
                    site.WritePage("news/" + titles[i] + ".html", titles[i], "<!-- {%head.data $PubDate=2026-01-0" + (i + 1) + "%} -->", "<p>Text.</p>");
                }

                XNamespace atom = "http://www.w3.org/2005/Atom";
                var feed = XDocument.Parse(site.Get("~/news/atom.xml")).Root;
                Assert.Equal(atom + "feed", feed.Name);
                Assert.Equal("News feed", (string)feed.Element(atom + "title"));
                // Newest first: Three (day 3), then Two (day 2), then One (day 1).
                Assert.Equal(new[] { "Three", "Two", "One" }, feed.Elements(atom + "entry").Select(e => (string)e.Element(atom + "title")));
                // The entry's href is expected in the "!/"-rooted form, not relative to the feed
                // file.
                Assert.Equal("!/news/Three.html", (string)feed.Element(atom + "entry").Element(atom + "link").Attribute("href"));

                var rss = XDocument.Parse(site.Get("~/news/rss.xml")).Root;
                Assert.Equal("2.0", (string)rss.Attribute("version"));
                Assert.Equal("News feed", (string)rss.Element("channel").Element("title"));
                Assert.Equal(new[] { "Three", "Two", "One" }, rss.Element("channel").Elements("item").Select(e => (string)e.Element("title")));
                // RSS items carry their link as an Atom-namespaced link element, not as a plain
                // RSS link.
                Assert.Equal("!/news/Three.html", (string)rss.Element("channel").Element("item").Element(atom + "link").Attribute("href"));

                var page = site.Get("~/news/One.html");
                Assert.Contains("<link href=\"atom.xml\" type=\"application/atom+xml\" rel=\"alternate\" title=\"News feed [Atom]\">", page);
                // The assertion is ordinal, so the "RSS.xml" casing is checked, even though the
                // feed itself was fetched as rss.xml.
                Assert.Contains("<link href=\"RSS.xml\" type=\"application/rss+xml\" rel=\"alternate\" title=\"News feed [RSS]\">", page);

                // Each Get builds a new Session, so the rewritten Dir#.cfg is read; with an empty
                // Feed the expected title is "News", the index page's title.
                site.WriteDir("news", "<Feed />");
                Assert.Equal("News", (string)XDocument.Parse(site.Get("~/news/atom.xml")).Root.Element(atom + "title"));
            }
        }
    }
}
