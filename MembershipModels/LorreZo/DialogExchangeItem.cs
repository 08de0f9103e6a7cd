/*
 * Models a standalone response entry, which the items collection calls a false item, with its
 * translation and configuration stored via protobuf. The content setters raise PropertyChanged and
 * the shared static PropertyValueChanged. Clone and IsDifferent mirror DialogExchange and reuse
 * its null-as-empty string comparison.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.ComponentModel;

namespace MembershipModels.LorreZo
{
    [ProtoContract]
    public class DialogExchangeItem : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Prefix that Clone adds to Id. RemoveClonedTagFromId strips it together with the colon
        /// after it.
        /// </summary>
        public const string CloneTag = "Cloned";

        private string _response;
        private string _responseTranslation;
        private ExchangeConfiguration _configuration;
        private bool _isSelected;

        public static Action PropertyValueChanged;

        public DialogExchangeItem()
        {
            Configuration = new ExchangeConfiguration();
        }

        public DialogExchangeItem(bool newEntity)
            : this()
        {
            if (newEntity)
            {
                Id = ConversationBase.DataHelpers.GetUniqueId();
            }
        }

        [ProtoMember(1330)]
        public string Id { get; set; }

        [ProtoMember(1331)]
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

        [ProtoMember(1332)]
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

        [ProtoMember(1333)]
        public ExchangeConfiguration Configuration
        {
            // Every read calls DefaultTheSecondPersonProperties on the stored configuration before
            // returning it. Even a read inside Copy, CopyFrom or IsDifferent can therefore change
            // that object, and a null configuration makes the read throw.
            get
            {
                _configuration.DefaultTheSecondPersonProperties();
                return _configuration;
            }
            set
            {
                _configuration = value;
                RaisePropertyChanged("Configuration");
                PropertyValueChanged?.Invoke();
            }
        }

        /// <summary>
        /// Unlike the content properties, IsSelected raises only PropertyChanged, not the static
        /// action, and it is not serialized.
        /// </summary>
        [ProtoIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Set by DialogExchange.ExtractFalseResponseItem. Like UsageCount, it exists only at
        /// runtime and is lost on save.
        /// </summary>
        [ProtoIgnore]
        public bool IsExtractedFromDialogExchange { get; set; }

        [ProtoIgnore]
        public int UsageCount { get; set; }

        /// <summary>
        /// True when Id or Response is blank.
        /// </summary>
        public bool IsEmpty()
        {
            if (string.IsNullOrWhiteSpace(Id) || string.IsNullOrWhiteSpace(Response))
            {
                return true;
            }
            return false;
        }

        public DialogExchangeItem Copy()
        {
            return (DialogExchangeItem)Clone();
        }

        /// <summary>
        /// Copies content but keeps this item's Id. Reading source.Configuration first applies the
        /// default step to source's object.
        /// </summary>
        public void CopyFrom(DialogExchangeItem source)
        {
            Configuration = source.Configuration.Copy();
            Response = source.Response;
            ResponseTranslation = source.ResponseTranslation;
        }

        public object Clone()
        {
            DialogExchangeItem obj = (DialogExchangeItem)MemberwiseClone();
            // The clone starts without the original's listeners.
            obj.PropertyChanged = null;
            // PropertyChanged is already cleared, so this setter's notification stays away from
            // the original's listeners. Configuration is the only reference member that gets
            // replaced.
            obj.Configuration = Configuration.Copy();  // Deep Copy
            obj.Id = "Cloned:" + obj.Id;
            return obj;
        }

        /// <summary>
        /// Strips one prefix per call: "Cloned:Cloned:7" becomes "Cloned:7". An Id that does not
        /// start with the tag is returned unchanged.
        /// </summary>
        public static string RemoveClonedTagFromId(string id)
        {
            string result = id;
            if (id.StartsWith(CloneTag))
            {
                result = id.Substring(CloneTag.Length + ":".Length);
            }
            return result;
        }

        /// <summary>
        /// Gives the same per-field report as DialogExchange.IsDifferent, limited to Id, Response,
        /// ResponseTranslation and the configuration's Codified text.
        /// </summary>
        public bool IsDifferent(DialogExchangeItem another, out List<string> diffs)
        {
            diffs = new List<string>();
            bool isDifferent = false;

            if (another == null)
            {
                diffs.Add("Object is null");
                return true;
            }

            if (!StringsEqual(Id, another.Id))
            {
                isDifferent = true;
                diffs.Add("|Id|: " + Id + "-> " + another.Id);
            }
            if (!StringsEqual(Response, another.Response))
            {
                isDifferent = true;
                diffs.Add("|Response|: " + Response + "-> " + another.Response);
            }
            if (!StringsEqual(ResponseTranslation, another.ResponseTranslation))
            {
                isDifferent = true;
                diffs.Add("|ResponseTranslation|: " + ResponseTranslation + "-> " + another.ResponseTranslation);
            }
            if (!StringsEqual(Configuration.Codified, another.Configuration.Codified))
            {
                isDifferent = true;
                diffs.Add("|Configuration.Codified|: " + Configuration.Codified + "-> " + another.Configuration.Codified);
            }
            return isDifferent;
        }

        private static bool StringsEqual(string strA, string strB)
        {
            return DialogExchange.StringsEqual(strA, strB);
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
