/*
 * A list part. It renders each item through the inline tag renderer as li elements inside ol when
 * Ordered is true, or ul otherwise.
 */
using System.Collections.Generic;

namespace IntraWeb.IWP.IwpParts
{
    public partial class List : BaseIwpPart
    {
        public readonly List<string> Items = new List<string>();

        public bool Ordered { get; set; }

        public override string ToHTML()
        {
            string lTag = Ordered ? "ol" : "ul";
            var lResp = new System.Text.StringBuilder("<" + lTag + ">");
            foreach (var lItem in Items)
            {
                // Each item is rendered separately, so a brace tag cannot span two items.
                lResp.Append("<li>" + ContentToHTML(lItem) + "</li>");
            }
            return lResp.Append("</" + lTag + ">").ToString();
        }
    }
}
