/*
 * Turns a user name and folder name into a machine-bound identifier and keeps a list of registered
 * users on disk. Both are protected with Windows DPAPI at LocalMachine scope using the shared
 * _entropy value, so the data can only be decrypted on the machine that wrote it. CreateMachineId
 * encrypts "user,folder" and appends "*" plus the computer name; ParseMachineId reverses that, and
 * ValidateMachineIdIsLocal succeeds whenever that reversal succeeds. The user list goes from
 * StoreRegisteredUserName or RemoveRegisteredUserNameFromStore through PersistUserNames and
 * SaveEncryptedUserNames into the users file. It comes back through GetEncryptedUserNames and
 * RetrieveRegisteredUserNames, and each change re-reads the whole file and rewrites it in full.
 */
using IxriRel;
using Newtonsoft.Json.Bson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;



namespace MembershipServicesClient
{
    public class MachineIdentifier
    {

        public MachineIdentifier() { }


        /// <summary>
        /// Passed as DPAPI's optional entropy on every Protect and Unprotect here; data protected
        /// with one value cannot be unprotected with another, so changing it makes existing machine
        /// ids and the users file unreadable.
        /// </summary>
        private static string _entropy = "ENTROPY_PLACEHOLDER";
        /// <summary>
        /// Separates user name from folder name inside a machine id, and separates whole user
        /// entries in the users file.
        /// </summary>
        private const string _delimiter = ",";
        /// <summary>
        /// Separates a user's name from their folder name inside one users-file entry.
        /// </summary>
        private const string _kvpDelimiter = "|";
        /// <summary>
        /// Separates the Base64 ciphertext from the computer name; the Base64 alphabet has no '*',
        /// so the first split piece is always the whole ciphertext.
        /// </summary>
        private const string _computerNameDelimiter = "*";

        /// <summary>
        /// Set by RetrieveRegisteredUserNames when the users file cannot be decoded or decrypted;
        /// nothing here resets it on success, so it can still hold an earlier failure.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Creates a machine Id from the user name, the user's folder name and the machine's computer name
        /// </summary>
        /// <remarks>Using DPAPI</remarks>
        public static string CreateMachineId(string userName, string userFolderName)
        {
            try
            {
                // Example: userName "ann" and userFolderName "f1" give "ann,f1"; ParseMachineId
                // takes the first two comma-separated pieces, so a comma inside either value
                // shifts what comes back.
                string data = userName + "," + userFolderName;
                byte[] entropyBytes = Encoding.UTF8.GetBytes(_entropy);
                // LocalMachine scope lets any account on this computer decrypt the result, but no
                // other computer.
                byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), entropyBytes, DataProtectionScope.LocalMachine);

                var logConfig = new ConversationLogConfig();
                var machineName = logConfig.MachineName;
                // Result shape is the Base64 ciphertext, then '*', then the computer name from
                // ConversationLogConfig, e.g. "<base64>*PC01".
                string machineId = Convert.ToBase64String(encrypted) + _computerNameDelimiter + machineName;
                return machineId;
            }
            catch (Exception ex)
            {
                ConversationLogger.LogError(ex);
            }

            // Reached only after an exception; this fallback holds no valid Base64 ciphertext, so
            // ParseMachineId returns false for it.
            return "UNABLE_TO_CREATE_MACHINE_ID-" + userName;
        }

        /// <summary>
        /// Succeeds exactly when ParseMachineId can split and decrypt the id on this machine; on
        /// failure message carries the text to show the user.
        /// </summary>
        public static bool ValidateMachineIdIsLocal(string machineId,  out string message)
        {
            message = string.Empty;
            string userName = string.Empty;
            string userFolderName = string.Empty;
            string computerName = string.Empty;


            var parsed = ParseMachineId(machineId, out userName, out userFolderName, out  computerName);

            if (parsed)
            {
                return true; // currently accepts all parameters
            }

            message = "This account is not properly Registered for this computer; contact Customer Support if this problem continues.";
            return false;
        }

        /// <summary>
        /// Same DPAPI protection as the machine id, without the computer-name suffix; on failure it
        /// returns a marker prefix followed by s, which UnprotectString cannot decode because '_'
        /// and '-' are not Base64 characters.
        /// </summary>
        public static string ProtectString(string s)
        {
            try
            {

                byte[] entropyBytes = Encoding.UTF8.GetBytes(_entropy);
                byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(s), entropyBytes, DataProtectionScope.LocalMachine);

                string encryptedHash = Convert.ToBase64String(encrypted);
                return encryptedHash;

            }
            catch (Exception ex)
            {
                ConversationLogger.LogError(ex);
            }

            return "UNABLE_TO_ENCRYPT-" + s;


        }

        /// <summary>
        /// Inverse of ProtectString. Nothing is caught here: input that is not Base64 throws
        /// FormatException, and data protected on another machine or with other entropy throws
        /// CryptographicException to the caller.
        /// </summary>
        public static string UnprotectString(string s)
        {

            byte[] data = Convert.FromBase64String(s);
            byte[] decrypted = ProtectedData.Unprotect(data, Encoding.UTF8.GetBytes(_entropy), DataProtectionScope.LocalMachine);
            string unEncryptedData = Encoding.UTF8.GetString(decrypted);
            return unEncryptedData;


        }


        /// <summary>
        /// Reverses CreateMachineId. Any failure is caught and returns false: a null id, fewer than
        /// two '*' pieces, invalid Base64, a failed decryption or fewer than two comma pieces. The
        /// out values keep whatever was assigned before the failure, so computerName may already be
        /// set.
        /// </summary>
        public static bool ParseMachineId(string machineId, out string userName, out string userFoldername, out string computerName)
        {

            userName = string.Empty;
            userFoldername = string.Empty;
            computerName = string.Empty;

            try
            {

                // RemoveEmptyEntries means an id with an empty computer name yields one piece and
                // fails at mid[1]; a computer name containing '*' is cut at its first '*'.
                string[] mid =  machineId.Split(new string[] { _computerNameDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                computerName = mid[1];
                string machineIdBase = mid[0]; // encrypted idbase

                byte[] data = Convert.FromBase64String(machineIdBase);
                byte[] decrypted = ProtectedData.Unprotect(data, Encoding.UTF8.GetBytes(_entropy), DataProtectionScope.LocalMachine);
                string unEncryptedData = Encoding.UTF8.GetString(decrypted);
                string[] parsed = unEncryptedData.Split(new string[] { _delimiter }, StringSplitOptions.RemoveEmptyEntries);

                userName = parsed[0];
                userFoldername = parsed[1];

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            

        }

        /// <summary>
        /// Only the first entry whose name matches is considered: if uniqueFoldername is given and
        /// differs for that entry, the loop still stops and nothing is removed. The file is
        /// rewritten only when an entry was removed.
        /// </summary>
        public bool RemoveRegisteredUserNameFromStore(string name, string uniqueFoldername = null)
        {
            bool ableToRemove = false;

            var existingUsers = this.RetrieveRegisteredUserNames();
            for (int i = 0; i < existingUsers.Count ; i++)
            {
                var u = existingUsers[i];
                // The argument is trimmed but stored names are compared as they are.
                if (u.UserName.Equals(name.Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    if (uniqueFoldername == null || u.UniqueFolderName.Equals(uniqueFoldername, StringComparison.InvariantCultureIgnoreCase))
                    {
                        existingUsers.RemoveAt(i);
                        ableToRemove = true;

                    }
                    break;
                }



                
            }

            if (ableToRemove)
            {
                // do the save
                this.PersistUserNames(existingUsers);

            }




            return ableToRemove;

        }

        /// <summary>
        /// Registers name with guidFolderName, replacing any entry whose name matches the trimmed
        /// argument ignoring case, so names added this way appear once. The new entry keeps name
        /// untrimmed and goes to the end of the list.
        /// </summary>
        public void StoreRegisteredUserName(string name, string guidFolderName)
        {
            var existingUsers = this.RetrieveRegisteredUserNames();
            var previousUserName = string.Empty;
            foreach (var u in existingUsers)
            {

                if (u.UserName.Equals(name.Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    previousUserName = u.UserName;
                    break;
                }
            }

            if (!string.IsNullOrWhiteSpace(previousUserName))
            {
                // Removal persists the file itself, so the list is read back from disk rather than
                // edited in memory; no folder filter is passed, so the matched entry goes whatever
                // its folder.
                this.RemoveRegisteredUserNameFromStore(previousUserName);
                existingUsers = RetrieveRegisteredUserNames();

            }

            existingUsers.Add(new AppUser { UserName = name, UniqueFolderName = guidFolderName });



            PersistUserNames(existingUsers);


        }

        private void PersistUserNames(List<AppUser> existingUsers)
        {
            string tmp = string.Empty;
            foreach (var u in existingUsers)
            {
                // Example: users ann/f1 and bob/f2 serialize to "ann|f1,bob|f2,"; the trailing
                // comma is dropped again by RemoveEmptyEntries when reading.
                tmp += u.UserName + _kvpDelimiter + u.UniqueFolderName + _delimiter;
            }
            byte[] entropyBytes = Encoding.UTF8.GetBytes(_entropy);
            byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(tmp), entropyBytes, DataProtectionScope.LocalMachine);


            // Store the encrypted value in the users file
            string encryptedHash = Convert.ToBase64String(encrypted);
            SaveEncryptedUserNames(encryptedHash);

        }

        /// <summary>
        /// Built fresh on each call and never written to the users file.
        /// </summary>
        public static AppUser GetGuestUser()
        {

            AppUser guestUser = new AppUser { Privileges = "0", UserName = "Guest", UniqueFolderName = MembershipHelpers.GetGuestDataFolderName(), RunWithGuestPriviliges = true, IsValid = true };


            return guestUser;
        }

        /// <summary>
        /// Every failure path returns an empty list and records the reason in Message;
        /// StoreRegisteredUserName would then write a file holding only the new entry.
        /// </summary>
        public List<AppUser> RetrieveRegisteredUserNames()
        {
            // A missing users file reads as an empty string.
            string encryptedUserNames = GetEncryptedUserNames();

            byte[] data;
            try
            {


                data = Convert.FromBase64String(encryptedUserNames);

            }
            catch (Exception)
            {
                this.Message = "ProtectedUserNames (" + encryptedUserNames + ") is not Base64 Encoded.";
                return new List<AppUser>();

            }

            try
            {

                byte[] decrypted = ProtectedData.Unprotect(data, Encoding.UTF8.GetBytes(_entropy), DataProtectionScope.LocalMachine);
                string userNames = Encoding.UTF8.GetString(decrypted);

                string[] parsed = userNames.Split(new string[] { _delimiter }, StringSplitOptions.RemoveEmptyEntries);
                List<AppUser> users = new List<AppUser>();
                foreach (var u in parsed)
                {
                    // Each entry needs both a name and a folder; an entry with one piece throws
                    // IndexOutOfRangeException, caught by the last handler, which discards the
                    // whole list.
                    string[] kvp = u.Split(new string[] { _kvpDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                    var newUser = new AppUser();
                    newUser.UserName = kvp[0];
                    newUser.UniqueFolderName = kvp[1];

                    users.Add(newUser);
                }

                return users;
            }catch (CryptographicException ce)
            {
                this.Message = "Error decrypting user names: " + ce.Message;
                return new List<AppUser>();
            }
            catch (PlatformNotSupportedException pe)
            {
                this.Message = "Error decrypting user names: " + pe.Message;
                return new List<AppUser>();
            }catch (Exception ex)
            {
                this.Message = "Error decrypting user names: " + ex.Message;
                return new List<AppUser>();
            }

        }

        private void SaveEncryptedUserNames(string encryptedUserNames)
        {
            string pathToEncryptedUserNames = MembershipHelpers.GetPathToUsersFile();
            // Overwrites the users file completely with the Base64 text.
            File.WriteAllText(pathToEncryptedUserNames, encryptedUserNames);

        }

        private string GetEncryptedUserNames()
        {
            string pathToEncryptedUserNames = MembershipHelpers.GetPathToUsersFile();
            if (File.Exists(pathToEncryptedUserNames))
            {
                string encryptedUserNames = File.ReadAllText(pathToEncryptedUserNames);
                 return encryptedUserNames;
            }
            return string.Empty;

        }

    }
}
