// Splits a string into tokens separated by delimiter characters, the way java.util.StringTokenizer
// does: runs of delimiters are skipped and the delimiters themselves are never returned.
using System;

namespace com.evnero.util
{
    public class StringTokenizer
    {
        private const String defaultDelimiters = " \t\n\r\f";

        private String text;
        private String delimiters;
        private int position;

        /// <summary>
        /// Tokenizer that splits at white space
        /// </summary>
        /// <param name="s">Text to split</param>
        public StringTokenizer(String s)
            : this(s, defaultDelimiters)
        {
        }

        /// <summary>
        /// Tokenizer that splits at any of the given characters
        /// </summary>
        /// <param name="s">Text to split</param>
        /// <param name="delims">Delimiter characters</param>
        public StringTokenizer(String s, String delims)
        {
            this.text = s;
            this.delimiters = delims;
            this.position = 0;
        }

        /// <summary>
        /// Next token, skipping any delimiters before it
        /// </summary>
        /// <returns>The token</returns>
        /// <exception cref="InvalidOperationException">No tokens are left</exception>
        public String nextToken()
        {
            while (position < text.Length && delimiters.IndexOf(text[position]) >= 0)
            {
                position++;
            }

            if (position >= text.Length)
            {
                throw new InvalidOperationException("StringTokenizer: no more tokens");
            }

            int start = position;
            while (position < text.Length && delimiters.IndexOf(text[position]) < 0)
            {
                position++;
            }

            return text.Substring(start, position - start);
        }
    }
}
