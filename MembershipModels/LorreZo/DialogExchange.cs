/*
 * Models one dialogue exchange for protobuf storage: an opening phrase, the expected response and
 * a context line, a translation of each, a configuration object and a list of false items. Every
 * content setter raises both the per-instance PropertyChanged event and the static
 * PropertyValueChanged action. Copy and Clone produce duplicates whose Id is prefixed with
 * "Cloned:", which the collection's add check refuses. CopyFrom copies content but keeps the
 * target's own Id, and IsDifferent reports field-by-field changes as readable strings.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.ComponentModel;
using ConversationBase;
using System.Linq;

namespace MembershipModels.LorreZo
{
    [ProtoContract]
    public class DialogExchange : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Prefix of the diff lines that GetFalseItemString builds for the FalseItems comparison.
        /// </summary>
        public const string FalseItemsTag = "|FalseItem|:";

        private string _initiatingPhrase;
        private string _initiatingPhraseTranslation;
        private string _response;
        private string _responseTranslation;
        private string _context;
        private string _contextTranslation;
        private ExchangeConfiguration _configuration;
        private List<string> _falseItems;

        /// <summary>
        /// Static, so one subscriber is called for a change to any DialogExchange instance. It
        /// receives no sender or property name.
        /// </summary>
        public static Action PropertyValueChanged;

        /// <summary>
        /// Both members are created through their setters, so a subscribed PropertyValueChanged
        /// fires twice per construction. Id is left null here, which IsEmpty treats as empty.
        /// </summary>
        public DialogExchange()
        {
            Configuration       = new ExchangeConfiguration();
            FalseItems          = new List<string>();
        }

        /// <summary>
        /// Only a true argument assigns a fresh Id from GetUniqueId; false behaves like the
        /// parameterless constructor.
        /// </summary>
        public DialogExchange(bool newEntity) : this()
        { 
            if (newEntity)
            {
                Id = ConversationBase.DataHelpers.GetUniqueId();
            }
        }

        /// <summary>
        /// Id raises no change notification, unlike the content properties. The ProtoMember numbers
        /// identify each field in saved data, so changing one stops existing files from filling
        /// that field.
        /// </summary>
        [ProtoMember(1310)]
        public string Id { get; set; }

        [ProtoMember(1311)]
        public string InitiatingPhrase
        {
            get { return _initiatingPhrase; }
            // Each setter stores the value and notifies even when the new value equals the old
            // one. The other content setters follow the same pattern.
            set 
            { 
                _initiatingPhrase = value;
                RaisePropertyChanged("InitiatingPhrase");
                PropertyValueChanged?.Invoke();
            }
        }

        [ProtoMember(1312)]
        public string InitiatingPhraseTranslation
        {
            get { return _initiatingPhraseTranslation; }
            set 
            { 
                _initiatingPhraseTranslation = value;
                RaisePropertyChanged("InitiatingPhraseTranslation");
                PropertyValueChanged?.Invoke();
            }
        }

        [ProtoMember(1313)]
        public string Response
        {
            get { return _response; }
            set 
            { 
                _response = value;
                RaisePropertyChanged("Response");
                PropertyValueChanged?.Invoke();
            }
        }

        [ProtoMember(1314)]
        public string ResponseTranslation
        {
            get { return _responseTranslation; }
            set 
            { 
                _responseTranslation = value;
                RaisePropertyChanged("ResponseTranslation");
                PropertyValueChanged?.Invoke();
            }
        }

        [ProtoMember(1315)]
        public string Context
        {
            get { return _context; }
            set 
            { 
                _context = value; 
                RaisePropertyChanged("Context");
                PropertyValueChanged?.Invoke();
            }
        }

        [ProtoMember(1316)]
        public string ContextTranslation
        {
            get { return _contextTranslation; }
            set 
            { 
                _contextTranslation = value; 
                RaisePropertyChanged("ContextTranslation");
                PropertyValueChanged?.Invoke();
            }
        }

        [ProtoMember(1317)]
        public ExchangeConfiguration Configuration
        {
            get { return _configuration; }
            set 
            { 
                _configuration = value; 
                RaisePropertyChanged("Configuration");
                PropertyValueChanged?.Invoke();
            }
        }

        [ProtoMember(1318)]
        public List<string> FalseItems
        {
            get { return _falseItems; }
            set 
            { 
                _falseItems = value; 
                RaisePropertyChanged("FalseItems");
                PropertyValueChanged?.Invoke();
            }
        }

        [ProtoIgnore]
        public bool IsSelected { get; set; }

        /// <summary>
        /// True when Id or InitiatingPhrase is null, empty or whitespace. Response and the other
        /// fields are not checked.
        /// </summary>
        public bool IsEmpty()
        {
            if (string.IsNullOrWhiteSpace(this.Id) || string.IsNullOrWhiteSpace(this.InitiatingPhrase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Playable needs a non-blank InitiatingPhrase, Response and Context plus exactly two false
        /// items, so three false items fail just as one does. Translations are not required.
        /// </summary>
        public bool IsPlayable()
        {
            if (!string.IsNullOrWhiteSpace(this.InitiatingPhrase) && 
                !string.IsNullOrWhiteSpace(this.Response) && 
                !string.IsNullOrWhiteSpace(this.Context) &&
                this.FalseItems.Count == 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Wraps this exchange's own response as a DialogExchangeItem with the same Id and a copied
        /// configuration, so changing the item's configuration leaves the exchange's alone.
        /// </summary>
        public DialogExchangeItem ExtractFalseResponseItem()
        {
            var item = new DialogExchangeItem() { IsExtractedFromDialogExchange = true,
                                                  Id = this.Id,
                                                  Response = this.Response,
                                                  ResponseTranslation = this.ResponseTranslation,
                                                  Configuration = this.Configuration.Copy()};
            return item;
        }

        public DialogExchange Copy()
        {
            return (DialogExchange)this.Clone();
        }

        /// <summary>
        /// Overwrites every content field from source but keeps this object's Id. Each assignment
        /// goes through a setter, giving one notification per field, and FalseItems receives a new
        /// list rather than source's.
        /// </summary>
        public void CopyFrom(DialogExchange source)
        {
            this.Configuration = source.Configuration.Copy();
            this.Context = source.Context;
            this.ContextTranslation = source.ContextTranslation;
            this.InitiatingPhrase = source.InitiatingPhrase;
            this.InitiatingPhraseTranslation = source.InitiatingPhraseTranslation;
            this.Response = source.Response;
            this.ResponseTranslation = source.ResponseTranslation;
            this.FalseItems = new List<string>(source.FalseItems);
        }

        /// <summary>
        /// MemberwiseClone copies every field, so the clone refers to the same FalseItems list as
        /// the original. Only Configuration is replaced with a copy.
        /// </summary>
        public object Clone()
        {
            DialogExchange obj = (DialogExchange)this.MemberwiseClone();
            // The clone starts without the original's listeners.
            obj.PropertyChanged = null;
            // PropertyChanged is cleared before this setter runs, so the setter's notification
            // cannot reach the original's subscribers. The static PropertyValueChanged still
            // fires.
            obj.Configuration = this.Configuration.Copy();  // Deep Copy
            // Cloning a clone stacks the prefix, giving "Cloned:Cloned:x". CanAddExchange rejects
            // any Id containing "Cloned".
            obj.Id = "Cloned:" + obj.Id;
            return obj;
        }

        /// <summary>
        /// Compares field by field with StringsEqual, so null and empty count as equal, and records
        /// one "|Name|: old-&gt; new" line per differing field. Scanning goes on after the first
        /// difference so the list is complete. A null argument returns true with a single entry.
        /// </summary>
        public bool IsDifferent(DialogExchange another, out List<string> diffs)
        {
            diffs = new List<string>();
            bool isDifferent = false;

            if (another == null)
            {
                diffs.Add("Object is null");
                return true;
            }

            if (!StringsEqual(this.Id, another.Id))
            {
                isDifferent = true;
                diffs.Add("|Id|: " + this.Id + "-> " + another.Id);
            }
            if (!StringsEqual(this.InitiatingPhrase, another.InitiatingPhrase))
            {
                isDifferent = true;
                diffs.Add("|InitiatingPhrase|: " + this.InitiatingPhrase + "-> " + another.InitiatingPhrase);
            }
            if (!StringsEqual(this.InitiatingPhraseTranslation, another.InitiatingPhraseTranslation))
            {
                isDifferent = true;
                diffs.Add("|InitiatingPhraseTranslation|: " + this.InitiatingPhraseTranslation + "-> " + another.InitiatingPhraseTranslation);
            }
            if (!StringsEqual(this.Response, another.Response))
            {
                isDifferent = true;
                diffs.Add("|Response|: " + this.Response + "-> " + another.Response);
            }
            if (!StringsEqual(this.ResponseTranslation, another.ResponseTranslation))
            {
                isDifferent = true;
                diffs.Add("|ResponseTranslation|: " + this.ResponseTranslation + "-> " + another.ResponseTranslation);
            }
            if (!StringsEqual(this.Context, another.Context))
            {
                isDifferent = true;
                diffs.Add("|Context|: " + this.Context + "-> " + another.Context);
            }
            if (!StringsEqual(this.ContextTranslation, another.ContextTranslation))
            {
                isDifferent = true;
                diffs.Add("|ContextTranslation|: " + this.ContextTranslation + "-> " + another.ContextTranslation);
            }
            if (!StringsEqual(this.Configuration.Codified, another.Configuration.Codified))
            {
                isDifferent = true;
                diffs.Add("|Configuration.Codified|: " + this.Configuration.Codified + "-> " + another.Configuration.Codified);
            }
            // False items are compared as comma-joined text. On a mismatch exactly two lines are
            // added, for indices 0 and 1, whatever the list lengths.
            if (!(string.Join(",", this.FalseItems).Equals(string.Join(",", another.FalseItems))))
            {
                isDifferent = true;
                diffs.Add(GetFalseItemString(another, 0));
                diffs.Add(GetFalseItemString(another, 1));
            }
            return isDifferent;
        }

        /// <summary>
        /// Formats one false-item slot of both objects, writing [EMPTY] past a list's end and
        /// [NULL] for a null entry. For example, this with ["x"] and another with ["x","y"] at
        /// index 1 gives "|FalseItem|:[EMPTY]-&gt;y".
        /// </summary>
        private string GetFalseItemString(DialogExchange another, int index)
        {
            string detail = DialogExchange.FalseItemsTag;
            if (this.FalseItems.Count > index)
            {
                detail += this.FalseItems[index] ?? "[NULL]";
            }
            else
            {
                detail += "[EMPTY]";
            }
            detail += "->";
            if (another.FalseItems.Count > index)
            {
                detail += another.FalseItems[index] ?? "[NULL]";
            }
            else
            {
                detail += "[EMPTY]";
            }
            return detail;
        }

        /// <summary>
        /// Treats null as empty before an ordinal comparison, so null equals "" but "a" differs
        /// from "A". DialogExchangeItem reuses it.
        /// </summary>
        internal static bool StringsEqual(string strA, string strB)
        {
            return (strA ?? string.Empty) == (strB ?? string.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
