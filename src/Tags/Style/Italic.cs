using IntraWeb.HTML.Tags;

namespace IntraWeb.IWP.Tags.Style
{
    /// <summary>
    /// Renders the tag's Text inside an i element using the HTML tag helper.
    /// </summary>
    public class Italic : BaseStyle
    {
        protected override string ToHTML()
        {
            return IntraWeb.HTML.Tags.BaseTag.TagString("i", Text);
        }
    }
}
