/*
 * Represents one line of a creative-journal dialog: native-language text, foreign-language text, a
 * translation, the speaking character's name, a string index, and added, deleted and selected
 * flags, with a protobuf contract for saving. Every property setter except Id stores the value,
 * raises the instance PropertyChanged event with the property name, and then invokes the static
 * PropertyValueChanged action, which all lines share. IsSelected is not serialized, so selection
 * is not kept through save and reload, yet changing it still fires both notifications.
 */
using System;
using System.ComponentModel;

using ConversationBase;

using MembershipModels.Mergeables;

using ProtoBuf;

namespace MembershipModels.CreativeJournal
{
  [ProtoContract]
  public class CreativeJournalLine : INotifyPropertyChanged
  {
    private string _userNativeLanguageText;
    
    private string _userForeignLanguageText;

    private string _translationText;

    private System.DateTime _lastChanged;

    private string _characterName;

    private bool _added;

    private bool _deleted;

    private string _index;

    private bool _isSelected;

    /// <summary>
    /// Static: one handler receives changes from every line and gets no sender. It is a separate
    /// action from CreativeJournalDialog.PropertyValueChanged.
    /// </summary>
    public static Action PropertyValueChanged;

    /// <summary>
    /// Each new line gets a fresh Id from DataHelpers.GetUniqueId.
    /// </summary>
    public CreativeJournalLine()
    {
      this.Id = DataHelpers.GetUniqueId();
    }

    #region Properties

    /// <summary>
    /// The numbers 1700 to 1708 are the keys used in saved data; renumbering one breaks reading
    /// that property from existing files.
    /// </summary>
    [ProtoMember(1700)]
    public string Id { get; set; }

    [ProtoMember(1701)]
    public string UserNativeLanguageText
    {
        get
        {
            return this._userNativeLanguageText;
        }

        set
        {
            this._userNativeLanguageText = value;
            this.RaisePropertyChanged("UserNativeLanguageText");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    [ProtoMember(1702)]
    public string UserForeignLanguageText
    {
        get
        {
            return this._userForeignLanguageText;
        }

        set
        {
            this._userForeignLanguageText = value;
            this.RaisePropertyChanged("UserForeignLanguageText");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    [ProtoMember(1703)]
    public string TranslationText
    {
        get
        {
            return this._translationText;
        }

        set
        {
            this._translationText = value;
            this.RaisePropertyChanged("TranslationText");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    [ProtoMember(1704)]
    public DateTime LastChanged
    {
        get
        {
            return this._lastChanged;
        }

        set
        {
            this._lastChanged = value;
            this.RaisePropertyChanged("LastChanged");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    [ProtoMember(1705)]
    public string CharacterName
    {
        get
        {
            return this._characterName;
        }

        set
        {
            this._characterName = value;
            this.RaisePropertyChanged("CharacterName");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    /// <summary>
    /// Added and Deleted are plain flags here: setting them changes no list and only fires the two
    /// notifications.
    /// </summary>
    [ProtoMember(1706)]
    public bool Added
    {
        get
        {
            return this._added;
        }

        set
        {
            this._added = value;
            this.RaisePropertyChanged("Added");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    [ProtoMember(1707)]
    public bool Deleted
    {
        get
        {
            return this._deleted;
        }

        set
        {
            this._deleted = value;
            this.RaisePropertyChanged("Deleted");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    [ProtoMember(1708)]
    public string Index
    {
        get
        {
            return this._index;
        }

        set
        {
            this._index = value;
            this.RaisePropertyChanged("Index");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }

    /// <summary>
    /// Excluded from serialization, so a freshly loaded line reads false until it is set again.
    /// </summary>
    [ProtoIgnore]
    public bool IsSelected
    {
        get
        {
            return this._isSelected;
        }

        set
        {
            this._isSelected = value;
            this.RaisePropertyChanged("IsSelected");
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged();
            }
        }
    }


    #endregion Properties

    #region Property Changed

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Invokes handlers only when at least one is attached; the setter then calls the static action
    /// separately.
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
