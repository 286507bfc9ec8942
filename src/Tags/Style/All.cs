/*
 * Style tag that outputs its first unnamed parameter as-is, with no wrapping element. It needs at
 * least one parameter, because aParams[0] is read directly.
 */
using System;
using IntraWeb.HTML.Tags;

namespace IntraWeb.IWP.Tags.Style
{
    public class All : BaseAll
    {
        public string Text { get; set; }
        public All(string aName):base(aName)
        { }

        protected override void SetUnnamedParams(string[] aParams)
        {
            Text = aParams[0];
        }

        protected override string ToHTML()
        {
            Name.ToLower();
            return Text;
        }
    }
}
