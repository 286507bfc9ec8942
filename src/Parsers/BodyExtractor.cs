using System.Text;
using IntraWeb.HTML.Parsers;
using IntraWeb.HTML.Tags;

namespace IntraWeb.IWP.Parsers
{
    /// <summary>
    /// Writes everything between the body tags as it stands, so page tags reach the tag parser,
    /// and collects the text of the body's first p element as the page summary.
    /// </summary>
    public class BodyExtractor : HtmlParser
    {
        protected bool mInBody;
        protected StringBuilder mSummary;
        // 0 before the first p of the body, 1 inside it, 2 once it has ended.
        protected int mSummaryState;

        public BodyExtractor(System.IO.TextReader aInput) : base(aInput)
        {
        }

        public void Execute(System.IO.TextWriter aWriter, StringBuilder aSummary)
        {
            mSummary = aSummary;
            Execute(aWriter);
        }

        protected override void TagFound(BaseTag aTag)
        {
            if (aTag is Body)
            {
                mInBody = true;
            }
            else if (aTag.IsEnd("body"))
            {
                Abort();
            }
            else if (mInBody)
            {
                mWriter.Write(aTag.RawText);
                if (aTag is P && mSummaryState == 0)
                {
                    mSummaryState = 1;
                }
                else if (aTag.IsEnd("p") && mSummaryState == 1)
                {
                    mSummaryState = 2;
                }
            }
        }

        protected override void TextFound(string aText)
        {
            if (mInBody)
            {
                mWriter.Write(aText);
            }
            if (mSummaryState == 1 && mSummary != null)
            {
                mSummary.Append(aText);
            }
        }

        protected override void CommentFound(string aComment)
        {
            if (mInBody)
            {
                mWriter.Write(aComment);
            }
        }
    }
}
