/*
 * Base for inline style tags that take one unnamed parameter. Only the first parameter is kept, in
 * Text, and GetUnnamedParams returns it, so a tag can be written back with the same content.
 */
using IntraWeb.HTML.Tags;

namespace IntraWeb.IWP.Tags.Style
{
    public abstract class BaseStyle : BaseTag
    {
        public string Text { get; set; }

        protected override void SetUnnamedParams(string[] aParams)
        {
            Text = aParams[0];
        }

        public override string GetUnnamedParams()
        {
            return Text;
        }
    }
}
