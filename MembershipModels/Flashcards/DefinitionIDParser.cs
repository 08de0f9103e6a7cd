/*
 * Parses and builds tagged definition strings of the form "[P000&000&000]{pos%term}text" for
 * parents or "[C...]" for children, where the bracketed entity holds homonym, definition and
 * example numbers. The constructor stores the id and runs ParseId, which decides parent or child,
 * extracts the entity number and its three values, and splits off an optional
 * {part-of-speech%term} block from the definition text. An id it cannot read raises an exception.
 * Instance methods compare this id with other tags to decide whether they belong to the same
 * family, and static helpers format new tags and split "example | translation" text.
 */
using System;
using System.Linq;

using ConversationBase;

namespace MembershipModels.Flashcards
{
  public class DefinitionIDParser
  {
    #region Constants

    // Note the distinction between "entityId" and "entityNumber", i.e. that an entityId == prefix + entityNum.

    public const string _parentPrefixStart = "[P";
    public const string _prefixClose = "]";
    public const string _childPrefixStart = "[C";

    public const string _entityIdSubDelimiter = "&";

    public const string _termPrefixStart = "{";
    public const string _termPrefixEnd = "}";

    public const string _partOfSpeechTermDelimiter = "%";

    public const string _bulletPointToken = "|";

    /// <summary>
    /// MakeEditable replaces this with ", ". The spaces around the s are part of the match.
    /// </summary>
    public const string SpanishToEnglishDelimiter = " s ";

    #endregion Constants

    #region Constructors

    public DefinitionIDParser(string id)
    {
      this.Id = id;
      this.ParseId(id);
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Set only by ParseId; IsChild is simply its negation, since ParseId accepts no third kind.
    /// </summary>
    public bool IsParent { get; private set; }

    public bool IsChild
    {
      get
      {
        return !this.IsParent;
      }
    }

    /// <summary>
    /// The entity text inside the brackets, for example "001&amp;002&amp;000". It is compared as a
    /// string, so "1&amp;2&amp;0" and "001&amp;002&amp;000" differ here even though their parsed
    /// values match.
    /// </summary>
    private string EntityNumber { get; set; }

    public string DefinitionText { get; private set; }

    public string SearchSpec { get; set; }

    public string Term { get; private set; }

    public string PartOfSpeechAbreviation { get; private set; }

    public string Id { get; private set; }

    #endregion Properties

    /// <summary>
    /// Returns true when tag belongs to a different entity family. Text that does not start with
    /// "[P" or "[C" counts as foreign, while a tag that has the prefix but fails ParseId throws
    /// instead. For a child, its parent (same homonym and definition values) and its sibling
    /// children are not foreign; for a parent, its children are not.
    /// </summary>
    public bool ItIsForeign(string tag)
    {
      if (!IsKnownFormat(tag))
      {
        return true;
      }

      var possibleRemainingDefinitionTextForeignLanguageTag = new DefinitionIDParser(tag);

      // Not foreign if it is the same entity
      if (possibleRemainingDefinitionTextForeignLanguageTag.EntityNumber.Equals(this.EntityNumber))
      {
        return false;
      }
      else
      {
        if (this.IsChild)
        {
          // These next two checks are to delete any hanging
          // parent definition text or child which may have a different ID because, for example
          // the user changed the ParthofSpeech on this child.
          if (this.ItIsMyParent(tag))
          {
            return false;
          }

          if (this.ItIsMySiblingChild(tag))
          {
            return false;
          }
        }
        else if (this.IsParent)
        {
          if (this.ItIsMyChild(tag))
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Produces "[C000&amp;000&amp;000]" followed by the text, or by "text | translation" when a
    /// translation is given; ("hola", "hello") gives "[C000&amp;000&amp;000]hola | hello".
    /// </summary>
    public static string GetFormattedChildString(string text, string translation = "")
    {
        string returnVal = _childPrefixStart + "000&000&000]";
        if (string.IsNullOrWhiteSpace(translation))
        {
            returnVal += text;
        }
        else
        {
            returnVal += DefinitionIDParser.ConcatentateExampleAndTranslation(text, translation);
        }

        return returnVal;
    }

    /// <summary>
    /// The " | " separator is the one ParseTextFromExample and ConvertOxfordFormatStringToPlainText
    /// split on.
    /// </summary>
    public static string ConcatentateExampleAndTranslation(string example, string translation)
    {
      return example + " | " + translation;
    }

    /// <summary>
    /// When there is existing text its last occurrence, the trailing definition text, is replaced.
    /// ParseId runs before Id is assigned, so a malformed result throws and
    /// leaves Id unchanged.
    /// </summary>
    public void UpdateDefinitionText(string newDefinitionText)
    {
      string newId;
      if (string.IsNullOrWhiteSpace(this.DefinitionText))
      {
        newId = this.Id + newDefinitionText;
      }
      else
      {
        // Example: Id "[C000&000&000]hola" with DefinitionText "hola" and new text "adios" gives
        // at = 14 and newId "[C000&000&000]adios".
        int at = this.Id.LastIndexOf(this.DefinitionText);
        newId = this.Id.Substring(0, at) + newDefinitionText + this.Id.Substring(at + this.DefinitionText.Length);
      }

      this.ParseId(newId);
      this.Id = newId;
    }

    /// <summary>
    /// For a parent, the first part of the tag shows the homonym value, definition value
    /// and example value, the second part shows the entire definition text, whether or not
    /// it had a term and the part of speech.
    /// <example>
    /// [P000&amp;000&amp;000]{noun%term}the definition text for a single definition.
    /// This may contain multiple language elements.
    /// </example>
    /// </summary>
    public static string GetFormattedParentString(string text, string translation = "", string term = "", string partOfSpeech = "")
    {
        string termAndPartOfSpeech = string.Empty;
        // The {pos%term} block is added when either value is present, and a null part of speech
        // concatenates as empty. Term "run" alone gives "{%run}", and ("text", "", "run", "verb")
        // gives "[P000&000&000]{verb%run}text".
        if (!string.IsNullOrWhiteSpace(partOfSpeech) || !string.IsNullOrWhiteSpace(term))
        {
            string strPartOfSpeech = partOfSpeech;
            string strTerm = term ?? "";
            termAndPartOfSpeech = _termPrefixStart + strPartOfSpeech + _partOfSpeechTermDelimiter + strTerm + _termPrefixEnd;
        }

        string returnVal;
        returnVal = _parentPrefixStart + "000&000&000]";
        returnVal += termAndPartOfSpeech;
        if (string.IsNullOrWhiteSpace(translation))
        {
            returnVal += text;
        }
        else
        {
            returnVal += DefinitionIDParser.ConcatentateExampleAndTranslation(text, translation);
        }

        return returnVal;
    }


    private static bool IsParentEntity(string entity)
    {
      var parent = false;
      if (entity.StartsWith(_parentPrefixStart))
      {
        parent = true;
      }

      return parent;
    }


    /// <summary>
    /// Checks only the "[P" or "[C" prefix. A string that passes can still be rejected by ParseId,
    /// so constructing a parser from it may throw.
    /// </summary>
    public static bool IsKnownFormat(string entity)
    {
      if (!string.IsNullOrWhiteSpace(entity))
      {
        if (entity.StartsWith(_parentPrefixStart))
        {
          return true;
        }

        if (entity.StartsWith(_childPrefixStart))
        {
          return true;
        }
      }
    
      return false;
    }

    /// <summary>
    /// True for null, empty or whitespace-only text.
    /// </summary>
    public static bool IsEmptyEntity(string entity)
    {
      var returnVal = string.IsNullOrWhiteSpace(entity);
      return returnVal;
    }

    /// <summary>
    /// Only a child can have siblings: another child with a different entity number but the same
    /// homonym and definition values, such as "[C001&amp;002&amp;003]" and
    /// "[C001&amp;002&amp;005]". The tag is parsed here, so a malformed tag with a known prefix
    /// throws.
    /// </summary>
    public bool ItIsMySiblingChild(string possibleSiblingTag)
    {
      if (this.IsParent)
      {
        return false;
      }

      var possibleSiblingChildDefinitionIDParser = new DefinitionIDParser(possibleSiblingTag);

      // is the same kind of entity.
      if (possibleSiblingChildDefinitionIDParser.IsChild)
      {
        // The possible child siblings, if there are any, must have the same homonym number and definition entity
        // but will have a different example entity.
        if (possibleSiblingChildDefinitionIDParser.EntityNumber.Equals(this.EntityNumber))
        {
          return false;
        }
        else
        {
          if (this.HomonymValue == possibleSiblingChildDefinitionIDParser.HomonymValue &&
            this.DefinitionValue == possibleSiblingChildDefinitionIDParser.DefinitionValue)
          {
            return true;
          }
        }
      }

      return false;
    }

    // this parent has a hanging definition found in the PDI
    public bool ItIsMyChild(string possibleChildTag)
    {
      if (this.IsChild)
      {
        return false;
      }

      var possibleChildDefinitionIDParser = new DefinitionIDParser(possibleChildTag);

      // the child must have the same homonym number and definition entity
      // but may (likely) have a different example entity.
      if (possibleChildDefinitionIDParser.IsChild &&
        this.HomonymValue == possibleChildDefinitionIDParser.HomonymValue &&
        this.DefinitionValue == possibleChildDefinitionIDParser.DefinitionValue)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// The reverse of ItIsMyChild: true when this is a child and the tag is a parent with the same
    /// homonym and definition values. The example value is not compared.
    /// </summary>
    public bool ItIsMyParent(string possibleParentTag)
    {
      if (this.IsParent)
      {
        return false;
      }

      var possibleParentDefinitionIDParser = new DefinitionIDParser(possibleParentTag);

      if (possibleParentDefinitionIDParser.IsParent &&
        this.HomonymValue == possibleParentDefinitionIDParser.HomonymValue &&
        this.DefinitionValue == possibleParentDefinitionIDParser.DefinitionValue)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Filled by ParseId from the entity segments, and a segment that is not a number becomes 0.
    /// Setting these does not change Id.
    /// </summary>
    public int HomonymValue { get; set; }

    public int DefinitionValue { get; set; }

    public int ExampleValue { get; set; }

    /// <summary>
    /// The index checks below throw ArgumentOutOfRangeException for ids shorter than 12 characters,
    /// before any format message.
    /// </summary>
    private void ParseId(string id)
    {
      if (IsParentEntity(id))
      {
        this.IsParent = true;
      }
      else if (id.StartsWith(_childPrefixStart))
      {
        this.IsParent = false;
      }
      else
      {
        throw new ApplicationException("Unsupported definition Id format: " + id);
      }

      int entityStart = 0;
      int entityEnd = 0;
      int textStart = 0;

      // 11 in original db
      if (id.Length > 13 && id.Substring(13, 1).Equals(_prefixClose))
      {
        // Long form: for "[P000&000&000]text" the ']' sits at index 13, the entity is the 11
        // characters from index 2, and the text starts at 14.
        entityStart = 2;
        entityEnd = 11;
        textStart = 14;
      }
      else if (id.Substring(11, 1).Equals(_prefixClose))
      {
        // 9 in _OXFORD_ODE_DB_FormatOption_
        entityStart = 1;
        // Short form: ']' at index 11, a 9-character entity such as "000&00&00" from index 2, and
        // text from 12. The entityStart values only mark that a form was found; the substring
        // always starts at index 2.
        entityEnd = 9;
        textStart = 12;
      }

      if (entityStart != 0)
      {
        this.EntityNumber = id.Substring(2, entityEnd);
        string[] entitySegments = this.EntityNumber.Split(new string[] { _entityIdSubDelimiter }, StringSplitOptions.None);

        // Anything other than exactly two '&' separators in the entity is rejected.
        if (entitySegments.Length != 3)
        {
          throw new ApplicationException("Invalid definition Id format: " + id);
        }

        this.HomonymValue = TryParse(entitySegments[0]);
        this.DefinitionValue = TryParse(entitySegments[1]);
        this.ExampleValue = TryParse(entitySegments[2]);

        // With nothing after the bracket, DefinitionText, Term and PartOfSpeechAbreviation keep
        // whatever they held before.
        if (id.Length > textStart)
        {
          string remainingString = id.Substring(textStart);
          string partOfSpeech;
          string term;
          this.DefinitionText = this.ParseTermAndPartOfSpeech(remainingString, out partOfSpeech, out term);
          this.PartOfSpeechAbreviation = partOfSpeech;
          this.Term = term;
        }
      }
      else
      {
        throw new ApplicationException("Definition Id lacks a Close: " + id);
      }
    }

    /// <summary>
    /// Returns the first 14 characters, which for the long form is the whole bracketed prefix such
    /// as "[P000&amp;000&amp;000]". Shorter or unknown text gives an empty string.
    /// </summary>
    public static string ParseFullEntityCode(string text)
    {
      if (!string.IsNullOrWhiteSpace(text) && IsKnownFormat(text))
      {
        if (text.Length >= 14)
        {
          return text.Substring(0, 14);
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// When text starts with '{' and contains '}', characters before '%' go to partOfSpeech,
    /// characters after it go to term, and the definition is what follows the first '}'.
    /// "{noun%run}to move fast" gives "noun", "run" and "to move fast"; without '%' the whole block
    /// becomes the part of speech. Otherwise the text is returned whole with both outputs empty.
    /// </summary>
    private string ParseTermAndPartOfSpeech(string text, out string partOfSpeech, out string term)
    {
      string definitionString = text;
      partOfSpeech = string.Empty;
      term = string.Empty;

      bool isPartOfSpeech = true;
 
      if (text.StartsWith(_termPrefixStart) && text.Contains(_termPrefixEnd))
      {
        for (int i = 1; i < text.Length; i++)
        {
          var c = text[i];

          if (c.ToString() == _partOfSpeechTermDelimiter)
          {
            isPartOfSpeech = false;
            continue;
          }
          else if (c.ToString() == _termPrefixEnd)
          {
            definitionString = text.Substring(i + 1);
            break;
          }

          if (isPartOfSpeech)
          {
            partOfSpeech += c.ToString();
          }
          else
          {
            term += c.ToString();
          }
        }
      }

      return definitionString;
    }

    public static string MakeEditable(string s)
    {
      return s.Replace(DefinitionIDParser.SpanishToEnglishDelimiter, ", ");
    }

    /// <summary>
    /// Splits on " | " and, for exactly two parts, puts the example in exampleText and returns the
    /// translation: "hola | hello" gives "hola" and returns "hello". A blank first part makes the
    /// second part the example with no translation. Any other count keeps the whole text as the
    /// example.
    /// </summary>
    public static string ParseTextFromExample(string example, out string exampleText)
    {
        exampleText = string.Empty;
        if (string.IsNullOrWhiteSpace(example))
        {
            return string.Empty;
        }

        string[] exampleSegments = example.Split(new string[] { " | " }, StringSplitOptions.None);
        if (exampleSegments.Length == 2)
        {
            if (string.IsNullOrWhiteSpace(exampleSegments[0]))
            {
                exampleText = exampleSegments[1];
                return string.Empty;
            }
            else
            {
                exampleText = exampleSegments[0];
                return exampleSegments[1];
            }
        }

        exampleText = example;
        return string.Empty;
    }

    private static int TryParse(string number)
    {
      int returnVal;
      if (int.TryParse(number, out returnVal))
      {
        return returnVal;
      }

      return 0;
    }

    /// <summary>
    /// Plain text passes through unchanged with translation null. For a tagged string, the parsed
    /// definition text is split as in ParseTextFromExample, except that a blank first part sets
    /// translation and leaves the returned text empty. "[C000&amp;000&amp;000]hola | hello" returns
    /// "hola" with translation "hello".
    /// </summary>
    public static string ConvertOxfordFormatStringToPlainText(string s, out string translation)
    {
      translation = null;

      string definitionText = string.Empty;
      if (string.IsNullOrWhiteSpace(s))
      {
        return string.Empty;
      }

      if (IsKnownFormat(s))
      {
        DefinitionIDParser parser = new DefinitionIDParser(s);
        string term = parser.Term;
        string pos = parser.PartOfSpeechAbreviation;
        definitionText = parser.DefinitionText;

        // A '|' without surrounding spaces passes this check but yields one segment, leaving the
        // text unchanged.
        if (!string.IsNullOrWhiteSpace(definitionText)  && (definitionText.IndexOf(_bulletPointToken) >= 0))
        {
            string[] exampleSegments = definitionText.Split(new string[] { " | " }, StringSplitOptions.None);
            if (exampleSegments.Length == 2)
            {
                if (string.IsNullOrWhiteSpace(exampleSegments[0]))
                {
                    translation = exampleSegments[1];
                    definitionText = string.Empty;
                }
                else
                {
                    definitionText = exampleSegments[0];
                    translation = exampleSegments[1];
                }
            }
        }

        return definitionText ?? string.Empty;
      }

      return s;
    }
  }
}
