/*
 * Packs a member id and a user name into one Base64 token joined by a colon, and unpacks such a
 * token.
 */
using System;

namespace MembershipModels
{
    public class AccountRequestToken
    {
        #region Constructor

        public AccountRequestToken(string id, string name)
        {
            // Null arguments become empty strings, so both properties start out non-null.
            MemberPressId = id ?? string.Empty;
            UserName = name ?? string.Empty;
        }

        public string MemberPressId { get; set; }
        public string UserName { get; set; }

        #endregion

        #region Methods

        public const string _delimiter = ":";
        public const string AdminRequest = "ADMINREQUEST";

        public static AccountRequestToken FromToken(string token)
        {
            try
            {
                // The decoded text must split into exactly two parts, so a name that contains a
                // colon gives three parts and the method returns null.
                var linear = MembershipCore.Base64Decode(token).Split(new[] { _delimiter }, StringSplitOptions.None);
                if (linear.Length == 2) return new AccountRequestToken(linear[0] ?? string.Empty, linear[1] ?? string.Empty);
            }
            catch (Exception)
            {
                // A failure while decoding or splitting returns null, the same as a token with the
                // wrong shape.
                return null;
            }
            return null;
        }

        public override string ToString()
        {
            return MembershipCore.Base64Encode(MemberPressId + _delimiter + UserName);
        }
        #endregion
    }
}
