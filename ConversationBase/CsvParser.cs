/*
 * Splits CSV text into rows of fields in a single pass over its characters, keeping insideQuote as
 * its only state. Outside quotes, a comma ends a field and LF or CRLF ends a row. Inside quotes,
 * both are kept as text, and a doubled quote gives one quote.
 */
using System.Text;

namespace ConversationBase
{
  using System;
  using System.IO;
  using System.Collections.Generic;

  public class CsvParser
  {
    public static IList<IList<string>> Parse(string content)
    {
      IList<IList<string>> rows = new List<IList<string>>();
      StringReader reader = new StringReader(content);
      bool insideQuote = false;

      IList<string> row = new List<string>();
      StringBuilder value = new StringBuilder();

      while (reader.Peek() != -1)
      {
        char ch = (char)reader.Read();
        // A lone CR that is not followed by LF is treated as an ordinary character.
        if (ch == '\n' || (ch == '\r' && reader.Peek() == '\n'))
        {
          if (ch == '\r')
          {
            reader.Read();
          }
          if (insideQuote)
          {
            if (ch == '\r')
            {
              value.Append('\r');
            }

            value.Append('\n');
          }
          else
          {
            // Trailing whitespace is trimmed from every field.
            row.Add(value.ToString().TrimEnd());
            value = new StringBuilder();
            rows.Add(row);
            row = new List<string>();
            insideQuote = false;
          }
        }
        else if (value.Length == 0 && !insideQuote)
        {
          // Leading blanks are skipped, so a quote opens a quoted field only as the field's first
          // non-blank character: `  "a,b" ,c` gives "a,b" and "c".
          if (!Char.IsWhiteSpace(ch))
          {
            if (ch == '"')
            {
              insideQuote = true;
            }
            else if (ch == ',')
            {
              row.Add(value.ToString().TrimEnd());
              value = new StringBuilder();
            }
            else
            {
              value.Append(ch);
            }
          }
        }
        else if (ch == ',')
        {
          if (insideQuote)
          {
            value.Append(',');
          }
          else
          {
            row.Add(value.ToString().TrimEnd());
            value = new StringBuilder();
          }
        }
        else if (ch == '"')
        {
          if (insideQuote)
          {
            if (reader.Peek() == '"')
            {
              reader.Read();
              value.Append('"');
            }
            else
            {
              insideQuote = false;
            }
          }
          else
          {
            value.Append(ch);
          }
        }
        else
        {
          value.Append(ch);
        }
      }
      // The last field and row are always added, so empty input gives one row with one empty
      // field, and "a\n" ends with a row that holds "".
      row.Add(value.ToString().TrimEnd());
      rows.Add(row);
      return rows;
    }
  }
}
