/*
 * View-model item for a new word or phrase with meanings, an example and its translation, a source
 * and flags, raising PropertyChanged for most settable properties. IsPhrase treats text of more
 * than two words, as counted by StringHelpers.CountWords, as a phrase, and IsDefined uses that to
 * choose which fields must be filled.
 */
using System.ComponentModel;

namespace MembershipModels.Flashcards
{
  public class NewWordItem : INotifyPropertyChanged
  {
    /// <summary>
    /// Strings start empty rather than null, so IsDefined and bindings see "" until they are set.
    /// </summary>
    public NewWordItem()
    {
      this.Meanings = string.Empty;
      this.MeaningsWord = string.Empty;
      this._value = string.Empty;
      this._example = string.Empty;
      this._exampleTranslation = string.Empty;
      this._source = string.Empty;
    }

    /// <summary>
    /// IsLast, Meanings, MeaningsWord and KindleId are plain auto-properties and raise no change
    /// notification.
    /// </summary>
    public bool IsLast { get; set; }

    public string Meanings { get; set; }

    public string MeaningsWord { get; set; }

    private bool _isMarkedForDeletion;

    public bool MarkedForDeletion
    {
        get
        {
            return this._isMarkedForDeletion;
        }
        
        set
        {
            this._isMarkedForDeletion = value;
            this.OnPropertyChanged("MarkedForDeletion");
        }
    }

    private string _value;

    public string Value
    {
      get
      {
        return this._value;
      }

      set
      {
        this._value = value;
        this.OnPropertyChanged("Value");
      }
    }

    private string _example;

    public string Example
    {
      get
      {
        return this._example;
      }

      set
      {
        this._example = value;
        this.OnPropertyChanged("Example");
      }
    }

    private string _exampleTranslation;

    public string ExampleTranslation
    {
      get
      {
        return this._exampleTranslation;
      }

      set
      {
        this._exampleTranslation = value;
        this.OnPropertyChanged("ExampleTranslation");
      }
    }

    public bool IsPhrase 
    {
        get
        {
            return !string.IsNullOrWhiteSpace(this.Value) && IsAPhrase(this.Value);
        }
    }

    /// <summary>
    /// Exactly two words is not enough; it takes three or more.
    /// </summary>
    public static bool IsAPhrase(string text)
    {
        return ConversationBase.StringHelpers.CountWords(text) > 2;
    }

    private string _source;

    public string Source
    {
        get
        {
            return this._source;
        }
        
        set
        {
            this._source = value;
            this.OnPropertyChanged("Source");
        }
    }

    private bool _isDefined = false;

    /// <summary>
    /// Recomputed on every read: a phrase needs Meanings, and a single word needs any of Example,
    /// ExampleTranslation or Meanings. The result is cached in _isDefined, and PropertyChanged
    /// fires from the getter only when the value changes. A handler that reads IsDefined again
    /// therefore sees the same value and raises nothing more.
    /// </summary>
    public bool IsDefined
    {
      get
      {
        bool toSet = false;
        if (this.IsPhrase)
        {
          toSet = !string.IsNullOrWhiteSpace(this.Meanings);
        }
        else
        {
          toSet = (!string.IsNullOrWhiteSpace(this.Example)) || (!string.IsNullOrWhiteSpace(this.ExampleTranslation)) || (!string.IsNullOrWhiteSpace(this.Meanings));
        }

        bool invokeChanged = (toSet != this._isDefined);
        this._isDefined = toSet;
        if (invokeChanged)
        {
          this.OnPropertyChanged("IsDefined");
        }

        return this._isDefined;
      }
    }

    private bool _isCardSource = false;

    public bool IsCardSource
    {
      get
      {
        return this._isCardSource;
      }

      set
      {
        this._isCardSource = value;
        this.OnPropertyChanged("IsCardSource");
      }
    }

    public string KindleId { get; set; }

    private void OnPropertyChanged(string prop)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
