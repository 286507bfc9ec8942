/*
 * A part whose HTML string is returned verbatim, without escaping or tag expansion.
 */
namespace IntraWeb.IWP.IwpParts
{
    public class RawHTML : BaseIwpPart
    {
        public string HTML { get; set; }

        public override string ToHTML()
        {
            return HTML;
        }
    }
}
