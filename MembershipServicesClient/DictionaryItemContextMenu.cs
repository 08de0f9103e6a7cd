/*
 * Builds a right-click menu for a text control with three groups of entries: regional tag prefixes
 * inserted at the caret, a keyboard-language toggle that raises KeyboardLanguageToggleRequested,
 * and Cut, Copy and Paste with Ctrl shortcuts. The constructor stores the control before calling
 * CreateMenu, because CreateMenu and CreateMenuItem attach the menu and key bindings to that
 * control. Clear detaches the menu and forgets the control.
 */
namespace MembershipServicesClient
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class DictionaryItemContextMenu
    {
        private Control _control;
        private string _keyboardToggleTooltip;

        public event EventHandler<EventArgs> KeyboardLanguageToggleRequested;

        public DictionaryItemContextMenu(Control control, string keyboardToggleTooltip)
        {
            MenuParent = control;
            _keyboardToggleTooltip = keyboardToggleTooltip;
            CreateMenu();
        }

        public Control MenuParent
        {
            get { return _control; }
            private set { _control = value; }
        }

        public void Clear()
        {
            if (_control != null)
            {
                _control.ContextMenu = null;
                MenuParent = null;
            }
        }

        private void CreateMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            // Each tag string is stored in the item's Tag and inserted exactly as written,
            // trailing space included, by CountryTagInsert_OnClick.
            contextMenu.Items.Add(CreateMenuItem("España", "es: ", CountryTagInsert_OnClick));
            contextMenu.Items.Add(CreateMenuItem("México", "mx: ", CountryTagInsert_OnClick));
            contextMenu.Items.Add(CreateMenuItem("Caribe", "car: ", CountryTagInsert_OnClick));
            contextMenu.Items.Add(CreateMenuItem("Centroamérica", "cam: ", CountryTagInsert_OnClick));
            contextMenu.Items.Add(CreateMenuItem("Latinoamérica", "Lam: ", CountryTagInsert_OnClick));
            contextMenu.Items.Add(CreateMenuItem("Cono Sur", "cos: ", CountryTagInsert_OnClick));
            contextMenu.Items.Add(new Separator());

            // ToggleLanguage_OnClick checks for this "tog: " tag before it raises the event.
            var menuItem = CreateMenuItem("Toggle Keyboard Language", "tog: ", ToggleLanguage_OnClick);
            menuItem.ToolTip = _keyboardToggleTooltip;
            contextMenu.Items.Add(menuItem);
            contextMenu.Items.Add(new Separator());

            // The clipboard items get no tag, and the gesture arguments bind the matching
            // ApplicationCommands command on the control.
            contextMenu.Items.Add(CreateMenuItem("Cut", null, Cut_OnClick, ApplicationCommands.Cut, Key.X, ModifierKeys.Control));
            contextMenu.Items.Add(CreateMenuItem("Copy", null, Copy_OnClick, ApplicationCommands.Copy, Key.C, ModifierKeys.Control));
            contextMenu.Items.Add(CreateMenuItem("Paste", null, Paste_OnClick, ApplicationCommands.Paste, Key.V, ModifierKeys.Control));

            _control.ContextMenu = contextMenu;
        }

        private MenuItem CreateMenuItem(string header, string tag, RoutedEventHandler handler, ICommand command = null, Key key = Key.None, ModifierKeys modifier = ModifierKeys.None)
        {
            MenuItem item = new MenuItem();
            item.Header = header;
            item.Tag = tag;
            item.Click += handler;

            // Only items given a key get a binding and shortcut text, so tagged entries respond
            // only to clicks.
            if (key != Key.None)
            {
                KeyBinding keyBinding = new KeyBinding(command, key, modifier);
                // For Key.X with Control, this shows "Ctrl+X".
                item.InputGestureText = GetGestureString(key, modifier);
                _control.InputBindings.Add(keyBinding);
            }

            return item;
        }

        private void CountryTagInsert_OnClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            // The menu's PlacementTarget is the element the menu was opened on, and the click is
            // ignored when that element is not a TextBox.
            var textBox = (((ContextMenu)menuItem?.Parent)?.PlacementTarget as TextBox);
            if (textBox != null)
            {
                string tag = menuItem.Tag.ToString();
                if (tag != null)
                {
                    int caret = textBox.CaretIndex;
                    // Inserts at CaretIndex, so inserting "mx: " into "abc" with the caret at 2
                    // gives "abmx: c".
                    textBox.Text = textBox.Text.Insert(caret, tag);
                    if (textBox.Text.Length > 0)
                    {
                        // Places the caret after the inserted tag; for "es: " inserted into "abc"
                        // at 0, that is 4.
                        textBox.SelectionStart = caret + tag.Length;
                    }
                }
            }
        }

        private static string GetGestureString(Key key, ModifierKeys modifier)
        {
            string gestureString = string.Empty;

            // Only the Control modifier is written out, and any other modifier is left out of the
            // text.
            if ((modifier & ModifierKeys.Control) == ModifierKeys.Control)
                gestureString += "Ctrl+";

            gestureString += key.ToString();
            return gestureString;
        }

        private void ToggleLanguage_OnClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            var textBox = (((ContextMenu)menuItem?.Parent)?.PlacementTarget as TextBox);
            if (textBox != null)
            {
                var tag = menuItem.Tag.ToString();
                if (tag.Contains("tog:"))
                {
                    KeyboardLanguageToggleRequested?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// The clipboard handlers act on the control passed to the constructor, not on the
        /// placement target. They do nothing after Clear or when that control is not a TextBox.
        /// </summary>
        private void Cut_OnClick(object sender, RoutedEventArgs e)
        {
            if (_control != null)
            {
                var textBox = _control as TextBox;
                textBox?.Cut();
            }
        }

        private void Copy_OnClick(object sender, RoutedEventArgs e)
        {
            if (_control != null)
            {
                var textBox = _control as TextBox;
                textBox?.Copy();
            }
        }

        private void Paste_OnClick(object sender, RoutedEventArgs e)
        {
            if (_control != null)
            {
                var textBox = _control as TextBox;
                textBox?.Paste();
            }
        }
    }
}
