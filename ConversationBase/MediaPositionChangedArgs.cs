using System;


namespace ConversationBase {
    /// <summary>
    /// Shuttles event arguments to subscribers detailing the media position within the audio track.
    /// </summary>
    public class MediaPositionChangedArgs : EventArgs, System.ICloneable {
    	#region Attributes
        /// <summary>
        /// Gets the new position within the media
        /// </summary>
        public TimeSpan NewPosition { get; private set; }
        #endregion

    	#region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="position">The new media position to report</param>
        public MediaPositionChangedArgs(TimeSpan position) {
            // The position is set only here, so an instance cannot change after it is raised.
            NewPosition = position;
        }
        public object Clone() {
            // A shallow copy is enough because the only field is the TimeSpan value type.
            return this.MemberwiseClone();
        }
    	#endregion
    }
}
