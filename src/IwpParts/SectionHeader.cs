/*
 * Renders Title in an h3 element as-is. It is not passed through ContentToHTML, so brace tags in
 * it are not expanded.
 */
namespace IntraWeb.IWP.IwpParts
{
    public class SectionHeader : BaseIwpPart
    {
        public string Title { get; set; }

        public override string ToHTML()
        {
            return "<h3>" + Title + "</h3>";
        }
    }
}
