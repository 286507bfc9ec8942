using System;
using IntraWeb.HTML.Tags;

namespace IntraWeb.IWP.IwpParts
{
    /// <summary>
    /// Page part that renders a block image inside a p element, aligned with CSS margins.
    /// </summary>
    public class Image : BaseIwpPart
    {
        public string AlternateText;
        public HorizonalAlignment HorizontalAlignment;
        public string Source;

        /// <summary>
        /// Left is the default, so it is serialized only when it differs.
        /// </summary>
        public bool ShouldSerializeHorizontalAlignment()
        {
            return HorizontalAlignment != HorizonalAlignment.Left;
        }

        public override string ToHTML()
        {
            // Horizontal allignments require use of a p tag.
            P lP = new P();

            // We need an img tag
            Img lImg = new Img();
            // Make the img the child of the p so Img can write us out if we need to.
            lP.AddChild(lImg);

            // Set up the img.
            lImg.Src = Source;
            lImg.Alt = AlternateText;
            lImg.Styles.Add("display", "block");

            // Use CSS to play with position.
            switch (HorizontalAlignment)
            {
                case HorizonalAlignment.Center:
                    lImg.Styles.Add("margin", "auto");
                    goto case HorizonalAlignment.Left;
                case HorizonalAlignment.Right:
                    lImg.Styles.Add("display", "block");
                    lImg.Styles.Add("margin-left", "auto");
                    goto case HorizonalAlignment.Left;
                default:
                    throw (new Exception("Unknown HorizontalAlignment"));
                case HorizonalAlignment.Left:
                    break;
            }

            return lP.ToString();
        }
    }
}
