/*
 * Holds one script-player setting that pairs a script character with a voice, serialized with
 * protobuf and observable by bound views. Each of the three setters stores its value, raises
 * PropertyChanged for that property on this instance, and then calls the static
 * PropertyValueChanged action if one is assigned. Because that action is static, a single handler
 * hears changes from every instance. Foreground has no ProtoMember tag, so it is not serialized.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using ProtoBuf;

namespace MembershipModels.CreativeJournal
{
    [ProtoContract]
    public class ScriptPlayerSetting : INotifyPropertyChanged
    {
        private string _scriptCharacter;

        private string _voiceId;

        private bool _useMembersVoice;

        [ProtoMember(1770)]
        public string ScriptCharacter
        {
            get { return _scriptCharacter; }
            set
            {
                _scriptCharacter = value;
                RaisePropertyChanged("ScriptCharacter");

                // Notification fires on every assignment, even when the new value equals the old
                // one.
                if (PropertyValueChanged != null)
                {
                    PropertyValueChanged();
                }
            }
        }

        [ProtoMember(1771)]
        public string VoiceId
        {
            get { return _voiceId; }
            set
            {
                _voiceId = value;
                RaisePropertyChanged("VoiceId");

                if (PropertyValueChanged != null)
                {
                    PropertyValueChanged();
                }
            }
        }
        [ProtoMember(1772)]
        public bool UseMembersVoice
        {
            get { return _useMembersVoice; }
            set
            {
                _useMembersVoice = value;
                RaisePropertyChanged("UseMembersVoice");

                if (PropertyValueChanged != null)
                {
                    PropertyValueChanged();
                }
            }
        }

        public bool IsDefined()
        {
            // Example: character "Ana" with an empty VoiceId is defined only when UseMembersVoice
            // is true; a blank character is never defined.
            if (string.IsNullOrWhiteSpace(ScriptCharacter) || (string.IsNullOrWhiteSpace(VoiceId) && !UseMembersVoice))
            {
                return false;
            }
            return true;
        }

        public Brush Foreground { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by all instances, so assigning it replaces any earlier handler rather than adding
        /// one.
        /// </summary>
        public static Action PropertyValueChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
