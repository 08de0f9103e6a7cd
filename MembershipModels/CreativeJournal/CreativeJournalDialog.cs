/*
 * Holds one creative-journal dialog, made up of a situation text, its translation, a list of
 * CreativeJournalLine entries, people and player settings, and persists it with protobuf through
 * DataHelpers. Setting Situation, SituationTranslation or SlowSpeech raises the instance
 * PropertyChanged event and then the static PropertyValueChanged action, which every dialog
 * shares. A dialog's name is its Situation, truncated and then Base64-encoded with '+', '/' and
 * '=' swapped for other characters, and GetReadableName reverses that. Open and Save round-trip
 * the object through a file. The two deserializer methods build an instance either from Base64
 * text via a temporary file or from a path, and they create and save a new dialog when the path
 * does not exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

using ConversationBase;

using MembershipModels.Mergeables;

using ProtoBuf;

namespace MembershipModels.CreativeJournal
{
  [ProtoContract]
  public class CreativeJournalDialog : IMergeableItem
  {
    private string _situation;

    private string _situationTranslation;
    private DateTime _lastModified;

    private bool _slowSpeech;

    private const char c_plus = '+';
    private const char c_forwardSlash = '/';
    private const char c_equal = '=';
    private const char c_underscore = '_';
    private const char c_openParen = '(';
    private const char c_hyphen = '-';

    /// <summary>
    /// Static, so one handler hears changes from every dialog instance and cannot tell which one
    /// changed; it is invoked after the instance PropertyChanged event.
    /// </summary>
    public static Action PropertyValueChanged;

    /// <summary>
    /// The ProtoMember numbers are the field keys in saved files; changing one stops existing files
    /// from filling that property.
    /// </summary>
    [ProtoMember(1729)]
    public string Id { get; set; }
    
    [ProtoMember(1730)]
    public string Situation
    {
        get
        {
            return _situation;
        }

        set
        {
            this._situation = value;
            this.RaisePropertyChanged("Situation");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    [ProtoMember(1731)]
    public string SituationTranslation
    {
        get
        {
            return this._situationTranslation;
        }

        set
        {
            this._situationTranslation = value;
            this.RaisePropertyChanged("SituationTranslation");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    /// <summary>
    /// Unlike the Situation, SituationTranslation and SlowSpeech setters, this one raises no change
    /// notification.
    /// </summary>
    [ProtoMember(1733)]
    public DateTime LastModified
    {
        get
        {
            return this._lastModified;
        }

        set
        {
            this._lastModified = value;
        }
    }

    [ProtoMember(1734)]
    public int MaxTextBoxLines { get; set; }

    [ProtoMember(1735)]
    public List<CreativeJournalLine> Lines { get; set; }

    [ProtoMember(1736)]
    public bool ForeignTextLineInputIsVisible { get; set; }

    [ProtoMember(1737)]
    public double EditorFontSize { get; set; }

    [ProtoMember(1738)]
    public List<string> People { get; set; }

    [ProtoMember(1744)]
    public bool IsMonologue { get; set; }

    /// <summary>
    /// Not serialized; Open and the deserializers set it after loading so Save can be called
    /// without a path.
    /// </summary>
    [ProtoIgnore]
    public string Filespec { get; set; }

    [ProtoMember(1740)]
    public int VersionNumber { get; set; }

    [ProtoMember(1741)]
    public bool IsModified { get; set; }

    [ProtoMember(1742)]
    public List<ScriptPlayerSetting> PlayerSettings { get; set; }

    [ProtoMember(1743)]
    public bool SlowSpeech
    {
        get
        {
            return _slowSpeech;
        }

        set
        {
            this._slowSpeech = value;
            this.RaisePropertyChanged("SlowSpeech");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    #region Constructors

    /// <summary>
    /// Lists start empty rather than null, each new dialog gets a fresh Id, and MaxTextBoxLines
    /// starts at 1.
    /// </summary>
    public CreativeJournalDialog()
    {
      this.Lines = new List<CreativeJournalLine>();
      this.People = new List<string>();
      this.PlayerSettings = new List<ScriptPlayerSetting>();
      this.Id = DataHelpers.GetUniqueId();
      this.MaxTextBoxLines = 1;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Decode is applied to whatever GetName returns, so when Situation is blank the Id itself goes
    /// through Decode.
    /// </summary>
    public string GetReadableName()
    {
      return Decode(this.GetName());
    }

    /// <summary>
    /// The cap applies to the readable text before encoding: a 75-character situation keeps its
    /// first 60 characters, and the encoded result is longer than that. Blank input gives null.
    /// </summary>
    public static string GetEncodedNameFromReadableName(string readableName, int maxLength = 60)
    {
      string encodedName = readableName;
      
      if (string.IsNullOrWhiteSpace(encodedName))  
      {
        encodedName = null;
      }
      else
      {
        int stringLength = encodedName.Length;
        // Shrinking maxLength to the actual length keeps Substring in range for text shorter than
        // the cap.
        if (stringLength < maxLength)
        {
          maxLength = stringLength;
        }

        encodedName = encodedName.Substring(0, maxLength);  //// truncate
        encodedName = Encode(encodedName);
      }

      return encodedName;
    }

    public static string GetReadableName(string text)
    {
        return Decode(text);
    }

    /// <summary>
    /// Falls back to the raw Id, unencoded, when there is no situation text.
    /// </summary>
    public string GetName(int maxLength = 60)
    {
      string s;
      if (string.IsNullOrWhiteSpace(this.Situation))
      {
        s = Id;
      }
      else
      {
        s = GetEncodedNameFromReadableName(this.Situation, maxLength);
      }

      return s;
    }

    #region Encoding and Decoding

    /// <summary>
    /// Each of '+', '/' and '=' maps to exactly one replacement character, so the length is
    /// unchanged and Decode can map every character straight back.
    /// </summary>
    private static string Encode(string input)
    {
      string base64Text = Base64Encode(input);

      // swap non-url-friendly Base64 chars with URL-friendly counterparts, preventing them from
      // being incorectly parsed and truncated and provoking errors like 'The resource cannot be found: \HTTP\CreativeJournal.aspx'
      List<char> find = new List<char>() { '+', '/', '=' };
      List<char> replace = new List<char>() { '_', '(', '-' };
      return SwapCharacters(base64Text, find, replace);
    }

    /// <summary>
    /// Builds the result one character at a time: a character found in from is replaced by the
    /// character at the same index in to, and any other is copied. Null or whitespace input gives
    /// an empty string. With the Encode lists, "ab+c=" becomes "ab_c-".
    /// </summary>
    private static string SwapCharacters(string str, List<char> from, List<char> to)
    {
      string swappedStr = "";
      if (string.IsNullOrWhiteSpace(str))
      {
        return swappedStr;
      }

      // swap characters
      foreach (char c in str)
      {
        if (from.Contains(c))
        {
          for (int i = 0; i < from.Count; i++)
          {
            if (from[i] == c)
            {
              swappedStr += to[i];
            }
          }
        }
        else
        {
          swappedStr += c;
        }
      }

      return swappedStr;
    }

    /// <summary>
    /// Any exception from the swap or the Base64 decode is turned into a string prefixed with
    /// "Decoding error: ", so callers get text back instead of an exception.
    /// </summary>
    private static string Decode(string encodedStr)
    {
      try
      {
        // swap back URL-unfriendly Base64 characters
        List<char> find = new List<char>() { '_', '(', '-' };
        List<char> replace = new List<char>() { '+', '/', '=' };

        return Base64Decode(SwapCharacters(encodedStr, find, replace));
      }
      catch (Exception)
      {
        return "Decoding error: " + encodedStr;
      }
    }

    private static string Base64Encode(string plainText)
    {
      return DataHelpers.Base64Encode(plainText);
    }

    private static string Base64Decode(string base64EncodedData)
    {
      return DataHelpers.Base64Decode(base64EncodedData);
    }

    #endregion Encoding and decoding

    #region Open and Save

    /// <summary>
    /// A failure while reading gives null instead of an exception, so callers must check the
    /// result.
    /// </summary>
    public static CreativeJournalDialog Open(string filespec)
    {
      CreativeJournalDialog c;

      try
      {
        c = DataHelpers.ProtoBufOpen<CreativeJournalDialog>(filespec);
        c.Filespec = filespec;
      }
      catch (Exception)
      {
        c = null;
      }

      return c;
    }

    /// <summary>
    /// A non-blank filespec also becomes the stored Filespec for later saves. A blank one falls
    /// back to the stored value, and with neither the method throws.
    /// </summary>
    public void Save(string filespec)
    {
      if (!string.IsNullOrWhiteSpace(filespec))
      {
        this.Filespec = filespec;
      }

      if (string.IsNullOrWhiteSpace(this.Filespec))
      {
        throw new ApplicationException("Missing filespec: CreativeJournal.Save()");
      }

      DataHelpers.ProtoBufSave<CreativeJournalDialog>(this.Filespec, this);
    }

    #endregion Open and Save

    public void Merge(IMergeableItem earlier, out string message)
    {
      message = string.Empty;

      CreativeJournalDialog earlierAsCJ = (CreativeJournalDialog)earlier;
    }

    /// <summary>
    /// The Base64 text is written to a temporary file because Open reads only from a path, and the
    /// file is deleted in finally whether or not loading worked. Failures give null. A loaded
    /// dialog's Filespec names the deleted temporary file, so saving it needs an explicit path.
    /// </summary>
    public IMergeableItem MergeableItemDeserializer(string serializedData)
    {
      string temp = Path.GetTempFileName();

      CreativeJournalDialog cj = null;
      try
      {
        // converts Base64 sringToFile
        DataHelpers.Base64DecodeToFile(serializedData, temp);
        cj = Open(temp);
      }
      catch (Exception)
      {
      }
      finally
      {
        File.Delete(temp);
      }

      return cj;
    }

    /// <summary>
    /// An existing path is loaded. A missing path yields a new dialog that is marked modified,
    /// given TransportPackage.MinimumVersionNumber and saved at once, so the file exists when the
    /// method returns.
    /// </summary>
    public IMergeableItem MergeableItemFileDeserializer(string filespec)
    {
      CreativeJournalDialog cj;
      if (File.Exists(filespec))
      {
        // An unreadable file gives null.
        cj = CreativeJournalDialog.Open(filespec);
        if (cj != null) cj.Filespec = filespec;
      }
      else
      {
        // this is a NEW unsaved Dialog
        cj = new CreativeJournalDialog();
        cj.Filespec = filespec;
        cj.IsModified = true;
        cj.VersionNumber = TransportPackage.MinimumVersionNumber;
        cj.Save(cj.Filespec);
      }

      return cj;
    }

    #endregion Methods

    #region Property Changed

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Called by the property setters before they invoke the static PropertyValueChanged action.
    /// </summary>
    private void RaisePropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }


    #endregion Property Changed
  }
}
