using System;

namespace MembershipServicesClient
{
  /// <summary>
  /// These values choose how long an application name is shown.
  /// </summary>
  public enum AppNameVersion
  {
    Long,
    Medium,
    Short,
    Default,
    Full
  }
  /// <summary>
  /// Carries the user name and folder name identifying which member profile is requested.
  /// EventArg class which allows the subscribed event clients to pass a User's credentials to the 
  /// ServiceClient class via an OnUserRequestDataEvent.
  /// </summary>
  public class AppUserRequestEventArgs : EventArgs
  {
    /// <summary>
    /// Only needed to register a non-guest user.
    /// </summary>
    public string ConnectionKey { get; set; }
    public string UserName { get; set; }

    /// <summary>
    /// Must be provided if this user name is NOT .guest (i.e., not a guest user)
    /// </summary>
    public string UniqueFoldername { get; set; }

  }
}
