// Replacement for Atozed.Core's Parser, which is not served: a character reader that keeps the
// previous, current and next character, with only the members that src calls.
using System.IO;
using System.Text;

namespace Atozed.Core
{
    public abstract class Parser
    {
        protected const char mCharNull = '\0';
        protected TextReader mReader;
        protected TextWriter mWriter;
        protected char mChar = mCharNull;
        protected char mCharNext = mCharNull;
        protected char mCharPrev = mCharNull;
        protected bool mEOF;
        // What the reader gave for mCharNext; below zero once the input has ended.
        private int mNext;

        public Parser(TextReader aReader)
        {
            mReader = aReader;
            mNext = mReader.Read();
            mCharNext = mNext < 0 ? mCharNull : (char)mNext;
        }

        /// <summary>
        /// Moves one character on. Returns false, with mEOF set, once mChar has moved past the
        /// last character.
        /// </summary>
        protected virtual bool Read()
        {
            mCharPrev = mChar;
            mChar = mCharNext;
            if (mNext < 0)
            {
                mEOF = true;
                return false;
            }
            mNext = mReader.Read();
            mCharNext = mNext < 0 ? mCharNull : (char)mNext;
            return true;
        }

        /// <summary>
        /// Returns the characters before the next aChar, which is consumed; at the end of the
        /// input, what was read, with mEOF set.
        /// </summary>
        protected string ReadUntil(char aChar)
        {
            var lText = new StringBuilder();
            while (Read() && mChar != aChar)
            {
                lText.Append(mChar);
            }
            return lText.ToString();
        }

        /// <summary>
        /// Returns the end of aText after the last of aChars, or all of it when there is none.
        /// </summary>
        protected string WalkBack(string aText, char[] aChars)
        {
            return aText.Substring(aText.LastIndexOfAny(aChars) + 1);
        }

        public void Execute(TextWriter aWriter)
        {
            mWriter = aWriter;
            InternalExecute();
            if (mWriter != null)
            {
                mWriter.Flush();
            }
        }

        protected abstract void InternalExecute();
    }
}
