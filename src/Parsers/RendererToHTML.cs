/*
 * Renders inline tags straight to HTML by letting each tag write its own markup into the output.
 */
namespace IntraWeb.IWP.Parsers
{
    public class RendererToHTML : RendererParser
    {
        public RendererToHTML(System.IO.TextReader aReader) : base(aReader)
        {
        }

        protected override void TagFound(Tags.BaseTag aTag)
        {
            aTag.DoToHTML(mWriter);
        }
    }
}
