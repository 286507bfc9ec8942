/*
 * Expands `{%Name param=value ...%}` tags in a text stream into the output writer. Tag names and
 * parameters are read character by character through a two-character window. Because a tag's
 * output may itself contain tags, ExecuteUntilDone repeats the parse, feeding each pass's output
 * in as the next input. It stops once a pass expands no tags, and it throws after 20 passes. The
 * sequence "{%%" is an escape that writes an encoded brace, so it is never taken as a tag on a
 * later pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Atozed.Core;

namespace IntraWeb.IWP.Parsers
{
    public class TagParser : Parser
    {
        /// <summary>
        /// Maximum number of passes ExecuteUntilDone runs before giving up.
        /// </summary>
        protected static int mExecuteLimit = 20;

        protected Document mDoc;
        /// <summary>
        /// Set as soon as one tag is expanded in a pass. It means the output may contain new tags
        /// and needs another pass.
        /// </summary>
        protected bool mMorePassesNeeded;
        /// <summary>
        /// The current and next character, refreshed by every Read. All "{%", "%}" and "%%" checks
        /// depend on it.
        /// </summary>
        protected string mChars;

        public Document Doc
        {
            get { return mDoc; }
        }

        public TagParser(System.IO.TextReader aReader, Document aDoc) : base(aReader)
        {
            mDoc = aDoc;
        }

        protected virtual void TagFound(Tags.BaseTag aTag)
        {
            aTag.DoToHTML(mWriter);
        }

        public bool MorePassesNeeded
        {
            get { return mMorePassesNeeded; }
        }

        protected override void InternalExecute()
        {
            while (Read())
            {
                if (mChars == "{%")
                {
                    // Moves onto the '%', so mChars now holds '%' and the character after it.
                    Read();
                    if (mChars == "%%")
                    {
                        // "{%%" becomes "&#x7B;%". The extra Read consumes the second '%', and the
                        // encoded brace cannot start a tag on the next pass.
                        mWriter.Write("&#x7B;%");
                        Read();
                    }
                    else
                    {
                        mMorePassesNeeded = true;
                        // ReadTag starts reading just after the '%' of the opening "{%".
                        TagFound(ReadTag());
                    }
                }
                else
                {
                    mWriter.Write(mChar);
                }
            }
        }

        /// <summary>
        /// The first pass reads aInput. Later passes read the previous pass's output, rewound to
        /// the start. For example, a tag whose output contains another tag needs pass 2 to expand
        /// that tag and pass 3 to find nothing more, and pass 3's output is returned. If pass 20
        /// still expands a tag, the method throws. aExecuteOnce returns after the first pass
        /// whatever it found.
        /// </summary>
        public static System.IO.Stream ExecuteUntilDone(System.IO.TextReader aInput, Document aDoc, bool aExecuteOnce = false)
        {
            System.IO.Stream lOutput;
            var lInput = aInput;
            int lPass = 1;
            while (true)
            {
                lOutput = new HsmStream();
                var lParser = new TagParser(lInput, aDoc); 
                lParser.Execute(new StreamWriter2(lOutput));
                if (lParser.MorePassesNeeded == false || aExecuteOnce)
                {
                    // The returned stream is rewound so the caller reads from the start.
                    lOutput.Position = 0;
                    break;
                }
                else if (lPass == mExecuteLimit)
                {
                    throw(new Exception("Recursed beyond limit (" + mExecuteLimit + ") in document generation."));
                }
                else
                {
                    lOutput.Position = 0;
                    lInput = new System.IO.StreamReader(lOutput);
                    ++lPass;
                }
            }

            return lOutput;
        }

        /// <summary>
        /// Switches to a new reader, clears the character window, and reads once so the first
        /// character is loaded.
        /// </summary>
        protected void SetInput(System.IO.TextReader aInput)
        {
            mReader = aInput;
            mChar = mCharNull;
            mCharNext = mCharNull;
            mCharPrev = mCharNull;
            Read();
        }

        protected override bool Read()
        {
            var lRes = base.Read();
            mChars = mChar.ToString() + mCharNext.ToString();
            return lRes;
        }

        /// <summary>
        /// Reads a parameter value after '='. An unquoted value ends at whitespace, or at "%}",
        /// which is consumed. A backtick starts a quoted value. Inside it, nested "{%" and "%}"
        /// raise and lower a depth count, and only a backtick at depth 0 closes the value. That
        /// lets a value hold whole tags, with their own quotes, for a later pass. Returns true only
        /// when "%}" closed the tag, and outputs null for an empty value.
        /// </summary>
        private bool ReadValue(StringBuilder aRawText, out string oValue)
        {
            var lClosedTag = false;
            int lTagDepth = 0;
            bool lQuoted = false;
            StringBuilder lValue = new StringBuilder();
            while (Read())
            {
                if (lQuoted)
                {
                    aRawText.Append(mChar);
                    if (mChar == '`' && lTagDepth == 0)
                    {
                        break;
                    }
                    else if (mChars == "{%")
                    {
                        // Both characters of the nested marker go into the value, and the extra
                        // Read steps past the second one.
                        ++lTagDepth;
                        aRawText.Append(mChar);
                        lValue.Append(mChar);
                        Read();
                    }
                    else if (mChars == "%}")
                    {
                        --lTagDepth;
                        aRawText.Append(mChar);
                        lValue.Append(mChar);
                        Read();
                    }
                    lValue.Append(mChar);
                }
                else
                {
                    if (mChars == "%}")
                    {
                        Read();
                        lClosedTag = true;
                        break;
                    }
                    else
                    {
                        aRawText.Append(mChar);
                        if (mChar == '`')
                        {
                            lQuoted = true;
                        }
                        else if (char.IsWhiteSpace(mChar))
                        {
                            break;
                        }
                        else
                        {
                            lValue.Append(mChar);
                        }
                    }
                }
            }

            oValue = null;
            if (lValue.Length > 0)
            {
                oValue = lValue.ToString();

            }

            return lClosedTag;
        }

        /// <summary>
        /// Reads one parameter, skipping leading whitespace. A name followed by '=' takes a value.
        /// A bare name followed by whitespace or "%}" becomes a flag with the value "true". For
        /// example, " Hidden Name=x%}" gives Hidden=true, then Name=x. A repeated name throws in
        /// Dictionary.Add. Returns true when the tag is closed or the input runs out.
        /// </summary>
        private bool ReadParam(StringBuilder aRawText, Dictionary<string, string> aParams)
        {
            StringBuilder lName = new StringBuilder();
            while (Read())
            {
                if (mChars == "%}")
                {
                    if (lName.Length > 0)
                    {
                        aParams.Add(lName.ToString(), "true");
                    }
                    Read();
                    return true;
                }

                aRawText.Append(mChar);
                
                if (lName.Length == 0)
                {
                    if (!char.IsWhiteSpace(mChar))
                    {
                        lName.Append(mChar);
                    }
                }
                else
                {
                    if (mChar == '=')
                    {
                        string lValue;
                        var lClosedTag = ReadValue(aRawText, out lValue);
                        aParams.Add(lName.ToString(), lValue);
                        return lClosedTag;
                    }
                    else if (char.IsWhiteSpace(mChar))
                    {
                        aParams.Add(lName.ToString(), "true");
                        return false;
                    }
                    else
                    {
                        lName.Append(mChar);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the tag name up to whitespace or "%}", then reads parameters until one read
        /// reports the tag closed. A tag closed straight after its name leaves the parameters null.
        /// If no name was read, or Tags.BaseTag.Get returns null, a Sys.Null tag is returned, so
        /// callers never get null.
        /// </summary>
        public Tags.BaseTag ReadTag()
        {
            Tags.BaseTag oTag = null;
            string lName = null;
            Dictionary<string, string> lParams = null;
            StringBuilder lRawText = new StringBuilder();
            while (Read())
            {
                if (char.IsWhiteSpace(mChar))
                {
                    lName = lRawText.ToString();
                    lRawText.Append(mChar);
                    lParams = new Dictionary<string, string>();
                    do
                    {} while (!ReadParam(lRawText, lParams));
                    break;
                }
                else if (mChars == "%}")
                {
                    Read();
                    lName = lRawText.ToString();
                    break;

                }
                lRawText.Append(mChar);
            }

            if (lName != null)
            {
                oTag = Tags.BaseTag.Get(lName, lParams, Doc);
            }

            return oTag == null ? new IntraWeb.IWP.Tags.Sys.Null() : oTag;
        }
    }
}
