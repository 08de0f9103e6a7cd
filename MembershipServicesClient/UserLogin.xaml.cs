/*
 * Drives a login dialog in which the person either picks a local user who is already registered,
 * or enters a user name and a 9- or 11-character connection key to register. The OK handler first
 * waits for Internet connectivity and offers Offline Mode. It then calls one of the delegates
 * passed to the constructor to create, re-register or validate the user. Success stores
 * SelectedUser and sets DialogResult to true, which closes the dialog. Input handlers keep the OK
 * button's state in step with the fields, and Ctrl+Shift shortcuts open a read-only admin login or
 * remove a local user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MessageWindow;
using IxriRel;

namespace MembershipServicesClient
{
  public partial class UserLogin : Window
  {
    /// <summary>
    /// Registration and validation are done by the supplied delegates. The users list becomes the
    /// list box's item source, and later lookups and removals read it back from Users.Items.
    /// </summary>
    public UserLogin(List<AppUser> users, Func<string, string, Task<AppUser>> createNewUser, Func<AppUser, string, Task<AppUser>> reregisterExistingUser, Func<AppUser, Task<AppUser>> validateUser, 
      Func<AppUser,string, Task<AppUser>> validateReadOnlyUser)
    {
      InitializeComponent();
      _createNewUser = createNewUser;
      _validateUser = validateUser;
      _validateReadOnlyUser = validateReadOnlyUser;
      _reregisterExistingUser = reregisterExistingUser;
      Users.ItemsSource = users;
    }

    public event EventHandler<EventArgs> UserRequestedHelp;
    public event EventHandler<AppUserRequestEventArgs> UserRequestedRemovalOfUser;
    public AppUser SelectedUser {get;private set;}
    /// <summary>
    /// Set to true only on the create or re-register path, never after validating an existing user.
    /// </summary>
    public bool NewUserRegistered {get;private set;}
    Func<String, String, Task<AppUser>> _createNewUser;
    Func<AppUser, string, Task<AppUser>> _reregisterExistingUser;
    Func<AppUser, Task<AppUser>> _validateUser;
    Func<AppUser,string, Task<AppUser>> _validateReadOnlyUser;
    /// <summary>
    /// Set at the end of Window_Loaded. Until then ButtonOK_OnClick returns at once, and this also
    /// covers logins triggered by a click on a list item.
    /// </summary>
    bool _initialized;

    /// <summary>
    /// Any result other than Cancel or Yes, including No, is reported as No.
    /// </summary>
    private MessageBoxResult DoesUserWantToKeepTryingToConnect()
    {
      List<KeyValuePair<MessageBoxResult, string>> buttons = new List<KeyValuePair<MessageBoxResult, string>>();
      buttons.Add(new KeyValuePair<MessageBoxResult, string>(MessageBoxResult.Yes, "Yes, keep trying"));
      buttons.Add(new KeyValuePair<MessageBoxResult, string>(MessageBoxResult.No, "No, change to Offline Mode"));
      buttons.Add(new KeyValuePair<MessageBoxResult, string>(MessageBoxResult.Cancel, "Cancel"));
      var result = MessageBoxPlus.Show("Unable to connect to the Internet. Do you want to keep trying?", "Connect to the Internet", buttons, this);
      switch (result)
      {
        case MessageBoxResult.Cancel: return MessageBoxResult.Cancel;
        case MessageBoxResult.Yes: return MessageBoxResult.Yes;
        case MessageBoxResult.No:
          break;
      }
      return MessageBoxResult.No;
    }
    
    /// <summary>
    /// Polls connectivity with up to 15 checks. After each failed check the count goes up, and the
    /// 3-second delay runs only while the count is below 14, so a steady failure costs 13 delays,
    /// about 39 seconds. The user is asked once, after the third failure.
    /// </summary>
    async void ButtonOK_OnClick(object sender, RoutedEventArgs e)
    {
      if (!_initialized) return;
      try
      {
        Mouse.OverrideCursor = Cursors.Wait;

        int count = 0;
        int numberOfAttempts = 14;
        int three_seconds = 3000;
        bool available = false;
        while (count <= numberOfAttempts)
        {
          available = ServiceClient.IsInternetConnectivityAvailable;
          if (available)
          {
            break;
          }
          count++;
          if(count == 3)
          {
            var result = DoesUserWantToKeepTryingToConnect();
            switch(result)
            {
              case MessageBoxResult.Cancel:
                Mouse.OverrideCursor = null;
                SpPleaseWait.Visibility = Visibility.Hidden;
                DialogResult = false;
                return;
              case MessageBoxResult.No:
                // Pushes the count past the limit so the loop ends and the delay is skipped; the
                // warning below then still appears because available stays false.
                count = (numberOfAttempts + 1);
                MembershipHelpers.OfflineMode = true;
                break;
              case MessageBoxResult.Yes:
                break;
            }
            
          }
          if (count < numberOfAttempts)
          {
            await Task.Delay(three_seconds);
          } 
        }
        if (! available)
        {
          MembershipHelpers.OfflineMode = true;
          MessageBox.Show("Unable to connect to the Internet; you are now running in Offline Mode; some functionality may not be available.", "Unable to Connect to Internet", MessageBoxButton.OK, MessageBoxImage.Warning);  
        }
       
        
        // The wait indicator and a locked UI stay in place across the awaited delegate calls
        // below.
        SpPleaseWait.Visibility = Visibility.Visible;

        EnableUI(false);
        // An acceptable key takes priority over a selected user. Selecting a user clears the key,
        // but typing a key doesn't clear the selection.
        if (IsAcceptableConnectionKeyFormat(TbTemporaryKey.Text))
        {
          // A 9-digit key is normalised to dashed form, so "123456789" becomes "123-456-789". An
          // 11-character key is passed on as typed.
          if (TbTemporaryKey.Text.Length == 9)
          {
            string str = TbTemporaryKey.Text;
            TbTemporaryKey.Text = str.Substring(0, 3) + "-" + str.Substring(3, 3) + "-" + str.Substring(6, 3);
          }
          // The name match ignores case, so re-registration is offered for a name that differs
          // from a listed one only in capitals. Answering No restores the UI and keeps the dialog
          // open.
          AppUser existingAppUser = NameToRegisterIsAlreadyLocallyRegistered(TbUserName.Text);
          AppUser appUser;
          if(existingAppUser != null)
          {
            var result = MessageBox.Show("The User Name you want to Register ('" + TbUserName.Text + "') is already Registered on this computer. Do you want to Re-register this user now?", "Re-register User?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if(MessageBoxResult.Yes == result)
            {
              appUser = await _reregisterExistingUser(existingAppUser, TbTemporaryKey.Text);
            }
            else
            {
              EnableUI(true);
              SpPleaseWait.Visibility = Visibility.Hidden;
              Mouse.OverrideCursor = null;
              return;
            }
          }
          else
          {
            appUser = await _createNewUser(TbUserName.Text, TbTemporaryKey.Text);
          }
        
          SelectedUser = appUser;
          NewUserRegistered = true;

          Mouse.OverrideCursor = null;
          SpPleaseWait.Visibility = Visibility.Hidden;
          // Setting DialogResult on a window shown with ShowDialog closes it and makes ShowDialog
          // return true.
          DialogResult = true;
          
        }
        else if (Users.SelectedItem != null)
        {
          var user = Users.SelectedItem as AppUser;
          var possibleUser = await _validateUser(user);
          // A null from the validator keeps the dialog open so another user can be picked.
          if (possibleUser == null)
          {
            EnableUI(true);
            Mouse.OverrideCursor = null;
            SpPleaseWait.Visibility = Visibility.Hidden;
            return;
          }
          Mouse.OverrideCursor = null;
          SelectedUser = possibleUser;
          DialogResult = true;
        }
        else
        {
          EnableUI(true);
          Mouse.OverrideCursor = null;
          SpPleaseWait.Visibility = Visibility.Hidden;
        }
      }
      catch (Exception ex)
      {
        // DialogResult is left unset here, so closing makes ShowDialog return false.
        ConversationLogger.LogError(ex);
        Close();
      }
    }

    /// <summary>
    /// Expects the text "name,credentials,machineid". Exactly three comma-separated parts are
    /// required, and anything else, or a cancelled box, yields null. The middle part goes both into
    /// the user built here and to the validator.
    /// </summary>
    async Task<AppUser> GetReadOnlyAppUserForAdmin()
    {
      InputBox mw = new InputBox("Enter a User name,password and machineid, delimited with commas:", "", this, "Open User For Read Only Access");
      mw.Owner = this;
      mw.ShowDialog();
      if (mw.InputValue == null) { return null;}
      var creds = mw.InputValue.Split(',');
      if (creds.Length == 3)
      {
        AppUser user = CreateReadonlyMemberUser(creds[0], creds[1], creds[2]);
        var validatedUser = await _validateReadOnlyUser(user,creds[1]);
        return validatedUser;
      }
      return null;
    }

    /// <summary>
    /// Builds a user record only in memory. The folder name gets an RO_ prefix, so "guest" becomes
    /// "RO_guest", and the whole credentials string is kept in Message.
    /// </summary>
    AppUser CreateReadonlyMemberUser(string userName, string credentials, string machineId)
    {
      string email = string.Empty;
      string pswd = string.Empty;
      var ix = credentials.IndexOf(":");
      if (ix >= 0)
      {
        email = credentials.Substring(0, ix);
        pswd = credentials.Substring(ix + 1);
      }
      AppUser user = new AppUser
                       {
                         Privileges = "2",
                         UserName = userName,
                         UniqueFolderName = @"RO_" + userName,
                         IsValid = true,
                         ReadOnlyMode = true,
                         MachineId = machineId,
                         Message = credentials
                       };
      return user;
    }

    /// <summary>
    /// Accepts only lengths 9 and 11 made up of digits and dashes, with a dash allowed anywhere.
    /// "123-456-789" passes, and the 10-character "12-3456789" fails.
    /// </summary>
    bool IsAcceptableConnectionKeyFormat(string s)
    {
      if(s.Length == 9 || s.Length == 11)
      {
        return Array.TrueForAll(s.ToCharArray(), c => char.IsDigit(c) || c == '-');
      }
      return false;
    }

    /// <summary>
    /// Returns the first listed AppUser whose name matches without regard to case, or null when
    /// none does. Items that are not AppUser are skipped.
    /// </summary>
    AppUser NameToRegisterIsAlreadyLocallyRegistered(string name)
    {
      foreach (object obj in Users.Items)
      {
        var au = obj as AppUser;
        if (au != null)
        {
          if (au.UserName.ToLower().Equals(name.ToLower()))
          {
            return au;
          }
        }
      }
      
      return null;
      
    }

    void EnableUI(bool value)
    {
      ButtonOK.IsEnabled = value;
      ButtonCancel.IsEnabled = value;
      TbTemporaryKey.IsEnabled = value;
      TbUserName.IsEnabled = value;
    }

    void EnableOKButton(){

      // The user name field alone never enables OK; a selection or an acceptable key is needed.
      ButtonOK.IsEnabled = (Users.SelectedItem != null) || IsAcceptableConnectionKeyFormat(TbTemporaryKey.Text);
    }
    
    void Users_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Clearing the key makes ButtonOK_OnClick take the selected-user path.
      TbTemporaryKey.Text = string.Empty;
      EnableOKButton();
    }

    void Hyperlink_OnRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
      if(UserRequestedHelp != null) UserRequestedHelp(this, new EventArgs());
    }

    void TryToLogin()
    {
      ButtonOK_OnClick(this, new RoutedEventArgs());
    }

    void ListItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      ListBoxItem lbi = sender as ListBoxItem;
      if (lbi != null)
      {
        // A click on an item that is already selected counts as a request to log in. It is queued
        // at Background priority so the current mouse input finishes first.
        if (lbi.IsSelected)
        {
          if ((ButtonOK.IsEnabled))
          {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(TryToLogin));
          }
        }
      }
    }

    void TbUserName_TextChanged(object sender, TextChangedEventArgs e)
    {
      EnableOKButton();
    }

    void TbTemporaryKey_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Re-evaluates only when the key becomes acceptable, so editing the key into an unacceptable
      // form leaves the button as it was.
      if (IsAcceptableConnectionKeyFormat(TbTemporaryKey.Text))
      {
        EnableOKButton();
      }
    }

    void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Clears the wait cursor that ButtonOK_OnClick may have set, in case the window closes
      // during a wait.
      Mouse.OverrideCursor = null;
    }

    /// <summary>
    /// Rebuilds the list without entries whose name and folder both match exactly, case included.
    /// Setting ItemsSource to null first forces the list box to rebind to the new list.
    /// </summary>
    void RemoveUserFromList(AppUser appUser)
    {
      Users.SelectedItem = null;
      List<AppUser> list = new List<AppUser>();
      for(int i=0;i<Users.Items.Count;i++)
      {
        AppUser au = Users.Items[i] as AppUser;
        if(au != null)
        {
          if(au.UserName.Equals(appUser.UserName) && au.UniqueFolderName.Equals(appUser.UniqueFolderName))
          {
            continue;
          }
          else
          {
            list.Add(au);
          }
        }
      }
      Users.ItemsSource = null;
      Users.ItemsSource = list;
    }


    async void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // For Ctrl+Shift+Q, a listed user whose name hashes to a fixed constant opens the read-only
      // prompt. The first validated read-only user closes the dialog with that user selected.
      if (e.Key == Key.Q && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift))
       == (ModifierKeys.Control | ModifierKeys.Shift))
      {
        if(Users.Items != null)
        {
          foreach(AppUser appUser in Users.Items)
          {
            if(appUser != null)
            {
              int hash = GetStableHashCode(appUser.UserName);
              if(hash == -2047301045)
              {
                var roAppUser = await GetReadOnlyAppUserForAdmin();
                if (roAppUser != null)
                {
                  this.SelectedUser = roAppUser;
                  this.DialogResult = true;
                  return;
                }
              }
            }
          }
        }
      }

      // For Ctrl+Shift+R, after confirmation the selected user is removed from the list first, and
      // then UserRequestedRemovalOfUser is raised with the name and folder.
      if (e.Key == Key.R && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift))
       == (ModifierKeys.Control | ModifierKeys.Shift))
      {
        bool thereIsASelectedItem = Users.SelectedItem != null;
        if(thereIsASelectedItem)
        {
          var user = Users.SelectedItem as AppUser;
          if(user != null)
          {
            var result = MessageBox.Show("Are you sure you want to Remove the local Account for '" + user.UserName + "' (" + user.UniqueFolderName +")? This will not affect the user's Online Account, it will just remove local data.", "Remove Local User Acccount?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if(MessageBoxResult.Yes == result)
            {
              RemoveUserFromList(user);
              AppUserRequestEventArgs args = new AppUserRequestEventArgs
              {
                UserName = user.UserName,
                UniqueFoldername = user.UniqueFolderName
              };
              UserRequestedRemovalOfUser(this, args);
              Users.Items.Refresh();
            }
          }
        }
      }
    }

    /// <summary>
    /// Depends only on the characters, so a name gives the same number on every run. Two
    /// accumulators start at 5381 and apply hash*33 XOR char. Even-indexed characters feed hash1
    /// and odd-indexed ones feed hash2, and a NUL ends the loop. For "ab", hash1 becomes 177604 and
    /// hash2 becomes 177607 before they are combined, and the arithmetic wraps on overflow in an
    /// unchecked context.
    /// </summary>
    private static int GetStableHashCode(string str)
    {
      int hash1 = 5381;
      int hash2 = hash1;

      for (int i = 0; i < str.Length && str[i] != '\0'; i += 2)
      {
        hash1 = ((hash1 << 5) + hash1) ^ str[i];
        if (i == str.Length - 1 || str[i + 1] == '\0')
          break;
        hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
      }

      return hash1 + (hash2 * 1566083941);
    }

    void CreateUserShowDetail(object sender, MouseButtonEventArgs e)
    {
      StackPanelCreateDetail.Visibility = Visibility.Visible;
      StackPanelCreate.Visibility = Visibility.Hidden;
    }

    void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // With zero or one listed user, the registration detail panel opens right away.
      if (this.Users.Items.Count < 2)
      {
        CreateUserShowDetail(this, null);
      }
      // Set last so that OK can act only after loading has finished.
      _initialized = true;
    }
  }
}
