using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ConversationBase {
    /// <summary>
    /// Stores and manages key mappings for controlling actions in the voice of the practice speaker.
    /// </summary>
    public class KeyShortcutRegistry {
        private Dictionary<KeyShortcutAction, KeyGesture> _registeredShortcuts;

        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        public KeyShortcutRegistry() {
            _registeredShortcuts = new Dictionary<KeyShortcutAction, KeyGesture>();
            SetDefaultValues();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the key gesture to perform a particular action.
        /// <param name="action">The managed action to get the key gesture for.</param>
        /// <return>The key gesture that performs the action.</return>
        /// </summary>
        public KeyGesture GetKeyGesture(KeyShortcutAction action) {
            if (_registeredShortcuts.ContainsKey(action)) {
                return _registeredShortcuts[action];
            }

            // A null return means the action has no binding, and FindMatchingAction skips such
            // actions.
            return null;
        }

        /// <summary>
        /// Gets the displayable text of a key gesture (if assigned.)
        /// <param name="action">The managed action to get the key gesture for.</param>
        /// <return>The displayable key gesture's text, or empty if it doesn't exist.</return>
        /// </summary>
        public string GetDisplayString(KeyShortcutAction action) {
            string result = string.Empty;
            if (_registeredShortcuts.ContainsKey(action)) {
                result = _registeredShortcuts[action].DisplayString;
            }

            return result;
        }

        /// <summary>
        /// Sets the key gesture to perform a particular action.
        /// <param name="action">The managed action to set a key gesture for.</param>
        /// <param name="gesture">The key gesture that performs the action.</param>
        /// </summary>
        public void SetKeyGesture(KeyShortcutAction action, KeyGesture gesture) {
            if (!_registeredShortcuts.ContainsKey(action)) {
                _registeredShortcuts.Add(action, gesture);
            }
            else {
                // Assigning a gesture replaces any earlier binding for that action; the other
                // actions are not checked for a clash.
                _registeredShortcuts[action] = gesture;
            }
        }

        /// <summary>
        /// Scans known gestures to find one matching the incoming key event.
        /// <param name="e">The event data to match a gesture against.</param>
        /// <return>The matching action or None if not matching gesture is found.</return>
        /// </summary>
        public KeyShortcutAction FindMatchingAction(KeyEventArgs e) {
            // Actions are tried in enum declaration order, and the first match wins if two actions
            // share a gesture.
            foreach (KeyShortcutAction action in Enum.GetValues(typeof(KeyShortcutAction))) {
                KeyGesture gesture = GetKeyGesture(action);
                if (gesture != null) {
                    // Modifiers must match exactly, so Ctrl+Shift+S triggers AudioPlaySlower and
                    // not AudioStop (Ctrl+S).
                    // With Alt held WPF reports Key.System and the real key in SystemKey.
                    if ((e.Key == Key.System ? e.SystemKey : e.Key) == gesture.Key && e.KeyboardDevice.Modifiers == gesture.Modifiers) {
                        return action;
                    }
                }
            }

            return KeyShortcutAction.None;
        }
        
        #endregion

        #region Private routines

        /// <summary>
        /// Sets the default key bindings.
        /// </summary>
        private void SetDefaultValues() {
            ModifierKeys ctrlshiftmier = ModifierKeys.Control | ModifierKeys.Shift;

            // Display strings are passed in explicitly, so they must be kept in step with the Key
            // and modifier values by hand.
            _registeredShortcuts.Add(KeyShortcutAction.AudioPlayPause, new KeyGesture(Key.F5, ModifierKeys.None, "<F5>"));
            _registeredShortcuts.Add(KeyShortcutAction.AudioStop, new KeyGesture(Key.S, ModifierKeys.Control, "<Ctrl> + S"));

            _registeredShortcuts.Add(KeyShortcutAction.AudioJumpForwardSmall, new KeyGesture(Key.Right, ModifierKeys.Shift, "<Shift><Right-Arrow>"));
            _registeredShortcuts.Add(KeyShortcutAction.AudioJumpForwardLarge, new KeyGesture(Key.Right, ModifierKeys.Alt, "<Alt><Right-Arrow>"));
            _registeredShortcuts.Add(KeyShortcutAction.AudioJumpBackSmall, new KeyGesture(Key.Left, ModifierKeys.Shift, "<Shift><Left-Arrow>"));
            _registeredShortcuts.Add(KeyShortcutAction.AudioJumpBackLarge, new KeyGesture(Key.Left, ModifierKeys.Alt, "<Alt><Left-Arrow>"));

            _registeredShortcuts.Add(KeyShortcutAction.AudioVolumeUp, new KeyGesture(Key.Up, ModifierKeys.Control, "<Ctrl><Up-Arrow>"));
            _registeredShortcuts.Add(KeyShortcutAction.AudioVolumeDown, new KeyGesture(Key.Down, ModifierKeys.Control, "<Ctrl><Down-Arrow>"));
            // Ctrl+Shift+S (slower) and Ctrl+S (stop) are distinct only because modifiers are
            // compared exactly.
            _registeredShortcuts.Add(KeyShortcutAction.AudioPlayFaster, new KeyGesture(Key.G, ctrlshiftmier, "<Ctrl><Shift> + G"));
            _registeredShortcuts.Add(KeyShortcutAction.AudioPlaySlower, new KeyGesture(Key.S, ctrlshiftmier, "<Ctrl><Shift> + S"));
            _registeredShortcuts.Add(KeyShortcutAction.AudioMute, new KeyGesture(Key.F11, ModifierKeys.None, "<F11>"));

            _registeredShortcuts.Add(KeyShortcutAction.TextFind, new KeyGesture(Key.F, ModifierKeys.Control, "<Ctrl> + F"));
            _registeredShortcuts.Add(KeyShortcutAction.TextFindNext, new KeyGesture(Key.F3, ModifierKeys.None, "<F3>"));

            _registeredShortcuts.Add(KeyShortcutAction.GotoNextBookmark, new KeyGesture(Key.B, ModifierKeys.Control, "<Ctrl> + B"));
            // The bookmark pair shares Key.B and is told apart by the Shift modifier alone.
            _registeredShortcuts.Add(KeyShortcutAction.GotoPreviousBookmark, new KeyGesture(Key.B, ctrlshiftmier, "<Ctrl><Shift> + B"));
        }
        #endregion
    }
}
