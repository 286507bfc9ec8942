/*
 * Common base for the parts of an IWP document. Each part renders itself with ToHTML. Text content
 * is passed through RendererToHTML so inline brace tags become HTML.
 */
using System;
using System.Linq;
using System.Text;
using IntraWeb.IWP.Parsers;

namespace IntraWeb.IWP.IwpParts
{
    public abstract class BaseIwpPart
    {
        public abstract string ToHTML();

        /// <summary>
        /// Inserts a space before an uppercase letter that follows a lowercase one. For example,
        /// "SectionHeader" becomes "Section Header" and "RawHTML" becomes "Raw HTML".
        /// </summary>
        public static string GetTitle(Type aType)
        {
            StringBuilder lTitle = new StringBuilder();

            char lLast = ' ';
            foreach (var c in aType.Name)
            {
                if (char.IsUpper(c) && (char.IsLetter(lLast) && char.IsLower(lLast)) && lTitle.Length > 0)
                {
                    lTitle.Append(" ");
                }
                lTitle.Append(c);
                lLast = c;
            }

            return lTitle.ToString();
        }

        protected string ContentToHTML(string aContent)
        {
            StringBuilder lSource = new StringBuilder(aContent);
            // CR characters are removed and LF becomes "<br>" before rendering. For example,
            // "a\r\nb" becomes "a<br>b".
            var lParser = new RendererToHTML(new System.IO.StringReader(lSource.Replace("\r", "").Replace("\n", "<br>").ToString()));
            var lWriter = new System.IO.StringWriter();
            lParser.Execute(lWriter);
            return lWriter.ToString();
        }
    }
}
