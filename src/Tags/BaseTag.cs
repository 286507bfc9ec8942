/*
 * Defines the tags that pages embed, and the code that turns a tag name plus parameters into HTML.
 * A static constructor scans the assembly once and registers each concrete BaseTag subclass in a
 * namespace below IntraWeb.IWP.Tags under a dotted lowercase key, along with a few shortcut names.
 * Get resolves a name to a type and binds the instance to its owning Document. The dictionary
 * overload then copies parameters onto public properties by reflection and calls Initialize. After
 * that, DoToHTML writes the output through one of two ToHTML overloads, wrapped in Prefix and
 * Suffix.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.IO;
using Atozed.Core;
namespace IntraWeb.IWP.Tags
{
  #region  BaseTag class  
  public abstract class BaseTag
  {
    /// <summary>
    /// Keyed by the namespace part after TagNS plus the class name, all lowercased:
    /// IntraWeb.IWP.Tags.Doc.Title is stored as "doc.title".
    /// </summary>
    public static Dictionary<string, Type> TagTypes;  
    /// <summary>
    /// Shortcuts are one-word tag names, kept in both directions so ToIWP can turn a tag instance
    /// back into its shortcut form.
    /// </summary>
    public static Dictionary<string, Type> ShortcutStrings;
    public static Dictionary<Type, string> ShortcutTypes;
    public const string TagNS = "IntraWeb.IWP.Tags.";
    protected Document mOwnerDoc;
    public Document Doc { get { return mOwnerDoc; } }

    protected string mPrefix = ""; // Keep in front of all other output.
    /// <summary>
    /// Only &amp;lt; and &amp;gt; are decoded, so markup can be passed in a parameter value; other
    /// entities stay as written.
    /// </summary>
    public string Prefix { get { return mPrefix; } set { mPrefix = DecodeHTML(value); } }  

    protected string mSuffix = "";
    public string Suffix { get { return mSuffix; } set { mSuffix = DecodeHTML(value); } }


    protected string DecodeHTML(string aValue)
    {
      return aValue.Replace("&lt;", "<").Replace("&gt;", ">");
    }

    /// <summary>
    /// Reached through GetWithUnnamed; only tags that accept positional parameters, such as Link,
    /// override this.
    /// </summary>
    protected virtual void SetUnnamedParams(string[] aParams)
    {
      throw new Exception(GetType().Name + " does not support unnamed parameters.");
    }

    /// <summary>
    /// A null return tells DoToHTML to use the writer overload instead; a non-null string, even an
    /// empty one, means the writer overload is skipped.
    /// </summary>
    protected virtual string ToHTML()
    {
      return null;
    }

    protected virtual void ToHTML(TextWriter aWriter)
    {
    }

    /// <summary>
    /// On the string path an empty result suppresses Prefix and Suffix as well, so a tag like
    /// Sys.Null emits nothing at all. On the writer path Prefix and Suffix are always written, even
    /// if the overload writes nothing.
    /// </summary>
    public void DoToHTML(TextWriter aWriter)
    {
      string s = ToHTML();
      if (s != null)
      {
        if (s != "")
          aWriter.Write(Prefix);
        aWriter.Write(s);
        if (s != "")
          aWriter.Write(Suffix);
      }
      else
      {
        aWriter.Write(Prefix);
        ToHTML(aWriter);
        aWriter.Write(Suffix);
      }
    }

    /// <summary>
    /// Called by the dictionary overload of Get after all parameters are applied, so overrides can
    /// validate them; GetWithUnnamed does not call it.
    /// </summary>
    public virtual void Initialize()
    {
    }
    /// <summary>
    /// Receives each parameter that has no writable public property of that name; the default
    /// rejects it.
    /// </summary>
    public virtual void SetExtraParam(string aName, string aValue)
    {
      throw new Exception("Extra params not supported by this tag.");
    }

    /// <summary>
    /// Shortcuts are registered first, then every non-abstract subclass whose namespace starts with
    /// TagNS is added. Dictionary.Add throws on a repeated key, so two tags whose names differ only
    /// in case within one namespace would fail type initialization.
    /// </summary>
    static BaseTag()
    {
      TagTypes = new Dictionary<string, Type>();
      ShortcutStrings = new Dictionary<string, Type>();
      ShortcutTypes = new Dictionary<Type, string>();

      AddShortcut("bold", typeof(Style.Bold));
      AddShortcut("italic", typeof(Style.Italic));
      AddShortcut("link", typeof(Nav.Link));

      foreach (var t in typeof(BaseTag).Assembly.GetTypes())
        if (t.IsSubclassOf(typeof(BaseTag)) && !t.IsAbstract)
        {
          string k = t.Namespace.ToLower();
          if (k.StartsWith(TagNS, StringComparison.CurrentCultureIgnoreCase))
            TagTypes.Add(k.Substring(TagNS.Length) + "." + t.Name.ToLower(), t);
        }
    }
    private static void AddShortcut(string aText, Type aType)
    {
      ShortcutStrings.Add(aText, aType);
      ShortcutTypes.Add(aType, aText);
    }

    /// <summary>
    /// A single word must be a registered shortcut, because the indexer throws otherwise. A dotted
    /// name is first looked up exactly; failing that, the "&lt;prefix&gt;.all" catch-all type is
    /// used with the second segment as its name. For example, "data.author" has no exact entry, so
    /// Data.All is created with Name "author".
    /// </summary>
    public static BaseTag Get(string aTagName, Document aDoc)
    {
      BaseTag r = null;
      aTagName = aTagName.ToLower();
      string cname = null;
      string[] s = aTagName.Split('.');

      Type t = null;
      if (s.Length == 1)
      {
        t = ShortcutStrings[aTagName];
        cname = aTagName;
      }
      else if (!TagTypes.TryGetValue(aTagName, out t))
      {
        if (TagTypes.TryGetValue(s[0] + ".all", out t))
          cname = s[1];        
        else
          throw new Exception(aTagName + " tag not found.");
      }

      // BaseAll types take the resolved name through their constructor; other tags need a public
      // parameterless constructor.
      if (t.IsSubclassOf(typeof(BaseAll)))
        r = (BaseAll)Activator.CreateInstance(t, new object[] { cname });
      else
        r = (BaseTag)Activator.CreateInstance(t);

      if (r != null)
      {
        r.mOwnerDoc = aDoc;
      }
      return r;
    }

    /// <summary>
    /// Positional parameters go to SetUnnamedParams; Initialize is not run on this path.
    /// </summary>
    public static BaseTag GetWithUnnamed(string aTagName, string[] aParams, Document aDoc)
    {
      BaseTag ret = Get(aTagName, aDoc);
      if (ret != null)
        ret.SetUnnamedParams(aParams);
      return ret;
    }

    /// <summary>
    /// Property names match case-insensitively. A string property takes the value as is, and a bool
    /// or bool? is true only for "true" in any case, so "yes" gives false. A writable property of
    /// another type matches but is left unset. A missing or read-only property routes the pair to
    /// SetExtraParam. Initialize runs even when aParams is null.
    /// </summary>
    public static BaseTag Get(string aTagName, Dictionary<string, string> aParams, Document aDoc)
    {
      BaseTag tag = Get(aTagName, aDoc);
      if (tag == null)
        return null;

      if (aParams != null)
      {
        Type t = tag.GetType();
        foreach (var kvp in aParams)
        {
          string name = kvp.Key;
          string val = kvp.Value;

          var pdesc = t.GetProperty(name, BindingFlags.IgnoreCase | BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.Public);
          if (pdesc != null && pdesc.CanWrite)
          {
            if (pdesc.PropertyType == typeof(string))
              pdesc.SetValue(tag, val, null);
            else if (pdesc.PropertyType == typeof(Boolean) || pdesc.PropertyType == typeof(Boolean?))
              pdesc.SetValue(tag, val.ToLower() == "true", null);
          }
          else
            tag.SetExtraParam(name, val);
        }
      }
      tag.Initialize();

      return tag;
    }

    protected BaseTag()
    {
    }


    /// <summary>
    /// Used by ToIWP to rebuild the positional part of a shortcut tag.
    /// </summary>
    public virtual string GetUnnamedParams()
    {
      throw new Exception("Shortcut tag called without GetUnnamedParams");
    }

    /// <summary>
    /// A shortcut type gives "name{params}", e.g. "link{Home|/}". Any other type drops TagNS from
    /// its full name and lowercases only the first character, so Doc.Title becomes "doc.Title".
    /// </summary>
    public string ToIWP()  // Converts a tag into an IWP expression.
    {
      string s;
      if (ShortcutTypes.TryGetValue(GetType(), out s))
      {
        string up = GetUnnamedParams();
        return s + "{" + up + "}";
      }

      StringBuilder sb = new StringBuilder(GetType().FullName);
      sb = sb.Remove(0, TagNS.Length);
      sb[0] = Char.ToLower(sb[0]);

      return sb.ToString();
    }
    /// <summary>
    /// The property is found case-insensitively. Any value that is not a string counts as empty,
    /// because "as string" yields null for it.
    /// </summary>
    protected void CheckParamNotEmpty(string aName)
    {
      var pi = GetType().GetProperty(aName, BindingFlags.IgnoreCase | BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.Public);
      if (pi == null)
        throw new Exception(aName + " property not found in CheckParamNotEmpty for " + GetType().Name + " class.");
      object v = pi.GetValue(this, null);
      if (String.IsNullOrWhiteSpace(v as string))
        throw new Exception("Required parameter " + aName + " is empty or null.");
    }
  } // End of BaseTag class
  #endregion

  #region All tags
  /// <summary>
  /// Catch-all base for a tag family: Name holds the segment after the dot that had no class of its
  /// own.
  /// </summary>
  public abstract class BaseAll : BaseTag
  { // Generate a tag that displays {tt.any_tag_name...}
    public readonly string Name;
    public BaseAll(string aName)
    {
      Name = aName;
    }
  }
  #endregion
} // End of IntraWeb.IWP.Tags namespace
namespace IntraWeb.IWP.Tags.Sys
{
  using IntraWeb.IWP.Tags;
  /// <summary>
  /// Uses DateTime.Today, so only the date part is meaningful; a null Format gives the default
  /// date-time format.
  /// </summary>
  public class Now : BaseTag
  {
    public string Format { get; set; }
    protected override string ToHTML()
    {
      return DateTime.Today.ToString(Format);
    }
  } // End of Now tag
  /// <summary>
  /// Returns an empty string rather than null, so Prefix and Suffix are suppressed too.
  /// </summary>
  public class Null : BaseTag
  {
    protected override string ToHTML()
    {
      return "";
    }
  }
} // End of Sys namespace
namespace IntraWeb.IWP.Tags.Head
{
  public class BaseHead : BaseTag
  {
    public BaseHead()
    {
    }
  }
  /// <summary>
  /// Renders nothing and only stores a value. Each extra parameter overwrites the stored pair, so
  /// one name and value is kept per tag, with the name lowercased. Name and Value have no setters,
  /// so even a parameter called "name" arrives here.
  /// </summary>
  public class Data : BaseHead
  {
    protected string mName;
    public string Name { get { return mName; } }
    protected string mValue;
    public string Value { get { return mValue; } }

    protected override void ToHTML(System.IO.TextWriter aWriter)
    {
    }
    public override void SetExtraParam(string aName, string aValue)
    {
      mName = aName.ToLower();
      mValue = aValue;
    }
  } // End of Data tag
  /// <summary>
  /// Initialize rejects a missing or blank Name.
  /// </summary>
  public class Template : BaseHead
  {
    public string Name { get; set; }

    public override void Initialize()
    {
      base.Initialize();
      CheckParamNotEmpty("name");
    }

  } // End of Template tag
} // End of IntraWeb.IWP.Tags.Head namespace
namespace IntraWeb.IWP.Tags.Enum
{
  /// <summary>
  /// Lists documents through DocList. Each item is rendered from an item text, which is either Text
  /// (optionally wrapped in a link) or the body of a Template document. Subclasses only change the
  /// header, items and footer.
  /// </summary>
  public abstract class BaseEnum : BaseTag
  {
    protected DocList mDocList;
    public string Text { get; set; }
    public string URL { get; set; }
    public string Template { get; set; }
    public bool ShowNav { get; set; }
    public string Method { get; set; }
    public string Pattern { get; set; }
    public string SortBy { get; set; }
    public string SortOrder { get; set; }
    public bool? ExcludeSelf { get; set; }
    public bool? IncludeSubDirs { get; set; }
    public string MaxCount { get; set; }
    public string StartAt { get; set; }

    /// <summary>
    /// Null and empty mean different things later: a null URL links each item to {%doc.URL%}, while
    /// an empty URL produces no link.
    /// </summary>
    public BaseEnum()
    {
      Text = null;
      URL = null;
      Template = null;
      Method = null;
      Pattern = null;
      SortBy = null;
      SortOrder = null;
      MaxCount = null;
      StartAt = null;
      ShowNav = true;
    }
    public virtual void WriteHeader(TextWriter aWriter)
    {
    }
    /// <summary>
    /// Writes a pager from the DocList state set up in ToHTML. With MaxCount 10, StartAt 20 and 45
    /// results, Previous goes to StartAt=10 and Next to StartAt=30. At StartAt 40, next would be
    /// 50, which is not below 45, so only Previous appears. With no MaxCount no pager is written.
    /// </summary>
    public virtual void WriteFooter(TextWriter aWriter)
    {
      if (ShowNav)
      {
        int max = mDocList.MaxCount ?? 0;
        if (max > 0)
        {
          int? start = mDocList.StartAt;
          int s = start ?? 0;
          aWriter.Write("<p align=center>");
          if (s > 0)
          {
            int ps = Math.Max(s - max, 0);
            aWriter.Write("<a href=\"?StartAt=" + ps + "\">&lt;-- Previous</a>");
          }
          int next = s + max;
          if (next < mDocList.TotalResultCount)
          {
            if (s > 0)
              aWriter.Write("&nbsp;&nbsp;&nbsp;");

            aWriter.Write("<a href=\"?StartAt=" + next + "\">Next --&gt;</a>");
          }
          aWriter.WriteLine("</p>");
        } // MaxCount > 0
      }
    }

    public override void Initialize()
    {
      base.Initialize();
    }

    /// <summary>
    /// WriteHeader runs before the list is built. StartAt and MaxCount are passed through
    /// Doc.ProcessTags before parsing, so they may hold tags; text that does not parse as an
    /// integer is ignored, leaving the DocList default. When Template is set, the link wrapping is
    /// not applied and the template body becomes the item text.
    /// </summary>
    protected sealed override void ToHTML(TextWriter aWriter)
    {
      string s = Text ?? "{%doc.Title%}";
      if (Template == null)
      {
        if (URL != "")
          s = "<a href=\"" + (URL ?? "{%doc.URL%}") + "\">" + s + "</a>";
      }
      else
      {
        string t = Doc.GetPathnameFromURL(Template);
        if (t == null)
          throw new Exception("Enum template not found: " + Template);

        s = Doc.NewChildDoc(t).GetBody().ReadToEnd();
      }

      WriteHeader(aWriter);
      mDocList = new DocList()
      {
        Method = Method,
        Pattern = Pattern,
        SortBy = String.IsNullOrWhiteSpace(SortBy) ? "{%doc.Title%}" : SortBy,
        SortOrder = SortOrder,
        ExcludeSelf = ExcludeSelf ?? false,
        IncludeSubDirs = IncludeSubDirs ?? false,
      };

      int startat;
      if (!String.IsNullOrWhiteSpace(StartAt) && int.TryParse(Doc.ProcessTags(StartAt), out startat))
        mDocList.StartAt = startat;

      int maxcount;
      if (!String.IsNullOrWhiteSpace(MaxCount) && int.TryParse(Doc.ProcessTags(MaxCount), out maxcount))
        mDocList.MaxCount = maxcount;

      URL url = Doc.URL;
      List<string> r = mDocList.GetItems(url.PathRoot, url.PathName, url.Path, s);

      WriteItems(aWriter, r);
      WriteFooter(aWriter);
    }

    public virtual void WriteItems(TextWriter aWriter, List<string> aItems)
    {
      foreach (var x in aItems)
        aWriter.WriteLine(x);
    }
  }
  /// <summary>
  /// Writes the delimiter only between items, so three items with ", " give "a, b, c".
  /// </summary>
  public class Inline : BaseEnum
  {
    protected string mDelim = "";
    public string Delim { get { return mDelim; } set { mDelim = value; } }

    public override void WriteItems(TextWriter aWriter, List<string> aItems)
    {
      for (int i = 0; i < aItems.Count; i++)
      {
        aWriter.Write(aItems[i]);
        if (i < aItems.Count - 1)
          aWriter.Write(Delim);
      }
    }
  }
  public class List : BaseEnum
  {
    protected bool mNumbered;
    public bool Numbered { get { return mNumbered; } set { mNumbered = value; } }

    public override void WriteHeader(TextWriter aWriter)
    {
      aWriter.WriteLine(Numbered ? "<ol>" : "<ul>");
    }

    /// <summary>
    /// Replaces the base footer without calling it, so lists never show the pager.
    /// </summary>
    public override void WriteFooter(TextWriter aWriter)
    {
      aWriter.WriteLine(Numbered ? "</ol>" : "</ul>");
    }

    public override void WriteItems(TextWriter aWriter, List<string> aItems)
    {
      foreach (var x in aItems)
        aWriter.WriteLine("<li>" + x + "</li>");
    }
  }
} // End of IntraWeb.IWP.Tags.Enum namespace
namespace IntraWeb.IWP.Tags.Doc
{
  /// <summary>
  /// With no Src the tag works on its owning document. Otherwise Src is resolved relative to that
  /// document's folder and opened as a child document. This class's Doc property hides the base
  /// one, so subclasses see the target document.
  /// </summary>
  public abstract class BaseDoc : BaseTag
  {
    protected Document mDoc;
    public string Src { get; set; }
    public Document Doc { get { return mDoc; } }
    public override void Initialize()
    {
      if (Src == null)
        mDoc = base.Doc;
      else
      {
        string absurl = PathFinder.Combine(base.Doc.URL.Path, Src);
        IntraWeb.IWP.URL docurl = IntraWeb.IWP.URL.FromPathName(base.Doc.URL.PathRoot, absurl);
        mDoc = base.Doc.NewChildDoc(docurl.PathName);
      }
    }
  }
  public class Summary : BaseDoc
  {
    public string LinkText { get; set; }
    public bool NoLink { get; set; }

    public Summary()
    {
      LinkText = "More...";
    }

    // Pass NoLink=true to suppress "more" link genearted below.
    protected override void ToHTML(TextWriter aWriter)
    {
      if (Doc == null)
        return;

      aWriter.Write(Doc.Summary);
      if (!NoLink)
        aWriter.Write(" <a href=\"" + Doc.URL.LocalURL + "\">" + LinkText + "</a>");
    }
  }
  public class URL : BaseDoc
  {
    protected override string ToHTML()
    {
      return Doc.URL.LocalURL;
    }
  }
  /// <summary>
  /// Disposes the body reader after copying it.
  /// </summary>
  public class Body : BaseDoc
  {
    protected override void ToHTML(TextWriter aWriter)
    {
      if (Doc != null)
        using (TextReader rb = Doc.GetBody())
          rb.CopyTo(aWriter);
    }
  }
  /// <summary>
  /// Returns an empty string when there is no target document, which also suppresses Prefix and
  /// Suffix.
  /// </summary>
  public class Title : BaseDoc
  {
    protected override string ToHTML()
    {
      if (Doc == null)
        return "";

      return Doc.Title;
    }
  }
} // End of IntraWeb.IWP.Tags.Doc namespace
namespace IntraWeb.IWP.Tags.Data
{
  using IntraWeb.IWP.Tags;
  public class All : BaseAll
  {
    public All(string aName) : base(aName)
    {
    }

    protected override string ToHTML()
    {
      // A missing data item renders as empty, which also suppresses Prefix and Suffix.
      return Doc.GetDataItem(Name) ?? "";
    }
  }

} // End of Data name space
namespace IntraWeb.IWP.Tags.Query
{
  public class All : BaseAll
  {
    public All(string aName)
      : base(aName)
    {
    }

    protected override string ToHTML()
    {
      // The query value is HTML-encoded before output; a missing key gives an empty string.
      return System.Net.WebUtility.HtmlEncode(Doc.Request.QueryString[Name] ?? "");
    }

  }
} // End of Query name space
namespace IntraWeb.IWP.Tags.Nav
{
  public class Link : BaseTag
  {
    public string Text { get; set; }
    public string URL { get; set; }

    /// <summary>
    /// One value sets only URL; otherwise the first two are text and URL and any further values are
    /// ignored.
    /// </summary>
    protected override void SetUnnamedParams(string[] aParams)
    {
      if (aParams.Length == 1)
        URL = aParams[0];
      else
      {
        Text = aParams[0];
        URL = aParams[1];
      }
    }

    /// <summary>
    /// Emits a single value when Text equals URL, otherwise "Text|URL".
    /// </summary>
    public override string GetUnnamedParams()
    {
      if (Text == URL)
        return Text;

      return Text + "|" + URL;
    }

    protected override string ToHTML()
    {
      string t = Text;
      // Blank text falls back to showing the URL itself.
      if (String.IsNullOrWhiteSpace(t))
        t = URL;
      return "<a href=\"" + URL + "\">" + t + "</a>";
    }
  }
} // End of Nav name space
