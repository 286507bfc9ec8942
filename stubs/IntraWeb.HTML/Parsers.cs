// Replacement for IntraWeb.HTML.Parsers, which is not served: an HTML walker and tree builder
// with only the members that src calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Atozed.Core;
using IntraWeb.HTML.Tags;

namespace IntraWeb.HTML.Parsers
{
    /// <summary>
    /// Walks markup and reports each start and end tag, text run and comment as it stands.
    /// </summary>
    public class HtmlParser : Parser
    {
        protected static readonly Regex mAttribute = new Regex(@"([^\s=/>]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?");
        protected bool mAborted;
        protected bool mInHead;

        public HtmlParser(TextReader aReader) : base(aReader)
        {
        }

        public bool InHead
        {
            get { return mInHead; }
        }

        public void Abort()
        {
            mAborted = true;
        }

        protected virtual void TagFound(BaseTag aTag)
        {
        }

        protected virtual void TextFound(string aText)
        {
        }

        protected virtual void CommentFound(string aComment)
        {
        }

        protected override void InternalExecute()
        {
            while (!mEOF && !mAborted)
            {
                var lText = ReadUntil('<');
                if (lText.Length > 0)
                {
                    TextFound(lText);
                }
                if (mEOF || mAborted)
                {
                    break;
                }

                var lMarkup = ReadUntil('>');
                if (lMarkup.StartsWith("!--"))
                {
                    while (!lMarkup.EndsWith("--") && !mEOF)
                    {
                        lMarkup += ">" + ReadUntil('>');
                    }
                    CommentFound("<" + lMarkup + (mEOF ? "" : ">"));
                    continue;
                }

                var lEnd = lMarkup.StartsWith("/");
                var lName = new string(lMarkup.Substring(lEnd ? 1 : 0).TakeWhile(c => !char.IsWhiteSpace(c) && c != '/').ToArray()).ToLower();
                var lTag = lEnd ? new BaseTag(lName) { mIsEnd = true } : BaseTag.New(lName);
                lTag.RawText = "<" + lMarkup + (mEOF ? "" : ">");
                if (!lEnd)
                {
                    foreach (Match m in mAttribute.Matches(lMarkup.Substring(lName.Length)))
                    {
                        lTag[m.Groups[1].Value.ToLower()] = m.Groups[2].Value + m.Groups[3].Value + m.Groups[4].Value;
                    }
                }

                if (lTag.IsEnd("head"))
                {
                    mInHead = false;
                }
                TagFound(lTag);
                if (lTag is Head)
                {
                    mInHead = true;
                }
            }
        }
    }

    /// <summary>
    /// Builds the element tree of a page; text runs that are only white space are left out.
    /// </summary>
    public class HtmlTokenizer : HtmlParser
    {
        protected readonly Stack<BaseTag> mOpen = new Stack<BaseTag>();

        public HtmlTokenizer(TextReader aReader) : base(aReader)
        {
            mOpen.Push(new BaseTag(null));
        }

        public Body Body { get; protected set; }

        protected override void TagFound(BaseTag aTag)
        {
            if (aTag.mIsEnd)
            {
                // An end tag closes the nearest open element of its name.
                if (mOpen.Any(t => t.Name == aTag.Name))
                {
                    while (mOpen.Pop().Name != aTag.Name)
                    {
                    }
                }
                return;
            }

            mOpen.Peek().AddChild(aTag);
            if (aTag is Body)
            {
                Body = (Body)aTag;
            }
            if (!BaseTag.VoidNames.Contains(aTag.Name) && !aTag.Name.StartsWith("!") && !aTag.RawText.EndsWith("/>"))
            {
                mOpen.Push(aTag);
            }
        }

        protected override void TextFound(string aText)
        {
            if (!string.IsNullOrWhiteSpace(aText))
            {
                mOpen.Peek().AddChild(new Text(aText));
            }
        }
    }
}
