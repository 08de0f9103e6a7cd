namespace MembershipServicesClient
{
    using System;

    /// <summary>
    /// Carries the user name and folder name identifying which member profile is requested.
    /// </summary>
    public class AppUserRequestEventArgs : EventArgs
    {
        public string UserName { get; set; }
        public string UniqueFoldername { get; set; }
    }
}
