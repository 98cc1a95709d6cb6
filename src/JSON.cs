/*
 * Parses JSON text into a tree of JSON nodes and writes such a tree back as compact text with no
 * whitespace. Parse runs a recursive descent over one position index passed by ref: ParseValue
 * picks the kind from the first non-space character, ParseString reads quoted text, and Accept and
 * Expect consume punctuation after skipping whitespace. Every syntax failure throws JSON.Exception
 * carrying the line that Error counts. Reading a parsed tree never throws: the indexers and casts
 * fall back to the shared empty node or a default value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// A parsed JSON value. Look-ups are lenient: a missing key or index gives a null value whose
/// Count is 0, whose string is null and whose int is 0.
/// </summary>
public class JSON : IEnumerable<KeyValuePair<string, JSON>>
{
    /// <summary>
    /// Returned by every missed look-up and by every parsed null, so chains like json["a"][0]["b"]
    /// need no null checks; its value is null and nothing changes it.
    /// </summary>
    private static readonly JSON none = new JSON(null);

    /// <summary>
    /// null, bool, double, string, List&lt;JSON&gt; (array) or Dictionary&lt;string, JSON&gt; (object).
    /// </summary>
    private object value;

    internal JSON(object value)
    {
        this.value = value;
    }

    internal object Value
    {
        get { return value; }
    }

    /// <summary>
    /// The length of an array or the member count of an object.
    /// </summary>
    public int Count
    {
        get
        {
            if (value is List<JSON>)
                return ((List<JSON>)value).Count;
            if (value is Dictionary<string, JSON>)
                return ((Dictionary<string, JSON>)value).Count;
            return 0;
        }
    }

    public JSON this[int index]
    {
        get
        {
            List<JSON> items = value as List<JSON>;
            // A negative or out-of-range index, or a node that is not an array, gives none; e.g.
            // indexing [1,2] with 5 gives a node whose Count is 0.
            return items != null && index >= 0 && index < items.Count ? items[index] : none;
        }
    }

    public JSON this[string key]
    {
        get
        {
            Dictionary<string, JSON> members = value as Dictionary<string, JSON>;
            JSON member;
            return members != null && members.TryGetValue(key, out member) ? member : none;
        }
    }

    public static explicit operator string(JSON json)
    {
        // Any value that is not a string gives null, so a number member cast to string yields null
        // rather than its digits.
        return json.value as string;
    }

    public static explicit operator int(JSON json)
    {
        // Truncates toward zero, so 2.9 gives 2 and -2.9 gives -2; a string such as "5" gives 0.
        return json.value is double ? (int)(double)json.value : 0;
    }

    public IEnumerator<KeyValuePair<string, JSON>> GetEnumerator()
    {
        // Only objects yield members; an array yields nothing, so arrays are walked with Count and
        // the int indexer.
        Dictionary<string, JSON> members = value as Dictionary<string, JSON>;
        if (members == null)
            yield break;

        foreach (KeyValuePair<string, JSON> member in members)
            yield return member;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public static JSON Parse(string text)
    {
        int i = 0;
        JSON json = ParseValue(text, ref i);

        // Trailing whitespace is allowed, anything else after the first value throws; e.g. "1 2"
        // fails at the '2'.
        SkipWhitespace(text, ref i);
        if (i < text.Length)
            throw Error(text, i, "Unexpected '" + text[i] + "' after the value");

        return json;
    }

    public static string Stringify(JSON json)
    {
        StringBuilder builder = new StringBuilder();
        json.Write(builder);
        return builder.ToString();
    }

    private static JSON ParseValue(string text, ref int i)
    {
        SkipWhitespace(text, ref i);
        if (i >= text.Length)
            throw Error(text, i, "Unexpected end of text");

        char c = text[i];

        if (c == '{')
        {
            Dictionary<string, JSON> members = new Dictionary<string, JSON>();
            i++;
            // The empty object is checked first because the do-while needs at least one member, so
            // {"a":1,} fails in ParseString with "Expected a string".
            if (Accept(text, ref i, '}'))
                return new JSON(members);

            do
            {
                SkipWhitespace(text, ref i);
                string key = ParseString(text, ref i);
                Expect(text, ref i, ':');
                // A repeated key overwrites the earlier value, so the last one wins.
                members[key] = ParseValue(text, ref i);
            }
            while (Accept(text, ref i, ','));

            Expect(text, ref i, '}');
            return new JSON(members);
        }

        if (c == '[')
        {
            List<JSON> items = new List<JSON>();
            i++;
            if (Accept(text, ref i, ']'))
                return new JSON(items);

            do
            {
                // After a trailing comma, as in [1,], ParseValue meets ']', falls through to the
                // number scan and throws "Unexpected ']'".
                items.Add(ParseValue(text, ref i));
            }
            while (Accept(text, ref i, ','));

            Expect(text, ref i, ']');
            return new JSON(items);
        }

        if (c == '"')
            return new JSON(ParseString(text, ref i));

        if (string.CompareOrdinal(text, i, "true", 0, 4) == 0)
        {
            i += 4;
            return new JSON(true);
        }

        if (string.CompareOrdinal(text, i, "false", 0, 5) == 0)
        {
            i += 5;
            return new JSON(false);
        }

        if (string.CompareOrdinal(text, i, "null", 0, 4) == 0)
        {
            i += 4;
            // The shared none is returned, so a member set to null looks the same to readers as a
            // missing one.
            return none;
        }

        int start = i;
        // Takes the longest run of number characters and lets double.TryParse judge it: "-12.5e1"
        // gives -125, while "1-2" fails as a whole and throws at its start.
        while (i < text.Length && "+-.eE0123456789".IndexOf(text[i]) != -1)
            i++;

        double number;
        if (i == start || !double.TryParse(text.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            throw Error(text, start, "Unexpected '" + c + "'");

        return new JSON(number);
    }

    private static string ParseString(string text, ref int i)
    {
        if (i >= text.Length || text[i] != '"')
            throw Error(text, i, "Expected a string");

        StringBuilder builder = new StringBuilder();
        i++;

        while (true)
        {
            if (i >= text.Length)
                throw Error(text, i, "Unterminated string");

            // The index moves past each character before it is examined, so on return it sits just
            // after the closing quote.
            char c = text[i++];

            if (c == '"')
                return builder.ToString();

            if (c != '\\')
            {
                builder.Append(c);
                continue;
            }

            if (i >= text.Length)
                throw Error(text, i, "Unterminated string");

            c = text[i++];
            switch (c)
            {
            case 'b': builder.Append('\b'); break;
            case 'f': builder.Append('\f'); break;
            case 'n': builder.Append('\n'); break;
            case 'r': builder.Append('\r'); break;
            case 't': builder.Append('\t'); break;
            case 'u':
                int code;
                if (i + 4 > text.Length || !int.TryParse(text.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                    throw Error(text, i, "Bad \\u escape");
                builder.Append((char)code);
                i += 4;
                break;
            // Handles \", \\ and \/, and also keeps any other escaped character as it is, e.g. \q
            // gives q.
            default: builder.Append(c); break;
            }
        }
    }

    private static void SkipWhitespace(string text, ref int i)
    {
        while (i < text.Length && char.IsWhiteSpace(text[i]))
            i++;
    }

    private static bool Accept(string text, ref int i, char c)
    {
        SkipWhitespace(text, ref i);
        // Whitespace is skipped even when the character does not match, so the caller resumes at
        // the next significant character.
        if (i >= text.Length || text[i] != c)
            return false;

        i++;
        return true;
    }

    private static void Expect(string text, ref int i, char c)
    {
        if (!Accept(text, ref i, c))
            throw Error(text, i, "Expected '" + c + "'");
    }

    /// <summary>
    /// The line is counted from 1 up to the position of the error.
    /// </summary>
    private static Exception Error(string text, int i, string message)
    {
        int line = 1;
        // The j < text.Length bound matters when the error position is past the end, as for an
        // unterminated string.
        for (int j = 0; j < i && j < text.Length; j++)
        {
            if (text[j] == '\n')
                line++;
        }

        return new Exception(message, line);
    }

    private void Write(StringBuilder builder)
    {
        if (value == null)
        {
            builder.Append("null");
        }
        else if (value is bool)
        {
            builder.Append((bool)value ? "true" : "false");
        }
        else if (value is double)
        {
            // "R" with the invariant culture writes a double that parses back to the same value,
            // with '.' as the decimal point under any system locale.
            builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
        }
        else if (value is string)
        {
            WriteString(builder, (string)value);
        }
        else if (value is List<JSON>)
        {
            List<JSON> items = (List<JSON>)value;
            builder.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                    builder.Append(',');
                items[i].Write(builder);
            }
            builder.Append(']');
        }
        else
        {
            // Every remaining value is treated as an object; members are written in the
            // dictionary's enumeration order.
            bool first = true;
            builder.Append('{');
            foreach (KeyValuePair<string, JSON> member in (Dictionary<string, JSON>)value)
            {
                if (!first)
                    builder.Append(',');
                first = false;
                WriteString(builder, member.Key);
                builder.Append(':');
                member.Value.Write(builder);
            }
            builder.Append('}');
        }
    }

    private static void WriteString(StringBuilder builder, string text)
    {
        builder.Append('"');
        foreach (char c in text)
        {
            if (c == '"' || c == '\\')
                builder.Append('\\').Append(c);
            else if (c == '\n')
                builder.Append("\\n");
            else if (c == '\r')
                builder.Append("\\r");
            else if (c == '\t')
                builder.Append("\\t");
            else if (c < ' ')
                builder.Append("\\u").Append(((int)c).ToString("x4"));
            else
                builder.Append(c);
        }
        builder.Append('"');
    }

    /// <summary>
    /// Thrown by Parse on text that is not JSON; Line is where the error was found.
    /// </summary>
    public class Exception : System.Exception
    {
        /// <summary>
        /// Counted from 1 by Error as one more than the newlines before the failing position.
        /// </summary>
        public int Line { get; private set; }

        public Exception(string message, int line) : base(message)
        {
            Line = line;
        }
    }
}
