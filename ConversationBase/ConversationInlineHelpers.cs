/*
 * Static helpers for inline elements of a flow document: they read integer tags from runs, pack a
 * paragraph and inline position into one int and back, and split text on a pair of emphasis
 * markers.
 */
using System.Windows;
using System.Windows.Documents;

namespace ConversationBase
{
  public class ConversationInlineHelpers
  {
    #region Constants

    public const string TagBeginEmphasis = "#";
    public const string TagEndEmphasis = "~#";
    /// <summary>
    /// Inline indexes of 10000 or more would spill into the paragraph part of an encoded location.
    /// </summary>
    private const int _paragraphBaseValue = 10000;

    #endregion

    #region Public methods

    /// <summary>
    /// Expects a span whose first inline is a nested span that starts with a run; any other shape
    /// gives null.
    /// </summary>
    public static Run ExtractWordFormRunFromSpan(Span span)
    {
      var inline = span.Inlines.FirstInline;

      if (inline is Span)
      {
        return (inline as Span).Inlines.FirstInline as Run;
      }
      return null;
    }

    /// <summary>
    /// A span is tried through its nested run first; otherwise only a Run whose tag text parses as
    /// an int succeeds, and every failure leaves value at 0.
    /// </summary>
    public static bool GetContentElementTagIndex(FrameworkContentElement inline, out int value)
    {
      if (inline is Span)
      {
        if (GetContentElementTagIndex(ExtractWordFormRunFromSpan((Span) inline), out value))
          return true;
      }

      if (inline != null)
      {
        if (inline.Tag != null)
        {
          if (inline is Run)
          {
            if (int.TryParse(inline.Tag.ToString(), out value))
            {
              return true;
            }
          }
        }
      }

      value = 0;
      return false;
    }

    public static int GetWordIndexFromTag(Inline inline)
    {
      // Unboxes the tag directly, so it must be a boxed int; a string tag throws here even though
      // GetContentElementTagIndex would parse it.
      return (int) inline.Tag;
    }

    public static int GetEncodedFlowDocLocation(int paragraphIndex, int inlineIndex)
    {
      return paragraphIndex*_paragraphBaseValue + inlineIndex;
    }

    public static bool DecodeFlowDocLocation(int encodedLocation, out int paragraphIndex, out int inlineIndex)
    {
      if (encodedLocation >= 0)
      {
        int mod;

        int div = encodedLocation/_paragraphBaseValue;
        if (div > 0)
        {
          // For 30042, div is 3 and 30042 % 30000 = 42, which equals the plain remainder; negative
          // input returns false with both indexes set to 0.
          mod = encodedLocation%(div*_paragraphBaseValue);
        }
        else
        {
          mod = encodedLocation;
        }

        paragraphIndex = div;
        inlineIndex = mod;

        return true;
      }

      paragraphIndex = 0;
      inlineIndex = 0;
      return false;
    }

    /// <summary>
    /// Returns the index of the emphasized part within lines: "say #this~# now" gives "say ",
    /// "this", " now" and 1, "#hi~# there" gives "hi", " there" and 0, and text with no end marker
    /// comes back whole with 0.
    /// </summary>
    public static int ParseEmphasizedText(string text, out string[] lines)
    {
      // identify if any emphasized sections of text
      var begin = text.IndexOf(TagBeginEmphasis);
      var end = text.IndexOf(TagEndEmphasis);

      int emphasizedSections = 0;
      if (end == -1)
      {
        lines = new string[] {text};
        return emphasizedSections;
      }

      if (begin == 0)
      {
        emphasizedSections = 0;
        lines = new string[2];
        lines[0] = text.Substring(1, end - 1);
        lines[1] = text.Substring(end + 2);
      }
      else
      {
        emphasizedSections = 1;
        lines = new string[3];
        lines[0] = text.Substring(0, begin);
        lines[1] = text.Substring(begin + 1, end - begin - 1);
        lines[2] = text.Substring(end + 2);
      }

      return emphasizedSections;
    }

    #endregion
  }
}
