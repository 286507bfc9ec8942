/*
 * Base parser for inline renderer markup of the form `Name{p1|p2}`. The word just before a brace
 * names the tag. The text between the braces is split on '|' into unnamed parameters. Plain text
 * is passed to TextFound and tags to the abstract TagFound. For example, "see Bold{this}" writes
 * "see " and then hands TagFound a Bold tag with ["this"].
 */
using System;
using Atozed.Core;

namespace IntraWeb.IWP.Parsers
{
    public abstract class RendererParser : Parser
    {
        public RendererParser(System.IO.TextReader aReader) : base(aReader)
        {
        }

        public void Execute(System.IO.TextWriter aWriter = null)
        {
            base.Execute(aWriter);
        }

        /// <summary>
        /// Text that is empty or only whitespace is dropped. A lone space between two tags is
        /// therefore not written.
        /// </summary>
        protected virtual void TextFound(string aText)
        {
            if (!string.IsNullOrWhiteSpace(aText))
            {
                mWriter.Write(aText);
            }
        }

        protected override void InternalExecute()
        {
            while (!mEOF)
            {
                var lText = ReadUntil('{');

                // Reaching the end without a '{' means the remaining text is plain and the loop
                // ends.
                if (mEOF)
                {
                    TextFound(lText);
                    break;
                }

                // The tag name is cut from the end of the text before the brace, ending at the
                // last space or line break, so only the text before the name is written.
                var lPrefix = WalkBack(lText, " \r\n".ToCharArray());
                var lParms = ReadUntil('}').Split("|".ToCharArray());
                TextFound(lText.Substring(0, lText.Length - lPrefix.Length));

                // The name is looked up as given first, then under the "Style." prefix, so "Bold"
                // resolves to Style.Bold. An unknown name throws.
                var lTag = Tags.BaseTag.GetWithUnnamed(lPrefix, lParms, null);
                if (lTag == null)
                {
                    lTag = Tags.BaseTag.GetWithUnnamed("Style." + lPrefix, lParms, null);
                }

                if (lTag == null)
                {
                    throw(new Exception(lPrefix + " tag not found."));
                }

                TagFound(lTag);
            }
        }

        protected abstract void TagFound(Tags.BaseTag aTag);
    }

}
