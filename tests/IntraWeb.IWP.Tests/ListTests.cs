/*
 * Checks three page tags against small temporary sites. enum.list should sort a folder's pages by
 * title. enum.inline should sort dated pages and page through them with StartAt. nav.crumbs should
 * build a trail of index pages from the root down.
 */
using Xunit;

namespace IntraWeb.IWP.Tests
{
    public class ListTests
    {
        [Fact]
        public void EnumListSortsAFoldersPagesByTitle()
        {
            using (var site = new TestSite())
            {
                // The file names a to d are in a different order from their titles. The expected
                // list Ann, Bert, Carl, Dora, Eve therefore shows that sorting is by title. The
                // index page itself appears in the list as Ann.
                site.WritePage("people/index.html", "Ann", "", "{%enum.list%}")
                    .WritePage("people/a.html", "Dora", "", "")
                    .WritePage("people/b.html", "Carl", "", "")
                    .WritePage("people/c.html", "Bert", "", "")
                    .WritePage("people/d.html", "Eve", "", "");
                Assert.Contains("<ul>\n<li><a href=\"!/people/index.html\">Ann</a></li>\n<li><a href=\"!/people/c.html\">Bert</a></li>\n"
                    + "<li><a href=\"!/people/b.html\">Carl</a></li>\n<li><a href=\"!/people/a.html\">Dora</a></li>\n"
                    + "<li><a href=\"!/people/d.html\">Eve</a></li>\n</ul>", site.Get("~/people/index.html"));
            }
        }

        [Fact]
        public void EnumInlinePagesThroughStartAt()
        {
            using (var site = new TestSite())
            {
                // Sorted by $PubDate, newest first, excluding the index page, two items per page,
                // with the start taken from the StartAt query. The expected links all have href
                // "#" and are joined by ",". The square brackets mark where the tag's output
                // begins and ends.
                site.WritePage("news/index.html", "News", "", "[{%enum.inline SortBy=`{%data.$PubDate%}` SortOrder=desc ExcludeSelf=true MaxCount=2 StartAt=`{%query.StartAt%}` URL=# Delim=,%}]");
                string[] titles = { "One", "Two", "Three", "Four" };
                for (int i = 0; i < 4; i++)
                {
                    site.WritePage("news/" + titles[i] + ".html", titles[i], "<!-- {%head.data $PubDate=2026-01-0" + (i + 1) + "%} -->", "");
                }
                // With no query the order is Four, Three, Two, One. The first page shows Four and
                // Three, and only a Next link, to StartAt=2 (0 + 2).
                Assert.Contains("[<a href=\"#\">Four</a>,<a href=\"#\">Three</a><p align=center><a href=\"?StartAt=2\">Next --&gt;</a></p>\n]",
                    site.Get("~/news/index.html"));
                // StartAt=1 shows positions 1 and 2 (Three, Two). Next goes to 1 + 2 = 3. Previous
                // goes to 0 rather than 1 - 2 = -1.
                Assert.Contains("[<a href=\"#\">Three</a>,<a href=\"#\">Two</a><p align=center><a href=\"?StartAt=0\">&lt;-- Previous</a>"
                    + "&nbsp;&nbsp;&nbsp;<a href=\"?StartAt=3\">Next --&gt;</a></p>\n]", site.Get("~/news/index.html", "StartAt=1"));
                // Requested through the folder path. StartAt=2 shows the last two items, so the
                // page has a Previous link but no Next link.
                Assert.Contains("[<a href=\"#\">Two</a>,<a href=\"#\">One</a><p align=center><a href=\"?StartAt=0\">&lt;-- Previous</a></p>\n]",
                    site.Get("~/news/", "StartAt=2"));
            }
        }

        [Fact]
        public void NavCrumbsListsTheIndexPagesFromTheTop()
        {
            using (var site = new TestSite())
            {
                // a/c and a/c/d have no index page. The second page's trail is therefore expected
                // to stop at Alpha. Neither trail includes the page itself.
                site.WritePage("index.html", "Home", "", "")
                    .WritePage("a/index.html", "Alpha", "", "")
                    .WritePage("a/b/index.html", "Beta", "", "")
                    .WritePage("a/b/page.html", "Page", "", "[{%nav.crumbs%}]")
                    .WritePage("a/c/d/page.html", "Page", "", "[{%nav.crumbs%}]");
                Assert.Contains("[<a href=\"!/index.html\">Home</a> » <a href=\"!/a/index.html\">Alpha</a> » <a href=\"!/a/b/index.html\">Beta</a>]",
                    site.Get("~/a/b/page.html"));
                Assert.Contains("[<a href=\"!/index.html\">Home</a> » <a href=\"!/a/index.html\">Alpha</a>]", site.Get("~/a/c/d/page.html"));
            }
        }
    }
}
