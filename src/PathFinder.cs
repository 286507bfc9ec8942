using System;
using System.Linq;
using System.IO;
using IntraWeb.IWP.Docs;

namespace IntraWeb.IWP
{
	public static class PathFinder
	{
		public static string EnsureTrail (string aPath)
		{
			// defensive - add directory sep char
			return aPath.EndsWith(new string(Path.DirectorySeparatorChar, 1)) ? aPath : aPath + Path.DirectorySeparatorChar;
		}

		public static bool PathnameIsBelow (string aRoot, string aPathname)
		{
			// The trailing separator stops "C:\site" from matching "C:\site2\x". The match ignores
			// case.
			aRoot = EnsureTrail(Path.GetFullPath(aRoot));
			aPathname = Path.GetFullPath(aPathname);
			return aPathname.StartsWith(aRoot, StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool PathIsBelow (string aRoot, string aSubPath)
		{	// ensure supb path has a trail so it's read as a directory not a full path
			// Adding the separator makes the root folder itself count as below the root.
			return PathnameIsBelow(aRoot, EnsureTrail(aSubPath));
		}

		public static string Combine (string aBase, string aPath)
		{	// advanced combine - convert URL sep char to actual path sep char
			// then, ensure whole path is full, then if directory, add index.html if none specified.
			aPath = aPath.Replace('/', '\\');
			var res = Path.GetFullPath(Path.Combine(aBase, aPath));
			// An existing folder, with or without a trailing slash, resolves to its index.html,
			// e.g. "docs" becomes ...\docs\index.html.
			if (Directory.Exists(res))
			{
				res = EnsureTrail(res);
			}
			if (res.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				res += "index.html";
			}
			return res;
		}

		public static string ToRelative(string aRoot, string aOther)
		{
			var root = new Uri(aRoot);
			var other = new Uri(aOther);
			return root.MakeRelativeUri(other).ToString();
		}

		/// <summary>
		/// this method crawls up from a given location to a given root looking
		/// for the given filename.  returns first existing pathname or null.
		/// </summary>
		public static string CrawlUp (string aRoot, string aPath, string aFinalPathname)
		{
			// defensive - root defaults to site root
			if (aRoot == null)
			{
				// With no root, the search may climb up to the drive root.
				aRoot = Path.GetPathRoot(aPath);
			}
			// loop until a legal document is found or until we're no longer below the root
			while (true)
			{
				var testPath = Path.Combine(aPath, aFinalPathname);
				// exit when we're no longer below the root
				if (!PathnameIsBelow(aRoot, testPath))
				{
					return null;
				}
				// if specified file exists here, success
				if (File.Exists(testPath) || Base.Exists(testPath))
				{
					return testPath;
				}
				// done if directory has no parent directory
				var dir = Directory.GetParent(aPath);
				// Directory.GetParent returns null at the drive root, which ends the climb.
				if (dir == null)
				{
					return null;
				}
				// crawl up to parent directory
				aPath = dir.FullName;
			}
		}

		public static string GetContentType (string aFilenameOrExt)
		{
			string ext = aFilenameOrExt;
			if (!ext.StartsWith("."))
			{
				ext = Path.GetExtension(aFilenameOrExt).ToLower();
			}

			string result = null;
			// The content type comes from the Windows registry mapping for the extension. An
			// argument already starting with "." is used as given, without lowercasing.
			var reg = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
			if (reg != null)
			{
				result = reg.GetValue("Content Type") as string;
				reg.Close();
			}
			return result ?? "application/octet-stream";
		}
	}
}
