/*
 * Renders the tag's Text inside a b element using the HTML tag helper.
 */
using IntraWeb.HTML.Tags;

namespace IntraWeb.IWP.Tags.Style
{
    public class Bold : BaseStyle
    {
        protected override string ToHTML()
        {
            return IntraWeb.HTML.Tags.BaseTag.TagString("b", Text);
        }
    }
}
