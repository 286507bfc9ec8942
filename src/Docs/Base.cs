/*
 * Resolves a requested ".html" path to one of three document sources that share a base path: a
 * plain HTML file, an IWP part document, or an XML data file rendered through a transform. Find
 * builds a handler of each registered type in order and keeps the first whose backing file exists.
 * It optionally calls Load on that handler, which fills title, template, summary, Data and the
 * body. Callers then read those properties and GetBody. Before Load they hold nulls and an empty
 * body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using IntraWeb.HTML.Tags;
using IntraWeb.HTML.Parsers;
using IntraWeb.IWP.Parsers;

namespace IntraWeb.IWP.Docs
{
    public abstract class Base
    {
        /// <summary>
        /// Handler types are tried in list order. Each must have a public (string, string)
        /// constructor, because Find creates them by reflection.
        /// </summary>
        protected static List<Type> mHandlers;
        protected Dictionary<string, string> mData = new Dictionary<string, string>();

        protected string mTitle;
        protected string mTemplate;
        protected string mSummary;

        public readonly string PathRoot;
        public readonly string BasePN;

        /// <summary>
        /// Registration order sets precedence. If page.html, page#.iwp and page#.xml all exist, the
        /// HTML handler is the one returned.
        /// </summary>
        static Base()
        {
            mHandlers = new List<Type>();
            mHandlers.Add(typeof(HTML));
            mHandlers.Add(typeof(IWP));
            mHandlers.Add(typeof(XML));
        }

        public Base(string aPathRoot, string aBasePN)
        {
            PathRoot = aPathRoot;
            BasePN = aBasePN;
        }

        public Dictionary<string, string> Data
        {
            get
            {
                return mData;
            }
        }
        /// <summary>
        /// The base returns null. A subclass must override this to supply data through this method
        /// instead of the Data property.
        /// </summary>
        public virtual Dictionary<string, string> GetData()
        {
            return null;
        }
        public string Title
        {
            get { return mTitle; }
        }

        public string Template
        {
            get { return mTemplate; }
        }

        public string Summary
        {
            get { return mSummary; }
        }

        /// <summary>
        /// No-op by default. Subclasses fill the protected fields here, and Find calls this only
        /// when asked to load.
        /// </summary>
        public virtual void Load()
        { }

        /// <summary>
        /// Drops only the extension. For example, "docs/page.html" becomes "docs/page", and each
        /// handler appends its own suffix to that.
        /// </summary>
        public static string GetBasePathName(string aPathName)
        {
            return Path.Combine(Path.GetDirectoryName(aPathName), Path.GetFileNameWithoutExtension(aPathName));
        }

        /// <summary>
        /// Checks existence without loading, so a null root is allowed here.
        /// </summary>
        public static bool Exists(string aPathName)
        {
            return Find(null, aPathName, false) != null;
        }

        /// <summary>
        /// Non-".html" requests return null at once. The extension check is case-insensitive, so
        /// ".HTML" and ".Html" pass. Null is also returned when no handler's file exists. The first
        /// existing source wins and is loaded only if aLoad is set.
        /// </summary>
        public static Base Find(string aPathRoot, string aPathName, bool aLoad)
        {
            if (Path.GetExtension(aPathName).ToUpper() != ".HTML")
            {
                return null;
            }

            string lBasePN = GetBasePathName(aPathName);
            foreach (var t in mHandlers)
            {
                Base lDoc = (Base)t.GetConstructor(new Type[] { typeof(string), typeof(string) }).Invoke(new object[] { aPathRoot, lBasePN });
                if (lDoc.Exists())
                {
                    if (aLoad)
                    {
                        // A root is needed only for loading, where handlers such as XML crawl up
                        // to it.
                        if (aPathRoot == null)
                        {
                            throw (new Exception("PathRoot cannot be null when loading a document."));
                        }
                        lDoc.Load();
                    }
                    return lDoc;
                }
            }

            return null;
        }

        public abstract bool Exists();
        public abstract TextReader GetBody();
    }

    /// <summary>
    /// Serves a real .html file. The head yields title, template, data directives and raw head
    /// markup, and the body and summary are extracted from the same file.
    /// </summary>
    public class HTML : Base
    {
        protected string mHtmlPN;
        protected string mHead;
        protected StringBuilder mBody = new StringBuilder();

        public string Head
        {
            get { return mHead; }
        }

        public HTML(string aPathRoot, string aBasePN) : base(aPathRoot, aBasePN)
        {
            mHtmlPN = BasePN + ".html";
        }

        /// <summary>
        /// The file is opened twice because HeadParser aborts at the end of the head. The second,
        /// fresh reader lets BodyExtractor start from the beginning. Load is meant to run once per
        /// instance: a second call would re-add the same Data keys, and Dictionary.Add throws on
        /// duplicates.
        /// </summary>
        public override void Load()
        {
            using (var lReader = File.OpenText(mHtmlPN))
            {
                var lParser = new IntraWeb.IWP.Parsers.HeadParser(lReader);
                mHead = lParser.RawHead;
                mTitle = lParser.Title;
                mTemplate = lParser.Template;
                foreach (var k in lParser.Data)
                {
                    mData.Add(k.Key, k.Value);
                }
            }

            var lSummary = new StringBuilder();
            using (var lReader = File.OpenText(mHtmlPN))
            {
                var lParser = new BodyExtractor(lReader);
                // The body goes into mBody through a StringWriter, and the summary text is
                // collected separately.
                lParser.Execute(new StringWriter(mBody), lSummary);
            }

            mSummary = lSummary.ToString();
        }

        public override bool Exists()
        {
            return File.Exists(mHtmlPN);
        }

        /// <summary>
        /// Each call returns a new reader over the stored body, so callers can read it
        /// independently and repeatedly.
        /// </summary>
        public override TextReader GetBody()
        {
            return new StringReader(mBody.ToString());
        }
    }

    /// <summary>
    /// Serves a "#.iwp" part document. The body is the concatenated HTML of its items, in item
    /// order.
    /// </summary>
    public class IWP : Base
    {
        protected string mIwpPN;
        protected StringBuilder mBody = new StringBuilder();

        public IWP(string aPathRoot, string aBasePN) : base(aPathRoot, aBasePN)
        {
            mIwpPN = BasePN + "#.iwp";
        }

        public override bool Exists()
        {
            return File.Exists(mIwpPN);
        }

        public override void Load()
        {
            var lDoc = IwpDoc.Load(mIwpPN);
            mTitle = lDoc.Title;
            mTemplate = lDoc.Template;

            foreach (var p in lDoc.Items)
            {
                mBody.Append(p.ToHTML());
            }
        }

        public override TextReader GetBody()
        {
            return new StringReader(mBody.ToString());
        }
    }

    public class XML : Base
    {
        /// <summary>
        /// Reads a flat XML file. The root element's name becomes Class, and each child element's
        /// name and text become a Data entry.
        /// </summary>
        public class XmlData
        {
            protected string mClass;
            protected Dictionary<string, string> mData = new Dictionary<string, string>();
            protected string mPathname;

            public XmlData(string aPathname)
            {
                mPathname = aPathname;
            }

            public string Class
            {
                get { return mClass; }
            }
            public Dictionary<string, string> Data
            {
                get { return mData; }
            }

            /// <summary>
            /// Clears earlier entries first, so calling Read again reloads rather than appends.
            /// With aReadClassOnly set, only the root name is read. Child names are lower-cased,
            /// and a repeated child name makes Dictionary.Add throw. The loop stops at the first
            /// end element it meets.
            /// </summary>
            public void Read(bool aReadClassOnly = false)
            {
                mData.Clear();
                using (var lStream = new System.IO.FileStream(mPathname, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    var lReaderSettings = new System.Xml.XmlReaderSettings();
                    lReaderSettings.IgnoreComments = true;
                    lReaderSettings.IgnoreWhitespace = true;
                    using (var lReader = System.Xml.XmlReader.Create(lStream, lReaderSettings))
                    {
                        lReader.MoveToContent();
                        mClass = lReader.Name;
                        if (aReadClassOnly)
                        {
                            return;
                        }

                        while (lReader.Read())
                        {
                            if (lReader.NodeType == System.Xml.XmlNodeType.EndElement)
                            {
                                break;
                            }

                            var lName = lReader.Name;
                            var lValue = lReader.ReadString();
                            mData.Add(lName.ToLower(), lValue);
                        }
                    }
                }
            }
        }

        protected string mXmlPN;
        protected string mTransformPN;
        protected XmlData mXmlData;
        protected StringBuilder mBody = new StringBuilder();

        public XML(string aPathRoot, string aBasePN) : base(aPathRoot, aBasePN)
        {
            mXmlPN = BasePN + "#.xml";
        }

        public override bool Exists()
        {
            return File.Exists(mXmlPN);
        }

        /// <summary>
        /// Keys whose name starts with "IWS." are page options rather than data. Only a final
        /// segment of "Title" is used, so "iws.page.title" sets the title. Every other key goes
        /// into Data. XmlData has already lower-cased the names, which is why the comparisons
        /// ignore case.
        /// </summary>
        public override void Load()
        {
            mXmlData = new XmlData(mXmlPN);
            mXmlData.Read();
            
            foreach (var d in mXmlData.Data)
            {
                var lName = d.Key;
                if (lName.StartsWith("IWS.", StringComparison.CurrentCultureIgnoreCase))
                {
                    string[] lParts = lName.Split(new char[] { '.' });
                    var lOption = lParts.Last();
                    if (string.Equals("Title", lOption, StringComparison.CurrentCultureIgnoreCase))
                    {
                        mTitle = d.Value;
                    }
                }
                else
                {
                    mData.Add(lName.ToLower(), d.Value);
                }
            }

            // The transform is chosen by the XML root name. A root of "Product" needs
            // "Transform#Product.html" in the XML file's folder or a parent folder up to PathRoot.
            mTransformPN = PathFinder.CrawlUp(PathRoot, System.IO.Path.GetDirectoryName(mXmlPN), "Transform#" + mXmlData.Class + ".html");
            if (mTransformPN == null)
            {
                throw(new Exception("No transform found for " + mXmlData.Class));
            }

            // The body comes from the transform file alone. The XML values reach the page only
            // through Data, which tags in the transform can then use.
            using (var lReader = File.OpenText(mTransformPN))
            {
                var lParser = new BodyExtractor(lReader);
                lParser.Execute(new StringWriter(mBody));
            }
        }

        public override TextReader GetBody()
        {
            // Returns the body extracted from the transform file.
            return new StringReader(mBody.ToString());
        }
    }
}
