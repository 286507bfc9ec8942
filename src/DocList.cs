using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IntraWeb.IWP.Docs;
using IntraWeb.IWP.Parsers;

namespace IntraWeb.IWP
{
	/// <summary>
	/// Lists pages, files or folders under a path. Each one is keyed by its rendered SortBy text,
	/// sorted on that key, then trimmed by StartAt and MaxCount.
	/// </summary>
	public class DocList
	{
		/// <summary>
		/// How to choose files to list.
		/// Method = "Doc"   returns .html files with all relevant settings, such as excluded from DocTree/exclude_html, etc.
		/// Method = "File"  returns files with certaing file extension(s)
		/// Method = "Dir"   returns directories with an index.html document
		/// Method = "Crumb" returns breadcrumb sequence to parent directories with an index.html document
		/// </summary>
		public string Method
		{
			get
			{
				return mMethod;
			}
			set
			{
				if (value == null)
				{
					mMethod = null;
					return;
				}
				// The value is stored lowercased so later checks can compare against lowercase
				// literals. Null means the default.
				string lowerValue = value.ToLower();
				if (lowerValue == "doc" || lowerValue == "file" || lowerValue == "dir" || lowerValue == "crumb")
				{
					mMethod = lowerValue;
					return;
				}
				throw new Exception(value + " is an invalid value for Method property.");
			}
		}

		/// <summary>
		/// Filter result by matching a file specification when Method is
		/// File or Dir.  Optional setting.  If not specified, all files are included.
		/// </summary>
		public string Pattern;

		/// <summary>
		/// Determines how result should be sorted, if at all. Can be Asc, Desc,
		/// or None (default).  If Asc is specified, the items are sorted alphabetically
		/// by the text produced from SortBy.  If Desc is specified, the items are sorted alphabetically
		/// descending.  If None is specified, the list is not sorted.
		/// 
		/// If not specified, the sort is Asc for Method=Doc, Method=File, and
		/// Method=Dir while the sort is None for Method=Crumb.
		/// </summary>
		public string SortOrder
		{
			get
			{
				return mSortOrder;
			}
			set
			{
				if (value == null)
				{
					mSortOrder = null;
					return;
				}
				string lowerValue = value.ToLower();
				if (lowerValue == "none" || lowerValue == "asc" || lowerValue == "desc")
				{
					mSortOrder = lowerValue;
					return;
				}
				throw new Exception(value + " is an invalid value for SortOrder property.");
			}
		}

		public enum SortByEnum
			{
				none,
				asc,
				desc,
			}
		/// <summary>
		/// Specify the Tag Language text to interprite to create comparible items for the sort.
		/// </summary>
		public string SortBy;

		/// <summary>
		/// Exclude the current index.html file from the list?
		/// </summary>
		public bool ExcludeSelf;

		/// <summary>
		/// Include files in sub-directories
		/// </summary>
		public bool IncludeSubDirs;

		/// <summary>
		/// Maximum number of items to return
		/// </summary>
		public int? MaxCount;

		/// <summary>
		/// Number of result that should be skipped before returning items.
		/// </summary>
		public int? StartAt;

		/// <summary>
		/// Returns the total number of results before the StartAt
		/// and MaxCount properties were applied.  This is useful for 
		/// providing additional functionality when limiting the
		/// number of items returned.
		/// 
		/// This value is not valid until after a Get method is called.
		/// You should query .Count to determine the actual number
		/// of documents returned.
		/// </summary>
		public int TotalResultCount
		{
			get
			{
				return mTotalResultCount;
			}
		}

		protected int mTotalResultCount;
		protected string mMethod;
		protected string mSortOrder;

		protected List<KeyValuePair<string, Document>> PostProcess(List<KeyValuePair<string, Document>> aList)
		{
			// The total counts items after ExcludeSelf filtering but before StartAt and MaxCount.
			mTotalResultCount = aList.Count;
			List<KeyValuePair<string, Document>> sortedDocs = Sort(aList);
			// StartAt
			int minIdx = Math.Min(StartAt ?? 0, sortedDocs.Count);
			if (minIdx > 0)
			{
				sortedDocs.RemoveRange(0, minIdx);
			}
			// Max Count
			int maxIdx = Math.Min(MaxCount ?? int.MaxValue, sortedDocs.Count);
			if (maxIdx < sortedDocs.Count)
			{
				sortedDocs.RemoveRange(maxIdx, sortedDocs.Count - maxIdx);
			}

			return sortedDocs;
		}

		/// <summary>
		/// Returns a collection of Document objects from files below a directory
		/// </summary>
		/// <param name="aPathRoot">The root directory of the website being searched</param>
		/// <param name="aRootDoc">The document being searched from</param>
		/// <param name="aPath">The path under which to search</param>
		public List<Document> GetItems(string aPathRoot, string aRootDoc, string aPath)
		{
			List<KeyValuePair<string, Document>> docs = new List<KeyValuePair<string, Document>>();
			foreach (string iPathname in GetDocs(aPathRoot, aPath))
			{
				// The comparison is case-insensitive but not path-normalising, so aRootDoc must be
				// in the same form as the enumerated pathnames to be skipped.
				if (ExcludeSelf && string.Compare(iPathname, aRootDoc, true) == 0)
				{
					continue;
				}
				var node = new Document(IWP.URL.FromPathName(aPathRoot, iPathname), null);
				// Every listed file is opened as a Document, which throws when its source cannot
				// be found.
				docs.Add(new KeyValuePair<string, Document>(node.ProcessTags(SortBy), node));
			}

			// Post Processing
			docs = PostProcess(docs);
			List<Document> items = new List<Document>(docs.Count);
			foreach (var item in docs)
			{
				items.Add(item.Value);
			}

			return items;
		}

		/// <summary>
		/// Returns a collection of strings produce by processing
		/// files below a root directory.
		/// </summary>
		/// <param name="aPathRoot">The root directory of the website being searched</param>
		/// <param name="aRootDoc">The document being searched from</param>
		/// <param name="aPath">The path under which to search</param>
		/// <param name="aText">A string to be processed for each resulting file</param>
		public List<string> GetItems(string aPathRoot, string aRootDoc, string aPath, string aText)
		{
			List<Document> docs = GetItems(aPathRoot, aRootDoc, aPath);

			// Processing
			List<string> items = new List<string>(docs.Count);
			foreach (var node in docs)
			{
				items.Add(node.ProcessTags(aText));
			}
			
			return items;
		}

		/// <summary>
		/// Returns a filtered collection of pathnames below a path
		/// </summary>
		/// <param name="aPathRoot">The root directory of the website being searched</param>
		/// <param name="aPath">The path under which to search</param>
		protected List<string> GetDocs(string aPathRoot, string aPath)
		{
			List<string> files = new List<string>();
			var searchOpt = IncludeSubDirs ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

			string method = Method ?? "doc";
			if (method == "doc")
			{
				files = Directory.GetFiles(aPath, "*.html", searchOpt).ToList();
				// A page may exist only as name#.xml. It is listed under name.html, and only once
				// when both forms exist, e.g. "about#.xml" becomes "about.html".
				foreach (string iPathname in Directory.GetFiles(aPath, "*#.xml", searchOpt).ToList())
				{
					var fullDocname = Path.GetFileNameWithoutExtension(iPathname);
					// This drops the trailing '#' from the name.
					fullDocname = fullDocname.Substring(0, fullDocname.Length - 1);
					string docname = Path.Combine(Path.GetDirectoryName(iPathname), fullDocname + ".html");
					if (!files.Contains(docname))
					{
						files.Add(docname);
					}
				}
			}
			else if (method == "file")
			{
				string patt = Pattern ?? "*.*";
				files = Directory.GetFiles(aPath, patt, searchOpt).ToList();
			}
			else if (method == "dir")
			{
				string patt = Pattern ?? "*";
				foreach (string iPath in Directory.GetDirectories(aPath, patt, searchOpt))
				{
					string docname = Path.Combine(iPath, "index.html");
					// Only folders that contain an index page are listed.
					if (Base.Exists(docname))
					{
						files.Add(docname);
					}
				}
			}
			else if (method == "crumb")
			{
				// Breadcrumbs are built by climbing parent folders. Insert(0) puts the topmost
				// page first. The loop ends when CrawlUp finds nothing at or below aPathRoot.
				while (true)
				{
					string pathname = PathFinder.CrawlUp(aPathRoot, aPath, "index.html");
					if (pathname == null)
					{
						break;
					}
					files.Insert(0, pathname);
					aPath = Directory.GetParent(Path.GetDirectoryName(pathname)).FullName;
				}
			}

			return files;
		}

		// Post processing sort
		private List<KeyValuePair<string, Document>> Sort(List<KeyValuePair<string, Document>> aItems)
		{
			// With no SortOrder, the doc, file and dir methods sort ascending, and a null Method is
			// doc. Any other Method keeps the list in enumeration order.
			string sortOrder = SortOrder;
			string method = Method ?? "doc";
			if (string.IsNullOrEmpty(sortOrder) )
			{
				if (method == "doc" || method == "file" || method == "dir")
				{
					sortOrder = "asc";
				}
				else if (method == "crumb")
				{ // for breadcrumbs, do not sort
					sortOrder = "none";
				}
			}
			if (sortOrder == "asc")
			{
				// Keys compare as culture-aware strings, not numbers, so "10" sorts before "9".
				// OrderBy is stable, so equal keys keep their file order.
				return aItems.OrderBy(q => q.Key).ToList();
			}
			else if (sortOrder == "desc")
			{
				return aItems.OrderByDescending( q=>q.Key).ToList();
			}
			else
			{ // no sort
				return aItems;
			}
		}
	}
}
