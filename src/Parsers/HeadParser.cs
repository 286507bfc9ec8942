/*
 * Parses only the head of an HTML page. Parsing runs in the constructor, and the results are read
 * from properties afterwards. Ordinary head markup and text are copied into RawHead. The title
 * text is captured between the title tags. Comments of the form `<!-- {%Name ...%} -->` are parsed
 * as IWP head directives: Template sets the page template and Data adds a key and value. The parse
 * stops at the head's end tag, so body content is never read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IntraWeb.HTML.Parsers;
using IntraWeb.HTML.Tags;

namespace IntraWeb.IWP.Parsers
{
    public class HeadParser : HtmlParser
    {
        protected Dictionary<string, string> mData = new Dictionary<string, string>();
        protected StringBuilder mRawHead = new StringBuilder();
        protected bool mInTitle;
        protected string mTitle;
        protected string mTemplate;
        /// <summary>
        /// Every directive tag parsed from a comment is kept here, including kinds other than
        /// Template and Data.
        /// </summary>
        protected List<Tags.BaseTag> mTags = new List<Tags.BaseTag>(); 

        public HeadParser(System.IO.TextReader aInput) : base(aInput)
        {
            // Runs the whole parse with no output writer. The parser only collects state through
            // the overrides below.
            Execute(null);
        }

        public string Title
        {
            get { return mTitle; }
        }

        public string Template
        {
            get { return mTemplate; }
        }

        public Dictionary<string, string> Data
        {
            get { return mData; }
        }

        public string RawHead
        {
            get { return mRawHead.ToString(); }
        }

        public List<Tags.BaseTag> Tags
        {
            get { return mTags; }
        }

        /// <summary>
        /// The head's opening tag is not copied into RawHead. The closing head tag calls Abort,
        /// which ends parsing early.
        /// </summary>
        protected override void TagFound(HTML.Tags.BaseTag aTag)
        {
            if (!(aTag is Head))
            {
                if (aTag.IsEnd("head"))
                {
                    Abort();
                }
                else if (aTag is Title)
                {
                    mInTitle = true;
                }
                else if (aTag.IsEnd("title"))
                {
                    mInTitle = false;
                }

                if (InHead)
                {
                    mRawHead.Append(aTag.RawText);
                }
            }
        }

        protected override void TextFound(string aText)
        {
            if (InHead)
            {
                mRawHead.Append(aText);
            }

            // Holds the last text node seen inside the title, not a concatenation of all of them.
            if (mInTitle)
            {
                mTitle = aText;
            }
        }

        protected override void CommentFound(string aComment)
        {
            // Strips the "<!--" and "-->" markers (4 and 3 characters) before trimming. `<!--
            // {%Data Name=a Value=b%} -->` becomes `{%Data Name=a Value=b%}`.
            string lText = aComment.Substring(4, aComment.Length - 7).Trim();
            if (lText.StartsWith("{%") && lText.EndsWith("%}"))
            {
                // With the "{%" and "%}" removed, ReadTag reads the name up to the first
                // whitespace and then the parameters up to the end of the string.
                lText = lText.Substring(2, lText.Length - 4);
                var lParser = new TagParser(new System.IO.StringReader(lText), null);
                var lTag = lParser.ReadTag();
                mTags.Add(lTag);
                if (lTag is Tags.Head.Template)
                {
                    mTemplate = ((Tags.Head.Template)lTag).Name;
                }
                else if (lTag is Tags.Head.Data)
                {
                    var lData = (Tags.Head.Data)lTag;
                    // A second Data directive with the same Name makes Dictionary.Add throw.
                    mData.Add(lData.Name, lData.Value);
                }
            }
            else if (InHead)
            {
                // Directive comments are dropped from RawHead. Other comments are kept only while
                // inside the head.
                mRawHead.Append(aComment);
            }
        }
    }
}
