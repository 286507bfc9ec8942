/*
 * Wraps a source document found under the site root together with its directory configuration, and
 * exposes title, summary, head, body, template and data lookups. The constructor finds the source
 * through Docs.Base.Find and throws if it is missing, then loads the directory configuration with
 * Dir.LoadUp and derives the title. Template and data lookups prefer the document's own values and
 * fall back to the directory configuration. ProcessTags runs tag text with this document as the
 * parser's context.
 */
using IntraWeb.IWP.Configs;
using System;
using System.Linq;
using IntraWeb.IWP.Docs;
using System.IO;
using IntraWeb.IWP.Parsers;

namespace IntraWeb.IWP
{
	public class Document
	{
		/// <summary>
		/// The requested document we're serving
		/// </summary>
		protected readonly Docs.Base mDoc;
		/// <summary>
		/// The URL of the requested document
		/// </summary>
		protected URL mURL;

		public readonly string PathRoot;
		public readonly System.Web.HttpRequestBase Request;

		public URL URL
		{
			get
			{
				return mURL;
			}
		}

		protected Dir mDirCfg;
		public Configs.Dir DirCfg
		{
			get
			{
				return mDirCfg;
			}
		}
		public string Summary
		{
			get
			{
				return mDoc.Summary;
			}
		}
		protected string mTitle;
		public string Title
		{
			get
			{
				return mTitle;
			}
		}

		public TextReader GetBody()
		{
			return mDoc.GetBody();
		}

		public string Head
		{
			get
			{
				if (mDoc is Docs.HTML)
				{
					return (mDoc as Docs.HTML).Head;
				}
				return null;
			}
		}

		public string Template
		{
			get
			{
				if (mDoc.Template != null)
				{
					return mDoc.Template;
				}
				return mDirCfg.Template;
			}
		}

		protected void SetTitle ()
		{
			if (!string.IsNullOrWhiteSpace(mDoc.Title))
			{
				mTitle = mDoc.Title;
				return;
			}

			// With no usable title, the file name is used; for an index page the last segment of
			// URL.Path is used instead, so a path ending in "\news" with index.html gives "news".
			mTitle = Path.GetFileNameWithoutExtension(URL.PathName);
			if (string.Equals( mTitle, "index", StringComparison.CurrentCultureIgnoreCase))
			{
				var dirs = URL.Path.Split(new char[] {Path.DirectorySeparatorChar});
				mTitle = dirs.Last();
			}
		}

		public string GetDataItem (string aName)
		{
			aName = aName.ToLower();
			string result;
			if (mDoc.Data.TryGetValue(aName, out result))
			{
				return result;
			}
			if (DirCfg.Data.TryGetValue(aName, out result))
			{
				return result;
			}
			return null;
		}

		public string GetPathnameFromURL (string aURL)
		{
			// Resolves aURL against this document's directory after turning '/' into '\\', then
			// round-trips it through URL.ToURL and URL.ToPathName with the site's path root.
			string pathname = Path.Combine(Path.GetDirectoryName(URL.PathName), aURL.Replace("/", "\\"));
			string newURL = URL.ToURL(URL.PathRoot, pathname);
			return URL.ToPathName(URL.PathRoot, newURL, true);
		}

		public Document(URL aURL, System.Web.HttpRequestBase aRequest)
		{
			mURL = aURL;
			Request = aRequest;

			// This must succeed before SetTitle runs, because SetTitle reads mDoc.Title.
			mDoc = Docs.Base.Find(mURL.PathRoot, mURL.PathName, true);
			if (mDoc == null)
			{
				throw new Exception("Specified source document not found.");
			}

			mDirCfg = Dir.LoadUp(URL.PathRoot, URL.Path);
			SetTitle();
		}

		public Document NewChildDoc(string aPathName)
		{
			return new Document(URL.FromPathName(URL.PathRoot, aPathName), Request);
		}

		public string ProcessTags (string aInput)
		{
			// DocList calls this to build its sort keys.
			return new StreamReader(TagParser.ExecuteUntilDone(new StringReader(aInput), this, false)).ReadToEnd();
		}
	}
}
