using IntraWeb.IWP.Configs;
using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;
using System.IO;
using IntraWeb.IWP.Docs;
using System.Xml;

namespace IntraWeb.IWP
{
	public class Feed
	{
		protected Configs.Dir.FeedClass mFeedCfg;
		protected URL mURL;

		public readonly string Title;
		public readonly string Description;
		public readonly string Copyright;

		public Feed (Configs.Dir aDirCfg, URL aURL)
		{
			mFeedCfg = aDirCfg.Feed;
			mURL = aURL;
			string indexPathname = Path.Combine(mURL.Path, "index.html");
			Document doc = null;
			if (Docs.Base.Exists(indexPathname))
			{
				// doc stays null when the directory has no index.html, and each fallback below
				// then skips it.
				doc = new Document(URL.FromPathName(aURL.PathRoot, indexPathname), null);
			}

			// Find Title
			if (!string.IsNullOrWhiteSpace(mFeedCfg.Title))
			{
				Title = mFeedCfg.Title;
			}
			else if (doc != null)
			{
				Title = doc.Title;
			}
			if (string.IsNullOrWhiteSpace(Title))
			{
				Title = "Feed";
			}

			// Find Description
			if (!string.IsNullOrWhiteSpace(mFeedCfg.Description))
			{
				Description = mFeedCfg.Description;
			}
			else if (doc != null)
			{
				Description = doc.Summary;
			}

			// Find Copyright
			Copyright = null;
			if (!string.IsNullOrWhiteSpace(mFeedCfg.Copyright))
			{
				Copyright = mFeedCfg.Copyright;
			}
			else if (doc != null)
			{
				// GetDataItem already falls back to the index document's directory data, so the
				// aDirCfg branch below is reached only when there is no index document.
				Copyright = doc.GetDataItem("$Copyright");
			}
			else if (aDirCfg.Data.ContainsKey("$copyright"))
			{
				Copyright = aDirCfg.Data["$copyright"];
			}
		}

		public void WriteAtom (URL aURL, TextWriter aWriter)
		{
			WriteFeed(aURL, aWriter, typeof(Atom10FeedFormatter));
		}

		public void WriteRSS (URL aURL, TextWriter aWriter)
		{
			WriteFeed(aURL, aWriter, typeof(Rss20FeedFormatter));
		}

		protected void WriteFeed (URL aURL, TextWriter aWriter, Type aType)
		{
			SyndicationFeed feed = GetFeed(aURL, aType == typeof(Atom10FeedFormatter));

			var settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(aWriter, settings))
			{
				// The formatter is created by reflection with the feed as its single constructor
				// argument, so aType must be a SyndicationFeedFormatter type with such a
				// constructor; disposing the XmlWriter at the end of the using block flushes the
				// output.
				var feedFormatter = (SyndicationFeedFormatter)Activator.CreateInstance(aType, new object[] {feed});
				feedFormatter.WriteTo(writer);
			}
		}

		protected SyndicationFeed GetFeed (URL aURL, bool aAtom)
		{
			// Setup & Header Feed Attributes
			SyndicationFeed feed = new SyndicationFeed();

			feed.Generator = Global.Software;
			feed.Id = aURL.LocalURL;
			feed.Title = new TextSyndicationContent(Title);
			if (!string.IsNullOrWhiteSpace(Description))
			{
				feed.Description = new TextSyndicationContent(Description);
			}
			if (!string.IsNullOrWhiteSpace(Copyright))
			{
				feed.Copyright = new TextSyndicationContent(Copyright);
			}

			// Links are relative to the feed's own address.
			SyndicationLink link = new SyndicationLink(new Uri(aURL.LocalURL, UriKind.Relative));
			link.RelationshipType = "self";
			link.MediaType = "text/html";
			link.Title = Title;
			feed.Links.Add(link);

			// Process Items for Feed
			//   Initialize Doc Reading/Processing Parameters
			DocList getter = new DocList { Method = mFeedCfg.Method, Pattern = mFeedCfg.Pattern };
			// By default each document's sort key is its $PubDate data item; yyyy-MM-dd text
			// orders the same way as the dates, so descending order puts the newest first.
			getter.SortBy = (string.IsNullOrWhiteSpace(mFeedCfg.SortBy) ? "{%data.$PubDate%}" : mFeedCfg.SortBy);
			getter.SortOrder = (string.IsNullOrWhiteSpace(mFeedCfg.SortOrder) ? "desc" : mFeedCfg.SortOrder);
			// The directory's own index.html is left out unless the configuration says otherwise,
			// and only the top directory is searched by default.
			getter.ExcludeSelf = mFeedCfg.ExcludeIndex ?? true;
			getter.IncludeSubDirs = mFeedCfg.IncludeSubDirs ?? false;
			// DocList applies this cap before undated pages are skipped below, so the feed can
			// hold fewer items than the cap.
			getter.MaxCount = mFeedCfg.MaxCount ?? 15;
			List<Document> docs = getter.GetItems(aURL.PathRoot, Path.Combine(aURL.Path, "index.html"), aURL.Path);

			//   Add Docs to Feed
			List<SyndicationItem> items = new List<SyndicationItem>();
			foreach (var doc in docs)
			{
				//   Header Fields
				SyndicationItem item = new SyndicationItem();
				// The item Id is the document's URL relative to the path root, reused as the
				// item's relative link.
				item.Id = URL.ToURL(aURL.PathRoot, doc.URL.PathName);
				item.Links.Add(new SyndicationLink(new Uri(item.Id, UriKind.Relative)));
				item.Title = new TextSyndicationContent(doc.Title);
				item.Content = new TextSyndicationContent(doc.Summary, TextSyndicationContentKind.Plaintext);
				//   Size & Date Fields
				string pubDate = doc.GetDataItem("$PubDate");
				// A listed page without $PubDate as yyyy-MM-dd is left out of the feed.
				DateTime date;
				if (!DateTime.TryParseExact(pubDate, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out date))
				{
					continue;
				}
				// TryParseExact with no styles gives an unspecified DateTime kind, which
				// DateTimeOffset treats as local time.
				item.PublishDate = new DateTimeOffset(date);
				item.LastUpdatedTime = item.PublishDate;
				// Update Feed Time based on Newest Item
				if (feed.LastUpdatedTime.CompareTo(item.LastUpdatedTime) < 0)
				{
					// After the loop the feed time is the latest publish date among the items that
					// were kept.
					feed.LastUpdatedTime = item.LastUpdatedTime;
				}
				//   Add Item
				items.Add(item);
			}

			feed.Items = items;

			return feed;
		}
	}
}
