/*
 * A paragraph part. It renders Text through the inline tag renderer inside a p element, with an
 * optional left margin in pixels.
 */
using System.Linq;
using System.Text;

namespace IntraWeb.IWP.IwpParts
{
    public class Content : BaseIwpPart
    {
        protected string mText = "";
        public int? MarginLeft { get; set; }
        /// <summary>
        /// Follows the XmlSerializer ShouldSerialize convention, so MarginLeft is left out of the
        /// XML when it has no value.
        /// </summary>
        public bool ShouldSerializeMarginLeft()
        {
            return MarginLeft.HasValue;
        }
        public string Text
        {
            set
            {
                mText = value;
            }
            get
            {
                return mText;
            }
        }

        public override string ToHTML()
        {
            var lResp = new StringBuilder();

            lResp.Append("<p");

            // The style attribute is written only when some style is set. MarginLeft = 10 gives
            // `<p style=" margin-left: 10px;">`.
            bool lHasStyle = MarginLeft.HasValue;
            if (lHasStyle)
            {
                lResp.Append(" style=\"");
            }

            if (MarginLeft.HasValue)
            {
                lResp.Append(" margin-left: " + MarginLeft + "px;");
            }

            if (lHasStyle)
            {
                lResp.Append("\"");
            }

            // Text is rendered, not escaped, so brace tags inside it expand and raw markup passes
            // through.
            lResp.Append(">" + ContentToHTML(Text) + "</p>");

            return lResp.ToString();
        }
    }
}
