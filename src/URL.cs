/*
 * Holds one site location in several matching forms: the site-relative URL, the full file path,
 * its folder, and the lowercased file name and extension. FromURL maps a request path to a file,
 * and FromPathName does the reverse. Both go through Init, which refuses any path whose folder is
 * not below the site root.
 */
using System;
using System.IO;

namespace IntraWeb.IWP
{
  public class URL
  {
    #region "Properties and Fields"

    protected string mLocalURL;
    public string LocalURL
    {
      get { return mLocalURL; }
    } // Something like Templates/Test.htd

    protected string mPathRoot;                           // "...\My Sites\Main\"
    public string PathRoot
    {
      get { return mPathRoot; }
    }

    protected string mPathName;                           // The full name with path: "...\My Sites\Main\Templates\Test.htd"
    public string PathName
    {
      get { return mPathName; }
    }
    protected string mPath;
    public string Path
    {
      get { return mPath; }
    }
    // The full path, not including the file name: "...\My Sites\Main\Templates\"

    protected string mFileName;                           // Name of the file, lower case
    public string FileName
    {
      get { return mFileName; }
    }

    protected string mExt;                                // Extension of file name, lower case
    public string Ext
    {
      get { return mExt; }
    }

    /// <summary>
    /// Throws if the folder lies outside aPathRoot. Ext keeps its dot and is lowercased, e.g.
    /// ".html".
    /// </summary>
    protected void Init(string aPathRoot, string aLocalURL, string aPathName)
    {
      mPathRoot = aPathRoot;
      mLocalURL = aLocalURL;
      mPathName = aPathName;

      mPath = System.IO.Path.GetDirectoryName(aPathName);
      if (!PathFinder.PathIsBelow(aPathRoot, mPath))
        throw new Exception("Root violation");

      mFileName = System.IO.Path.GetFileName(aPathName).ToLower();
      mExt = System.IO.Path.GetExtension(FileName).ToLower();
    }

    protected URL()
    {
    }
    #endregion

    #region "Static and constructors"

    public static URL FromPathName(string aPathRoot, string aPathName)
    {
      URL r = new URL();
      string loc = ToURL(aPathRoot, aPathName);
      r.Init(aPathRoot, loc, aPathName);
      return r;
    }

    /// <summary>
    /// "~/Blog/a.html" becomes "/Blog/a.html", and "~/" becomes "" for the site root. Because
    /// aMustExist is false, a path that does not exist is accepted, and only an out-of-root or
    /// refused path throws.
    /// </summary>
    public static URL FromURL(string aPathRoot, string aLocalURL)
    {
      URL r = new URL();

      if (aLocalURL.StartsWith("~"))
        aLocalURL = aLocalURL.Substring(1);

      if (aLocalURL == "/")
        aLocalURL = "";

      string pn = ToPathName(aPathRoot, aLocalURL, false);
      if (pn == null)
        throw new Exception("Invalid URL");

      r.Init(aPathRoot, aLocalURL, pn);
      return r;
    }

    /// <summary>
    /// Everything up to the last "!" is dropped. A path outside the root or one containing "#" is
    /// refused, so files like Site#.cfg and Dir#.cfg cannot be addressed. If no page exists and the
    /// URL has a "$", the text from the first "$" is searched for in the folder and its parents,
    /// e.g. "Blog/$menu.html" looks for "$menu.html" upward from Blog.
    /// </summary>
    public static string ToPathName(string aFileRoot, string aURL, bool aMustExist = true)
    {
      aURL = aURL.Replace('/', System.IO.Path.DirectorySeparatorChar);

      // Some browsers (FAB) pass the whole local URL instead of the part after the script
      int i = aURL.LastIndexOf('!');
      if (i >= 0)
        aURL = aURL.Substring(i + 1);

      string f;
      if (aURL.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
        f = PathFinder.Combine(aFileRoot, aURL.Substring(1));
      else
        f = PathFinder.Combine(aFileRoot, aURL);

      // This prefix test is case-sensitive, unlike the one in ToURL.
      if (!f.StartsWith(aFileRoot))
        return null;

      if (f.Contains(@"#"))
        return null;

      if (Docs.Base.Exists(f))
        return f;

      if (aURL.Contains("$"))
      {
        int j = aURL.IndexOf("$");
        return PathFinder.CrawlUp(aFileRoot, System.IO.Path.GetDirectoryName(f), aURL.Substring(j));
      }

      if (!aMustExist)
        return f;

      return null;
    }

    /// <summary>
    /// With root "C:\Site\" and path "C:\Site\Blog\a.html" the result is "!Blog/a.html"; the "!"
    /// marks this form, which ToPathName and Session.Render both strip.
    /// </summary>
    public static string ToURL(string aFileRoot, string aPathname)
    {
      if (!aPathname.ToLower().StartsWith(aFileRoot.ToLower()))
        throw new Exception("Path root mismatch.");

      return ("!" + aPathname.Substring(aFileRoot.Length)).Replace(System.IO.Path.DirectorySeparatorChar, '/');
    }
    #endregion
  } // End of URL class
} // End of IntraWeb.IWP namespace
