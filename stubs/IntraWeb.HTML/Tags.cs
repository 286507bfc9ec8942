// Replacement for IntraWeb.HTML.Tags, which is not served: an HTML element tree with only the
// members that src calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IntraWeb.HTML.Tags
{
    /// <summary>
    /// Style names mapped to values; a repeated name replaces its value.
    /// </summary>
    public class StyleList : Dictionary<string, string>
    {
        public new void Add(string aName, string aValue)
        {
            this[aName] = aValue;
        }
    }

    /// <summary>
    /// An element, or an end tag; any element without a class of its own is a plain BaseTag.
    /// </summary>
    public class BaseTag
    {
        internal static readonly string[] VoidNames = { "br", "img", "meta", "link", "hr", "input" };

        public readonly string Name;
        public readonly List<BaseTag> Children = new List<BaseTag>();
        public readonly StyleList Styles = new StyleList();
        protected readonly Dictionary<string, string> mAttributes = new Dictionary<string, string>();
        internal bool mIsEnd;

        /// <summary>
        /// The tag's markup as it stood in the source.
        /// </summary>
        public string RawText { get; internal set; }

        public BaseTag(string aName)
        {
            Name = aName;
        }

        /// <summary>
        /// Creates the element class for a start tag's name.
        /// </summary>
        internal static BaseTag New(string aName)
        {
            switch (aName)
            {
                case "a": return new A();
                case "b": return new B();
                case "strong": return new Strong();
                case "i": return new I();
                case "br": return new Br();
                case "img": return new Img();
                case "ol": return new OL();
                case "ul": return new UL();
                case "li": return new LI();
                case "p": return new P();
                case "body": return new Body();
                case "head": return new Head();
                case "title": return new Title();
                case "h1": case "h2": case "h3": case "h4": case "h5": case "h6": return new HeaderTag(aName);
                default: return new BaseTag(aName);
            }
        }

        internal string this[string aName]
        {
            get
            {
                string lValue;
                mAttributes.TryGetValue(aName, out lValue);
                return lValue;
            }
            set { mAttributes[aName] = value; }
        }

        public void AddChild(BaseTag aTag)
        {
            Children.Add(aTag);
        }

        public bool IsEnd(string aName)
        {
            return mIsEnd && string.Equals(Name, aName, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            var lHTML = new StringBuilder("<" + Name);
            foreach (var a in mAttributes.Where(a => a.Value != null))
            {
                lHTML.Append(" " + a.Key + "=\"" + a.Value + "\"");
            }
            if (Styles.Count > 0)
            {
                lHTML.Append(" style=\"" + string.Join(" ", Styles.Select(s => s.Key + ": " + s.Value + ";")) + "\"");
            }
            lHTML.Append(">");
            if (!VoidNames.Contains(Name))
            {
                lHTML.Append(string.Concat(Children) + "</" + Name + ">");
            }
            return lHTML.ToString();
        }

        /// <summary>
        /// Each tab, CR and LF becomes a space.
        /// </summary>
        public static string ConvertWhitespace(string aText)
        {
            return aText.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }

        public static string TagString(string aName, string aText)
        {
            return "<" + aName + ">" + aText + "</" + aName + ">";
        }
    }

    public class Text : BaseTag
    {
        public readonly string Data;

        public Text(string aData) : base(null)
        {
            Data = aData;
            RawText = aData;
        }

        public override string ToString()
        {
            return Data;
        }
    }

    public class Br : BaseTag { public Br() : base("br") { } }
    public class B : BaseTag { public B() : base("b") { } }
    public class Strong : BaseTag { public Strong() : base("strong") { } }
    public class I : BaseTag { public I() : base("i") { } }
    public class LI : BaseTag { public LI() : base("li") { } }
    public class P : BaseTag { public P() : base("p") { } }
    public class Body : BaseTag { public Body() : base("body") { } }
    public class Head : BaseTag { public Head() : base("head") { } }
    public class Title : BaseTag { public Title() : base("title") { } }
    public class HeaderTag : BaseTag { public HeaderTag(string aName) : base(aName) { } }
    public abstract class ListTag : BaseTag { protected ListTag(string aName) : base(aName) { } }
    public class OL : ListTag { public OL() : base("ol") { } }
    public class UL : ListTag { public UL() : base("ul") { } }

    public class A : BaseTag
    {
        public A() : base("a") { }
        public string href { get { return this["href"]; } set { this["href"] = value; } }
    }

    public class Img : BaseTag
    {
        public Img() : base("img") { }
        public string Src { get { return this["src"]; } set { this["src"] = value; } }
        public string Alt { get { return this["alt"]; } set { this["alt"] = value; } }
    }
}
