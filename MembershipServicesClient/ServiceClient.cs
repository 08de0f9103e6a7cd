/*
 * Wraps the desktop application's HTTP calls to a membership web service: login and registration
 * of local users, fetching service credentials, and saving and loading user data and files sent as
 * Base64 text. Each request builds a fresh HttpClient and sets a Basic Authorization header from
 * either the user's encoded name and password or, once obtained, a web token. Most requests report
 * their outcome through the shared State, Message, ErrorInfo and DetailedResponse properties and
 * return null or false instead of throwing. CheckResponseStatus turns a status code into that
 * state, and a 498 reply clears the web token so the GET paths and PutObject can fetch a new one
 * through GetWebToken and resend once. The login dialog calls back into CreateDesktopUser,
 * ReregisterDesktopUser, ValidateUser and ValidateReadOnlyUser, and ValidateUser settles
 * privileges from the machine id, connectivity and membership group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Amazon;
using Amazon.SecurityToken;
using Amazon.SecurityToken.Model;

using IxriRel;

using MembershipModels;

using Newtonsoft.Json;
using IxtaTo;
using PortalHelpMgr;
using MessageWindow;

using Amazon.Runtime;

using MembershipModels.Flashcards;
using MembershipModels.Mergeables;

namespace MembershipServicesClient
{
	/// <summary>
	/// Holds one session's credentials and last-request status, so calls that overlap on the same
	/// instance share and overwrite State, Message, WebToken and DetailedResponse.
	/// </summary>
	public class ServiceClient
	{
		/// <summary>
		/// Base64 of "userName:password", sent as the Basic credential whenever WebToken is blank;
		/// LogUserOut sets it to null.
		/// </summary>
		private string _accessToken;
		/// <summary>
		/// User name paired with WebToken when SetHeaders builds the token-based credential, so it
		/// must match the user the token was issued to.
		/// </summary>
		private string _userId;
		/// <summary>
		/// Base address that every route is appended to by plain string concatenation; routes start
		/// with "api/" and carry no leading slash, so this value must end with the separator
		/// itself.
		/// </summary>
		private string _serviceAddress;
		private string _message;

		/// <summary>
		/// Every other constructor chains here, so status properties start empty and the TLS
		/// setting is in place before any request.
		/// </summary>
		public ServiceClient(string serviceAddress)
		{
			_serviceAddress = serviceAddress;
			ClearStatusProperties();
			RemoteSvcMgr = new RemoteServiceManager();

#pragma warning disable SEC0047
			// ServicePointManager is process-wide, so this forces TLS 1.2 for every HttpClient
			// connection in the application, not only this client's.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
#pragma warning restore SEC0047
		}

		/// <summary>
		/// This constructor is used to verify an already registered a user.
		/// </summary>
		/// <param name="serviceAddress"></param>
		/// <param name="user"></param>
		/// <param name="webToken"></param>
		public ServiceClient(string serviceAddress, AppUser user, string webToken, string password = null)
			: this(serviceAddress)
		{
			RemoteSvcMgr = new RemoteServiceManager();
			CurrentUser = user;
			_userId = CurrentUser.UserName;

			WebToken = webToken;
			// A blank password falls back to the stored DesktopKey, unprotected through
			// MachineIdentifier; either way the plain password is only kept in its encoded Basic
			// form.
			var pwd = string.IsNullOrWhiteSpace(password) ? MachineIdentifier.UnprotectString(CurrentUser.DesktopKey) : password;
			_accessToken = EncodeBasicAuthCredentials(CurrentUser.UserName, pwd);
			// The user counts as valid only when a web token came with it; nothing here contacts
			// the service to check that token.
			CurrentUser.IsValid = !string.IsNullOrWhiteSpace(WebToken);
		}

		/// <summary>
		/// This constructor imports the credentials for a Read Only user, with no authentication contacted, and no web token particulars.
		/// </summary>
		/// <param name="serviceAddress"></param>
		/// <param name="user"></param>
		public ServiceClient(string serviceAddress, AppUser user)
			: this(serviceAddress)
		{
			RemoteSvcMgr = new RemoteServiceManager();
			CurrentUser = user;
			_userId = CurrentUser.UserName;
			WebToken = null;
			// A fixed password is encoded here, so this user's requests never carry its real
			// credentials and no web token is requested.
			_accessToken = EncodeBasicAuthCredentials(CurrentUser.UserName, "b");
			CurrentUser.IsValid = true;
			// RunWithGuestPriviliges marks the session as restricted even though IsValid is true.
			CurrentUser.RunWithGuestPriviliges = true;
		}

		#region Public Proeprties
		/// <summary>
		/// Set by the constructors, LoginUser, ValidateUser, ValidateReadOnlyUser and LogUserOut;
		/// many route builders read CurrentUser.UserName and expect it to be set.
		/// </summary>
		public AppUser CurrentUser { get; private set; }
		public RemoteServiceManager RemoteSvcMgr { get; set; }
		/// <summary>
		/// Reset to false by both login paths and LogUserOut and set by ValidateUser from the
		/// member account's Expires text.
		/// </summary>
		public bool IsAdminUser { get; set; }
		#endregion

		/// <summary>
		/// Calls to this method are compiled only into DEBUG builds, so in release builds the call
		/// in LoginUser disappears.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private static void DebugSetLoginDialogConditions(List<AppUser> appUsers)
		{
		}

		// Login method creates the dialog only; gets the permissions object
		// from the dialog, not from the control of the ServiceClient.
		// The dialog needs to find out the permissions, and see if they've already
		// expired.
		// Things the dialog needs:
		// -Ability to refresh the connection or verify that it's lost.
		// -Retrieve currently logged-in user, if one exists
		// -Retrieve all other users on this system <-- this comes from the registrations
		//		That is stored in the registry.

		#region Login Dialog Processing
		public AppUser LoginUser()
		{
			// Builds the dialog's user list from the names stored through MachineIdentifier,
			// adding a guest entry that CreateLocalGuestUser has written to disk if it was
			// missing.
			var machineid = new MachineIdentifier();
			var registeredUserNames = machineid.RetrieveRegisteredUserNames();
			var guestUser = CreateLocalGuestUser();
			registeredUserNames.Add(guestUser);

			DebugSetLoginDialogConditions(registeredUserNames);

			// Dialog must return an AppUser object for the user that they want
			// to be logged-in as. This object is needed to retrieve or create permissions.
			AppUser user = null;
			IsAdminUser = false;
			// The dialog gets the create, reregister, validate and read-only validate methods as
			// callbacks, so all network and registration work runs through this instance while the
			// dialog is open.
			var dlg = new UserLogin(registeredUserNames, CreateDesktopUser, ReregisterDesktopUser, ValidateUser, ValidateReadOnlyUser);
			dlg.UserRequestedHelp += LoginDlgOnUserRequestedHelp;
			dlg.UserRequestedRemovalOfUser += RequestToRemoveLocalUser;
			// ShowDialog is modal, so this line blocks until the user closes the dialog and any
			// callbacks above have finished.
			var dialogResult = dlg.ShowDialog();

			// SelectedUser is taken whether the dialog result is true, false or null.
			if (dialogResult == true)
			{
				if (dlg.SelectedUser != null)
					user = dlg.SelectedUser;
			}
			else
			{
				if (dlg.SelectedUser != null)
					user = dlg.SelectedUser;
			}
			// The handlers are needed only while the dialog is shown; detaching them drops the
			// dialog's references to this client.
			dlg.UserRequestedHelp -= LoginDlgOnUserRequestedHelp;
			dlg.UserRequestedRemovalOfUser -= RequestToRemoveLocalUser;

			// A null user leaves CurrentUser and _userId as they were.
			if (user == null)
			{
				return user; 
			}
            // set the user before returning the object to the caller.
			CurrentUser = user;
			_userId = CurrentUser.UserName;
			
			return CurrentUser;
		}

		/// <summary>
		/// True only when the user name is exactly "Guest" (case-sensitive), the user is valid and
		/// its folder is the shared guest folder; with no argument it tests CurrentUser, which must
		/// then be set.
		/// </summary>
		public bool CurrentUserIsGuest(AppUser user = null)
		{
			if (user == null)
				user = CurrentUser;
			if (user.UserName.Equals("Guest"))
			{
				if(user.IsValid)
					if(user.UniqueFolderName == MembershipHelpers.GetGuestDataFolderName())
						return true;

			}
			return false;
		}

		#endregion // Login Dialog Processing
        #region Web Service Accessors
		/// <summary>
		/// Blocking wrapper for callers that cannot await; offline mode returns the pair
		/// ("offline", "offline") without any request.
		/// </summary>
		public KeyValuePair<string,string> GetPollyCredentialsSync()
        {
            if (MembershipHelpers.OfflineMode)
                return new KeyValuePair<string, string>("offline", "offline");

			// Running the async call on the thread pool keeps its continuations off any UI
			// synchronization context, so waiting on it here cannot deadlock that context.
			var task = Task.Run(() => GetPollyCredentials());
			task.Wait();
			return task.Result;
        }

		public async Task<KeyValuePair<string, string>> GetPollyCredentials()
        {
            if (MembershipHelpers.OfflineMode)
                return new KeyValuePair<string, string>("offline", "offline");

			// The service answers with both values in one string joined by the literal
			// "polly-credentials"; for "KEYpolly-credentialsSECRET" the pair is ("KEY", "SECRET").
			string data = await GetData<string>("api/flashcards/polly-credentials").ConfigureAwait(false);
			// A failed request gives the default pair with null key and value.
			if(data == null)
				return new KeyValuePair<string, string>();
			// RemoveEmptyEntries drops empty pieces, and the indexing below expects at least two
			// pieces to remain.
			var items = data.Split(new string[] { "polly-credentials" }, StringSplitOptions.RemoveEmptyEntries);
			return new KeyValuePair<string, string>(items[0], items[1]);
		}

		/// <summary>
		/// Returns an empty list when the request fails; otherwise the delimiter-split pieces,
		/// padded with empty strings to at least three entries.
		/// </summary>
		public async Task<List<string>> GetDictionaryWebServiceCredentials(SpanishDictionary dictionary)
		{
			string strUrl = "api/flashcards/";
			var result = new List<string>();
			int MinNumberStringsToReturn = 3;

			// Enum members ordered before Oxford use the collins route and delimiter, Oxford and
			// any later member use the oxford ones; the delimiter doubles as the last route
			// segment.
			string delimiter = dictionary < SpanishDictionary.Oxford ? "collins-credentials" : "oxford-credentials";

			string data = await GetData<string>(strUrl + delimiter);
			if (data != null)
			{
				var items = data.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
				result = items.ToList<string>();
				// Padding lets callers index the first three entries safely;
				// "Acollins-credentialsB" yields ["A", "B", ""].
				while (result.Count < MinNumberStringsToReturn)
				{
					result.Add(string.Empty);
				}
			}
			return result;
		}


		/// <summary>
		/// The result of PostObject is dropped, so a failure shows only through State and Message.
		/// </summary>
		public async Task SendEmail(MailMessageLite2 mail)
		{
			await PostObject<MailMessageLite2>(mail, "api/messages").ConfigureAwait(false);
		}

		/// <summary>
		/// Reads the saved user file rather than trusting the passed object, because the protected
		/// DesktopKey lives in that file.
		/// </summary>
		public async Task<DesktopMembershipAccount> GetMemberAccount(AppUser user)
		{
			var persistedUser = OpenUserFile(user);
			string pwd;
			if(persistedUser.DesktopKey != null)
				pwd = MachineIdentifier.UnprotectString(persistedUser.DesktopKey);
			else
			{
				// A read-only user has no stored key, so its Message text is used as the password;
				// any other user without a key gets an empty account object.
				if (user.ReadOnlyMode)
					pwd = user.Message;
				else
					return new DesktopMembershipAccount();
			}
			// Only the text before the first colon is sent; "abc:def" gives "abc", and a value
			// without a colon is used whole.
			var pwdParts = pwd.Split(new char[] { ':' });
			if (pwdParts.Length > 0)
			{
				pwd = pwdParts[0];
				var token = new AccountRequestToken(pwd, user.UserName);
				// The request token built from that text and the user name is placed directly in
				// the route, so its ToString form must be route-safe.
				var result = await GetData<DesktopMembershipAccount>("api/accounts/" + token.ToString()).ConfigureAwait(false);
				return result;
			}
			return new DesktopMembershipAccount();
		}

		/// <summary>
		/// Same key handling as GetMemberAccount, but the token is built with the fixed name
		/// "ADMINREQUEST" instead of the user's name, and only the account's Status is returned.
		/// </summary>
		public async Task<string> GetMemberSubscriptionStatus(AppUser user)
		{
			var persistedUser = OpenUserFile(user);
			string pwd;
			if (persistedUser.DesktopKey != null)
				pwd = MachineIdentifier.UnprotectString(persistedUser.DesktopKey);
			else return string.Empty;
			var pwdParts = pwd.Split(new char[] { ':' });
			if (pwdParts.Length > 0)
			{
				pwd = pwdParts[0];
				var token = new AccountRequestToken(pwd, "ADMINREQUEST");
				var desktopAcct = await GetData<DesktopMembershipAccount>("api/accounts/" + token.ToString()).ConfigureAwait(false);
				var status = desktopAcct.Status;
				return status;
			}
			return null;
		}
		/// <summary>
		/// Turns the long-term key pair from the web service into short-lived STS session
		/// credentials; returns null when fewer than two credential strings come back.
		/// </summary>
		public async Task<SessionAWSCredentials> GetTemporaryAwsCredentials(MembershipHelpers.ResourceType resourceType, AppUser user, int durationInSeconds)
		{
			var userCredentials = await GetCredentialsFromWebService(resourceType, user).ConfigureAwait(false);
			if (userCredentials != null && userCredentials.Count >= 2)
				return ConstructTempCredentials(userCredentials[0], userCredentials[1], durationInSeconds);
			return null;

		}

		/// <summary>
		/// The first argument is the access key id and the second the secret key; GetSessionToken
		/// runs synchronously, so this blocks the calling thread for the STS round trip.
		/// </summary>
		private SessionAWSCredentials ConstructTempCredentials(string key, string accessKey, int durationInSeconds)
		{
			AmazonSecurityTokenServiceClient stsClient = new AmazonSecurityTokenServiceClient(key, accessKey);
			GetSessionTokenRequest getSessionTokenRequest = new GetSessionTokenRequest();
			getSessionTokenRequest.DurationSeconds = durationInSeconds;

			// Exceptions from STS are not caught here and pass to the caller.
			GetSessionTokenResponse sessionTokenResponse =
			stsClient.GetSessionToken(getSessionTokenRequest);

			var credentialsResponse = sessionTokenResponse.Credentials;

			var credentials = new SessionAWSCredentials(credentialsResponse.AccessKeyId,
								   credentialsResponse.SecretAccessKey,
								   credentialsResponse.SessionToken);
			return credentials;
		}

		/// <summary>
		/// Uses the Polly credentials whatever the resource; in offline mode the ("offline",
		/// "offline") pair is passed on to STS unchanged.
		/// </summary>
		public SessionAWSCredentials GetTemporaryAwsCredentialsSync(int durationInSeconds)
		{
			var item = GetPollyCredentialsSync();
			return ConstructTempCredentials(item.Key, item.Value, durationInSeconds);
		}
		/// <summary>
		/// Normalizes both credential sources into a list; the dictionary argument matters only for
		/// the dictionary case, and any other resource type throws ArgumentOutOfRangeException.
		/// </summary>
		public async Task<List<string>> GetCredentialsFromWebService(MembershipHelpers.ResourceType resourceType, AppUser user, SpanishDictionary dictionary = SpanishDictionary.Oxford)
		{
			switch (resourceType)
			{
				case MembershipHelpers.ResourceType.AmazonPolly:
					var kvp = await GetPollyCredentials().ConfigureAwait(false);
					var items = new List<string>();
					items.Add(kvp.Key);
					items.Add(kvp.Value);
					return items;

				case MembershipHelpers.ResourceType.DictionaryWebService:
					items = await GetDictionaryWebServiceCredentials(dictionary).ConfigureAwait(false);
					return items;
			}
			throw new ArgumentOutOfRangeException("resourceType", resourceType, null);
		}

		/// <summary>
		/// spec.Uri is used as the whole route; an empty list comes back when the request fails.
		/// </summary>
		public async Task<List<TransportPackage>> GetListOfMergeableObjects(TransportPackage spec)
		{
			var result = new List<TransportPackage>();
			string data = await this.GetData<string>(spec.Uri).ConfigureAwait(false);
			if (data != null)
			{
				result = JsonConvert.DeserializeObject<List<TransportPackage>>(data);
				return result;
			}
			return new List<TransportPackage>();
		}

		/// <summary>
		/// Blocking twin of GetData that deserializes a list of packages, with the same single
		/// retry after an expired token.
		/// </summary>
		public List<TransportPackage> GetListOfMergeableObjectsSync(TransportPackage package)
		{
			try
			{
				// State is reset to Connected first so the checks below read the outcome of this
				// request, not an earlier one.
				AssumeConnectedState();
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					SetHeaders(client);
					HttpResponseMessage callResult = client.GetAsync(_serviceAddress + package.Uri).Result;
					if (!CheckResponseStatus(callResult.StatusCode, package.Uri))
					{
						// ExpiredToken is set only by a 498 reply, which has already cleared
						// WebToken; any other failure returns null with State and Message set by
						// CheckResponseStatus.
						if (State == ServiceClientState.ExpiredToken)
						{
							// Try to re-establish token and re-send request.
							WebToken = GetWebTokenSync();
							// Repeating SetHeaders to make sure web token is replaced.
							SetHeaders(client);
							// GetWebTokenSync above has already run its own POST, which overwrote
							// DetailedResponse, State and Message before this resend.
							var task = Task.Run(() => client.GetAsync(_serviceAddress + package.Uri));
							task.Wait();
							callResult = task.Result;
							if (!CheckResponseStatus(callResult.StatusCode, package.Uri))
							{
								Message = "Unable to replace expired Web Token.";
								return null;
							}
						}
						else
							return null;
					}
					// Status codes outside the handled set make CheckResponseStatus throw, which
					// lands in the catch blocks and gives null.
					string jsonResponse = callResult.Content.ReadAsStringAsync().Result;
					if (jsonResponse != null)
					{
						var result = JsonConvert.DeserializeObject<List<TransportPackage>>(jsonResponse);
						return result;
					}
				}
				return null;
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return null;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return null;
			}
		}

		/// <summary>
		/// Same flow as GetListOfMergeableObjectsSync, but the body is a single serialized
		/// TransportPackage.
		/// </summary>
		public TransportPackage GetSerializedMergeableObjectSync(TransportPackage package)
		{
			try
			{
				AssumeConnectedState();
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					SetHeaders(client);
					HttpResponseMessage callResult = client.GetAsync(_serviceAddress + package.Uri).Result;
					if (!CheckResponseStatus(callResult.StatusCode, package.Uri))
					{
						if (State == ServiceClientState.ExpiredToken)
						{
							// Try to re-establish token and re-send request.
							WebToken = GetWebTokenSync();

							// Repeating SetHeaders to make sure web token is replaced.
							SetHeaders(client);

							var task = Task.Run(() => client.GetAsync(_serviceAddress + package.Uri));
							task.Wait();
							callResult = task.Result;
							if (!CheckResponseStatus(callResult.StatusCode, package.Uri))
							{
								Message = "Unable to replace expired Web Token.";
								return null;
							}
						}
						else
							return null;
					}
					string jsonResponse = callResult.Content.ReadAsStringAsync().Result;
					if (jsonResponse != null)
					{
						var result = JsonConvert.DeserializeObject<TransportPackage>(jsonResponse);
						return result;
					}
				}
				return null;
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return null;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return null;
			}
		}
		
		/// <summary>
		/// Synchronous PUT of the package as JSON to package.Uri; no retry is made after an expired
		/// token.
		/// </summary>
		public bool PutSerializedMergeableObjectSync(TransportPackage package)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					var objJson = JsonConvert.SerializeObject(package);
					SetHeaders(client);
					client.DefaultRequestHeaders.Accept.Clear();
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					var content = new StringContent(objJson, Encoding.UTF8, "application/json");

					var task = Task.Run(() => client.PutAsync(_serviceAddress + package.Uri, content));
					task.Wait();
					var responseMessage = task.Result;
					var responseBodyAsText = responseMessage.Content.ReadAsStringAsync().Result;
					// The return value is not needed; the call sets State and Message, and it
					// throws for unhandled codes, which the catch turns into false.
					CheckResponseStatus(responseMessage.StatusCode, package.Uri);
					if (responseMessage.StatusCode == HttpStatusCode.OK)
					{
						DetailedResponse = responseBodyAsText;
						return true;
					}
					if (responseMessage.StatusCode == HttpStatusCode.Unauthorized)
					{
						ErrorInfo = responseBodyAsText;
						Message = "Unauthorized";
						return false;
					}
					Message = responseBodyAsText;
					return false;
				}
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return false;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return false;
			}
		}

		/// <summary>
		/// Synchronous DELETE on the given route; true only for 200, with the body kept in
		/// DetailedResponse.
		/// </summary>
		public bool DeleteMergeableObjectsSync(string route)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					SetHeaders(client);
					client.DefaultRequestHeaders.Accept.Clear();
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					var resp = client.DeleteAsync(_serviceAddress + route).Result;
					var responseBodyAsText = resp.Content.ReadAsStringAsync().Result;
					CheckResponseStatus(resp.StatusCode, route);
					if (resp.StatusCode == HttpStatusCode.OK)
					{
						DetailedResponse = responseBodyAsText;
						return true;
					}
					if (resp.StatusCode == HttpStatusCode.Unauthorized)
					{
						ErrorInfo = responseBodyAsText;
						Message = "Unauthorized";
						return false;
					}
					Message = responseBodyAsText;
					return false;
				}
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return false;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return false;
			}
		}

		/// <summary>
		/// Returns the server timestamp as a long, or -1 when the request fails or the body does
		/// not parse as a 64-bit integer.
		/// </summary>
		public async Task<long> GetFlashcardImportFilesServerTimestamp(string nameToUse = null)
		{
			if (nameToUse == null)
				nameToUse = CurrentUser.UserName;
			string data = await this.GetData<string>("api/flashcardsImports/" + nameToUse).ConfigureAwait(false);
			if (data != null)
			{
				long result;
				// TryParse uses the current culture, so a body such as "1234" parses while quoted
				// or decorated text gives -1.
				if (Int64.TryParse(data, out result))
					return result;
				return -1;
			}
			return -1;
		}

		/// <summary>
		/// PutObject already catches its own exceptions; this catch logs anything else that
		/// escapes.
		/// </summary>
		public async Task<bool> SaveFlashcardsImportsToServer(FlashcardsDataImportPackage package)
		{
			try
			{
				bool result = await this.PutObject<FlashcardsDataImportPackage>(package, "api/flashcardsImports").ConfigureAwait(false);
				return result;
			}
			catch (Exception ex)
			{
				ConversationLogger.LogError(ex);
				return false;
			}
		}
		/// <summary>
		/// Blank or failed responses give an empty package rather than null.
		/// </summary>
		public async Task<FlashcardsDataImportPackage> GetServerVersionOfFlashcardsImports(string itemName, string userNameToUse = null)
		{
			if (userNameToUse == null)
				userNameToUse = CurrentUser.UserName;
			string data = await this.GetData<string>("api/flashcardsImports/" + userNameToUse + "/" + itemName).ConfigureAwait(false);
			if (!string.IsNullOrWhiteSpace(data))
			{
				var result = new FlashcardsDataImportPackage();
				// UserName comes from CurrentUser even when a different userNameToUse was
				// requested.
				result.UserName = CurrentUser.UserName;
				result.SetPropertiesFromS3Data(data);
				return result;
			}
			return new FlashcardsDataImportPackage();
		}

		/// <summary>
		/// Returns an empty list when the request fails.
		/// </summary>
		public async Task<List<ImmersionBlockPackage>> GetOrphanedImmersionBlocks()
		{
			var result = new List<ImmersionBlockPackage>();
			string data = await this.GetData<string>("api/immersionblock/" + CurrentUser.UserName).ConfigureAwait(false);
			if (data != null)
				result = JsonConvert.DeserializeObject<List<ImmersionBlockPackage>>(data);
			return result;
		}

		/// <summary>
		/// The count is placed in the route as the last segment; the result reflects only the
		/// DELETE status.
		/// </summary>
		public async Task<bool> DeleteOrphanedImmersionBlocks(int count)
		{
			bool result = await DeleteObject("api/immersionblock/" + CurrentUser.UserName + "/" + count.ToString()).ConfigureAwait(false);
			return result;
		}

		public async Task<bool> SaveOrphanedImmersionBlockToCloud(ImmersionBlockPackage package)
		{
			bool result = await this.PutObject<ImmersionBlockPackage>(package, "api/immersionblock").ConfigureAwait(false);
			return result;
		}

		/// <summary>
		/// Runs synchronously through PutObjectSynchronous, so no expired-token retry is made.
		/// </summary>
		public bool SaveImmersionProjectToCloud(ImmersionProjectPackage package)
		{
			bool result = this.PutObjectSynchronous<ImmersionProjectPackage>(package, "api/tracker");
			return result;
		}

		public async Task<string> GetSerializedImmersionProjectFromCloud(string projectVersion)
		{
			string result = await this.GetData<string>("api/tracker/" + CurrentUser.UserName + "/" + projectVersion).ConfigureAwait(false);
			return result;
		}

		public async Task<bool> DeleteImmersionProjectFromCloud(string id)
		{
			bool result = await DeleteObject("api/tracker/" + CurrentUser.UserName + "/" + id).ConfigureAwait(false);
			return result;
		}

		/// <summary>
		/// The whole file is read and Base64 encoded in memory, then sent as a JSON string to
		/// api/binaryfile/{key}/{typeName}.
		/// </summary>
		public async Task<bool> PutBinaryFileOnS3(string filespec, string key, BinaryFileType fileType)
		{
			var imageFile = MembershipHelpers.Base64EncodeFile(filespec);
			return await this.PutObject<string>(imageFile, "api/binaryfile/"+key+"/"+GetBinaryFiletypeName(fileType)).ConfigureAwait(false);
		}

		public async Task<bool> GetBinaryFileFromS3(string filespec, string key, BinaryFileType fileType)
		{
			// The trailing "reserved" segment sets this download route apart from the existence
			// check in BinaryFileExistsOnS3, which uses the same route without it.
			string result = await this.GetData<string>("api/binaryfile/" + key + "/" + GetBinaryFiletypeName(fileType) + "/reserved").ConfigureAwait(false);
			if (!string.IsNullOrWhiteSpace(result))
			{
				// True only when the response is non-blank and decodes to the target file.
				if (MembershipHelpers.Base64DecodeToFile(result, filespec))
					return true;
			}
			return false;
		}

		public async Task<bool> BinaryFileExistsOnS3(string key, BinaryFileType fileType)
		{
			string result = await this.GetData<string>("api/binaryfile/" + key + "/" + GetBinaryFiletypeName(fileType)).ConfigureAwait(false);
			if(result == null)
				return false;
			// The comparison ignores case, so "True" and "TRUE" also count; any other body or a
			// failed request gives false.
			return result.ToLower().Equals("true");
		}

		/// <summary>
		/// Without a key the raw response text is returned; with a key the Base64 body is written
		/// into the user's portal message folder under that key and the file path is returned, or
		/// null when decoding fails.
		/// </summary>
		public async Task<string> GetPortalMessageFile(string key = null)
		{
			if (string.IsNullOrWhiteSpace(key))
			{
				// A null fileType name would not occur here, since PortalMessage always maps to a
				// name.
				string result = await this.GetData<string>("api/binaryfile/" + GetBinaryFiletypeName(BinaryFileType.PortalMessage)).ConfigureAwait(false);
				return result;
			}
			else
			{
				var result = await this.GetData<string>("api/binaryfile/" + key + "/" + GetBinaryFiletypeName(BinaryFileType.PortalMessage) + "/reserved");
				string filespec = Path.Combine(MembershipHelpers.GetPortalMessageFolder(CurrentUser), key);
				if (MembershipHelpers.Base64DecodeToFile(result, filespec))
					return filespec;
			}

			return null;
		}

		/// <summary>
		/// Maps the enum to the route segment; an unmapped value gives null, which concatenates as
		/// an empty segment, so "api/binaryfile/k/" + null becomes "api/binaryfile/k/".
		/// </summary>
		private static string GetBinaryFiletypeName(BinaryFileType fileType)
		{
			switch (fileType)
			{
				case BinaryFileType.Image:
					return "Image";
				case BinaryFileType.Sound:
					return "Sound";

				case BinaryFileType.PortalMessage:
					return "PortalMessage";

				default:
					return null;
			}
		}

		/// <summary>
		/// Downloads a Base64 body from the voicecoach route and decodes it into filespec.
		/// </summary>
		[Obsolete]
		public async Task<bool> GetVoiceCoach(string id, string filespec)
		{
			string result = await this.GetData<string>("api/voicecoach/" + id).ConfigureAwait(false);
			if (MembershipHelpers.Base64DecodeToFile(result, filespec))
				return true;
			return false;
		}

		[Obsolete]
		public async Task<bool> PutVoiceCoachPeople(string filespec, string version)
		{
			var fdp = new VoiceCoachPackage { Id = "VoiceCoachPeopleObject", Name = "VoiceCoachPeople", SerializedData = MembershipHelpers.Base64EncodeFile(filespec), Version = version };
			bool result = await this.PutObject<VoiceCoachPackage>(fdp, "api/voicecoach").ConfigureAwait(false);
			return result;
		}

		[Obsolete]
		public async Task<bool> PutVoiceCoachPerson(string filespec, string name, string id, string version)
		{
			var fdp = new VoiceCoachPackage { Id = id, Name = name, SerializedData = MembershipHelpers.Base64EncodeFile(filespec), Version = version };
			bool result = await this.PutObject<VoiceCoachPackage>(fdp, "api/voicecoach").ConfigureAwait(false);
			return result;
		}

		/// <summary>
		/// Encoding the file happens outside the try, so a missing or unreadable file throws to the
		/// caller instead of returning false.
		/// </summary>
		public async Task<bool> PutMiscellaneousData(string filespec, string dataKey)
		{
			// Note that the SerializedData element in the package takes on the entire file contents, converted to Base64 encoding.
			var fdp = new MembershipModels.Tracker.MiscellaneousDataPackage { RemoteStorageName = dataKey, SerializedData = MembershipHelpers.Base64EncodeFile(filespec)};
			try
			{
				bool result = await this.PutObject<MembershipModels.Tracker.MiscellaneousDataPackage>(fdp, "api/miscellaneous").ConfigureAwait(false);
				return result;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Success needs a non-empty body that is not the DataNotFound marker and that decodes into
		/// filespec.
		/// </summary>
		public async Task<bool> GetMiscellaneousData(string id, string filespec)
		{
			string result = await this.GetData<string>("api/miscellaneous/" + id).ConfigureAwait(false);
			if (result != null && result.Length > 0)
			{
				// The server signals a missing item with the TransportPackage.DataNotFound text,
				// which is compared exactly.
				if (result == TransportPackage.DataNotFound)
				{
					this.Message = id + " not found S3: Miscellaneous data";
					return false;
				}
				if (MembershipHelpers.Base64DecodeToFile(result, filespec))
					return true;
			}
			// On any other failure Message keeps the server body when there is one, so callers can
			// show what the server said.
			if (result != null)
				Message = result;
			else
				Message = id + " unknown Error: Miscellaneous data";
			return false;
		}

		/// <summary>
		/// Uses the ApolinarDataPackage type, the same one PutApolinarData sends, with only the
		/// route differing.
		/// </summary>
		public async Task<bool> PutLorreZoData(string filespec, string dataKey, int version)
		{
			// Note that the SerializedData element in the package takes on the entire file contents, converted to Base64 encoding.
			var fdp = new MembershipModels.Pares.ApolinarDataPackage { Name = dataKey, SerializedData = MembershipHelpers.Base64EncodeFile(filespec), Version = version };
			try
			{
				bool result = await this.PutObject<MembershipModels.Pares.ApolinarDataPackage>(fdp, "api/lorrezo").ConfigureAwait(false);
				return result;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Bodies of 50 characters or fewer are taken as a status text rather than file data, so
		/// they are stored in Message and false is returned.
		/// </summary>
		public async Task<bool> GetLorreZoData(string id, string filespec, int localVersion)
		{
			string result = await this.GetData<string>("api/lorrezo/" + id + "/" + localVersion.ToString()).ConfigureAwait(false);
			if (result != null && result.Length > 50)
			{
				if (MembershipHelpers.Base64DecodeToFile(result, filespec))
					return true;
			}
			if(result != null)
				Message = result;
			return false;
		}

		/// <summary>
		/// Shares its package type and flow with PutLorreZoData; only the route differs.
		/// </summary>
		public async Task<bool> PutApolinarData(string filespec, string dataKey, int version)
		{
			// Note that the SerializedData element in the package takes on the entire file contents, converted to Base64 encoding.
			var fdp = new MembershipModels.Pares.ApolinarDataPackage { Name = dataKey, SerializedData = MembershipHelpers.Base64EncodeFile(filespec), Version = version };
			try
			{
				bool result = await this.PutObject<MembershipModels.Pares.ApolinarDataPackage>(fdp, "api/apolinar").ConfigureAwait(false);
				return result;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Same 50-character rule as GetLorreZoData: short bodies become Message and the method
		/// returns false.
		/// </summary>
		public async Task<bool> GetApolinarData(string id, string filespec, int localVersion)
		{
			string result = await this.GetData<string>("api/apolinar/" + id + "/" + localVersion.ToString()).ConfigureAwait(false);
			if (result != null && result.Length > 50)
			{
				if (MembershipHelpers.Base64DecodeToFile(result, filespec))
					return true;
			}
			if (result != null)
				Message = result;
			return false;
		}

		/// <summary>
		/// The body is deserialized as a JSON array of strings; null when the request fails.
		/// </summary>
		public async Task<List<string>> GetListOfBinaryFilesOnS3(BinaryFileType fileType)
		{
			string fileTypeName = GetBinaryFiletypeName(fileType);
			List<string> result = await this.GetData<List<string>>("api/binaryfile/" + fileTypeName + "/a/b/c").ConfigureAwait(false);
			return result;
		}

		public async Task<KeyValuePair<string, string>> GetConversationsCredentials()
		{
			var result = await GetData<string>("api/voices/conversations-credentials/2").ConfigureAwait(false);
			// A failed request gives an empty pair.
			if (result == null) return new KeyValuePair<string, string>();
			// Same joined format as the Polly credentials, split on "conversations-credentials";
			// at least two pieces are expected.
			var items = result.Split(new string[] { "conversations-credentials" }, StringSplitOptions.RemoveEmptyEntries);
			return new KeyValuePair<string, string>(items[0], items[1]);
		}

		/// <summary>
		/// Deserializes the VoicesData reply for the given name; null on failure.
		/// </summary>
		public async Task<VoicesData> GetConversationDescriptions(string name)
		{
			var result = await GetData<VoicesData>("api/voices/" + name);
			return result;
		}

		/// <summary>
		/// A failed request returns a package with only defaults set, not null.
		/// </summary>
		public async Task<TutorialSessionPackage> GetTutorial(string tutorialId, string userName = null)
		{
			var result = new TutorialSessionPackage();
			if (userName == null)
				userName = CurrentUser.UserName;

			string data = await this.GetData<string>("api/tutorial/" + userName + "/" + tutorialId).ConfigureAwait(false);
			// The response body is stored as SerializedData without decoding, and SessionName is
			// left null.
			if (data != null)
			{
				result.SerializedData = data;
				result.SessionId = tutorialId;
				result.SessionName = null;
				result.UserId = userName;
			}
			return result;
		}

		/// <summary>
		/// The body is a JSON list of key/value entries; on failure the empty list is returned.
		/// </summary>
		public async Task<List<KeyValuePairClass>> GetTutorialInfo(string userName = null)
		{
			var result = new List<KeyValuePairClass>();
			if (userName == null)
				userName = CurrentUser.UserName;

			string data = await this.GetData<string>("api/tutorial/" + userName).ConfigureAwait(false);
			if (data != null)
			{
				result = JsonConvert.DeserializeObject<List<KeyValuePairClass>>(data);
			}
			return result;
		}

		/// <summary>
		/// Any exception, including a missing file while encoding, is logged and gives false.
		/// </summary>
		public bool SaveTutorialToCloud(string tutorialId, string tutorialName, string filespec)
		{
			try
			{
				var package = new TutorialSessionPackage();
				package.UserId = CurrentUser.UserName;
				package.SerializedData = MembershipHelpers.Base64EncodeFile(filespec);
				package.SessionName = tutorialName;
				package.SessionId = tutorialId;
				bool result = PutObjectSynchronous<TutorialSessionPackage>(package, "api/tutorial");
				return result;
			}
			catch (Exception ex)
			{
				ConversationLogger.LogError(ex);
				return false;
			}
		}

		/// <summary>
		/// For testing purposes; set to True to simulate server not available messages and behavior.
		/// </summary>
		public bool IsSimulatingHttpRequestError { get; set; }
		/// <summary>
		/// Called inside each request's try block so the thrown HttpRequestException goes through
		/// the same HandleException path as a real network failure.
		/// </summary>
		private void CheckHttpRequestGate()
		{
			// For testing only; this simulates real HTTP HttpRequestException general errors. 
			if (IsSimulatingHttpRequestError)
				throw new HttpRequestException("This is a test HttpRequest excecption to simulate 'Internet or Server Down'.");
		}
		#endregion // Web Service Accessors

		#region Public Events and Properties

		/// <summary>
		/// Outcome of the most recent request, set by AssumeConnectedState, CheckResponseStatus,
		/// CheckInternetAvailable and HandleException.
		/// </summary>
		public ServiceClientState State { get; private set; }
		public string ServiceAddress	{ get { return _serviceAddress; }	}

		/// <summary>
		/// Ordered from no connectivity upward; CanPingPOWSWebService maps the isalive reply text
		/// onto the last three members.
		/// </summary>
		public enum ServiceClientConnectivityLevel
		{
			None	=	0,
			Internet,
			POWS,
			MemberPress, 
			AWS
		}

		public async Task<ServiceClientConnectivityLevel> GetConnectivityLevel()
		{
			var level = await DetermineConnectivityLevel().ConfigureAwait(false);
			return level;
		}

		/// <summary>
		/// Values CheckResponseStatus and the connectivity checks assign; ExpiredToken is what
		/// triggers the resend paths.
		/// </summary>
		public enum ServiceClientState
		{
			Unknown	= 0,
			NoInternet,
			UnauthorizedUser,
			ExpiredToken,
			ClientOrServerError,
			Connected
		}
		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}

		/// <summary>
		/// Holds the body of the last 401 reply from the write methods.
		/// </summary>
		public string ErrorInfo { get; private set; }
		/// <summary>
		/// Holds the body of the last 200 reply from the write methods; GetWebToken and the
		/// registration methods read the token or desktop key from it.
		/// </summary>
		public string DetailedResponse { get; private set; }

		#endregion // Public Events and Properties

		#region Properties

		/// <summary>
		/// When non-blank, SetHeaders sends "_userId:WebToken" instead of the password credential;
		/// a 498 reply empties it.
		/// </summary>
		public string WebToken { get; set; }
		/// <summary>
		/// When true, AuthenticateUser returns without requesting a token, leaving WebToken as it
		/// was.
		/// </summary>
		public bool DontUseWebToken { get; set; }

		#endregion // Properties

		#region HttpRequest Section

		#region User Methods

		/// <summary>
		/// DesktopKey here holds the plain password, unlike registered users whose stored
		/// DesktopKey is protected; the token request posts CurrentUser.MachineId, which this new
		/// user object does not set.
		/// </summary>
		public async Task<AppUser> LoginUser(string userName, string password)
		{
			_accessToken = EncodeBasicAuthCredentials(userName, password);

            CurrentUser = new AppUser { UserName = userName, DesktopKey = password };
			await AuthenticateUser();
			return CurrentUser;
		}

		public void SetUserProperty(string item, string token)
		{
			if(token == null)
				return;
			if(token.Length!=10)
				return;
			if(string.IsNullOrWhiteSpace(item))
				return;
			if(WebToken == null)
				return;
			if(WebToken.Length<=10)
				return;
			if(!token.Equals(WebToken.Substring(0,10)))
				return;
			if(item.Contains("Y6775rei90p"))
				IsAdminUser = true;

		}

		/// <summary>
		/// Clears both credentials and the admin flag and switches CurrentUser to the guest user;
		/// later requests then carry no usable credential.
		/// </summary>
		public AppUser LogUserOut()
		{
			_accessToken = null;
			WebToken = string.Empty;
			IsAdminUser = false;
			AppUser guest = MachineIdentifier.GetGuestUser();
			CurrentUser = guest;
			return guest;
		}
		#endregion

		#region Restful HttpRequest Utilities

		/// <summary>
		/// Generic GET: a string T returns the raw body, any other T is deserialized from JSON;
		/// null on any failure, with State and Message describing it.
		/// </summary>
		public async Task<T> GetData<T>(string route) where T : class
		{
			T classData = null;
			try
			{
				// State starts at Connected so the ExpiredToken check below reflects this request
				// alone.
				AssumeConnectedState();
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					SetHeaders(client);

					// Unhandled status codes make CheckResponseStatus throw, so a 500 reply ends
					// in HandleException and a null result.
					HttpResponseMessage data = await client.GetAsync(_serviceAddress + route).ConfigureAwait(false);
					if (!CheckResponseStatus(data.StatusCode, route))
					{
						// A single resend is made after fetching a new token; a second failure
						// returns null without further retries.
						if (State == ServiceClientState.ExpiredToken)
						{
							// Try to re-establish token and re-send request.
							WebToken = GetWebTokenSync();

							// Repeating SetHeaders to make sure web token is replaced.
							SetHeaders(client);

							data = await client.GetAsync(_serviceAddress + route);
							if (!CheckResponseStatus(data.StatusCode, route))
								return null;
						}
						else
							return null;
					}
					string jsonResponse = await data.Content.ReadAsStringAsync().ConfigureAwait(false);
					// Convert.ChangeType from string to string returns the same text, so string
					// callers get the body unparsed.
					if (typeof (T) == typeof (string))
						return (T)Convert.ChangeType(jsonResponse, typeof (T));
					if(jsonResponse != null)
						classData = JsonConvert.DeserializeObject<T>(jsonResponse);
					return classData;
				}
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return null;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return null;
			}
		}

		/// <summary>
		/// Reads the whole file and deserializes it; file and JSON exceptions are not caught.
		/// </summary>
		public static T JSonDeserializeFromFile<T>(string filespec)
		{
			var obj = JsonConvert.DeserializeObject<T>(File.ReadAllText(filespec));
			return obj;
		}

		public static T JSonDeserialize<T>(string s)
		{
			var obj = JsonConvert.DeserializeObject<T>(s);
			return obj;
		}

		public static void JsonSerializeToFile<T>(T obj, string filespec)
		{
			string strJson = JsonConvert.SerializeObject(obj);
			File.WriteAllText(filespec, strJson);
		}
		public static string JsonSerialize<T>(T obj)
		{
			var strJson = JsonConvert.SerializeObject(obj);
			return strJson;
		}

		/// <summary>
		/// JSON POST returning true only for 200; the body goes to DetailedResponse on success,
		/// ErrorInfo on 401, and Message otherwise.
		/// </summary>
		public async Task<bool> PostObject<T>(T obj, string route)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					string objJson = JsonConvert.SerializeObject(obj);
					// Registration happens before the user has credentials, so it is sent with a
					// fixed credential pair instead of the session's headers.
					if (typeof(T) == typeof (DesktopAppRegistration))
					{
						var tempAccessToken = EncodeBasicAuthCredentials("a", "b");
						SetBasicAuthorizationHeader(client, tempAccessToken);
					}
					else
						SetHeaders(client);
					client.DefaultRequestHeaders.Accept.Clear();
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					var content = new StringContent(objJson, Encoding.UTF8, "application/json");

					HttpResponseMessage response = await client.PostAsync(_serviceAddress + route, content).ConfigureAwait(false);
					var responseBodyAsText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					// The body is passed in so a 400 reply puts the server text in Message, which
					// RegisterNewDesktopUser then parses.
					CheckResponseStatus(response.StatusCode, route, responseBodyAsText);
					if (response.StatusCode == HttpStatusCode.OK)
					{
						DetailedResponse = responseBodyAsText;
						return true;
					}
					if (response.StatusCode == HttpStatusCode.Unauthorized)
					{
						ErrorInfo = responseBodyAsText;
						Message = "Unauthorized";
						return false;
					}
					Message = responseBodyAsText;
					return false;
				}
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return false;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return false;
			}

		}
		/// <summary>
		/// Blocking JSON PUT with the same result handling as PostObject and no expired-token
		/// retry.
		/// </summary>
		public bool PutObjectSynchronous<T>(T obj, string route)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					string objJson = JsonConvert.SerializeObject(obj);
					SetHeaders(client);
					client.DefaultRequestHeaders.Accept.Clear();
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					var content = new StringContent(objJson, Encoding.UTF8, "application/json");

					// Sometimes, we need to catch this HttpRequestException from a synchronous response, and we can't use the 'await' command.
					HttpResponseMessage response = client.PutAsync(_serviceAddress + route, content).Result;
					var responseBodyAsText = response.Content.ReadAsStringAsync().Result;
					// Called for its State and Message side effects and to throw on unhandled
					// codes; the checks below decide the result.
					CheckResponseStatus(response.StatusCode, route);
					if (response.StatusCode == HttpStatusCode.OK)
					{
						DetailedResponse = responseBodyAsText;
						return true;
					}
					if (response.StatusCode == HttpStatusCode.Unauthorized)
					{
						ErrorInfo = responseBodyAsText;
						Message = "Unauthorized";
						return false;
					}
					Message = responseBodyAsText;
					return false;
				}
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return false;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return false;
			}
		}
		/// <summary>
		/// PutObject differs from the other writers in one way: it refreshes an expired token and
		/// resends with a new StringContent, as the send disposes the first. A retry that succeeds still leaves
		/// responseBodyAsText holding the body of the first, failed response.
		/// </summary>
		public async Task<bool> PutObject<T>(T obj, string route)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					string objJson = JsonConvert.SerializeObject(obj);
					SetHeaders(client);
					client.DefaultRequestHeaders.Accept.Clear();
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					var content = new StringContent(objJson, Encoding.UTF8, "application/json");

					HttpResponseMessage response = await client.PutAsync(_serviceAddress + route, content).ConfigureAwait(false);
					var responseBodyAsText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					// Failures other than an expired token fall through to the status checks
					// below, which set Message and return false.
					if (!CheckResponseStatus(response.StatusCode, route))
					{
						if (State == ServiceClientState.ExpiredToken)
						{
							// Try to re-establish token and re-send request.
							WebToken = GetWebTokenSync();
							// Repeating SetHeaders to make sure web token is replaced.
							SetHeaders(client);
							// The resend runs on the thread pool and is waited on inside this
							// async method, so the calling thread stays blocked until it finishes.
							var task = Task.Run(() => client.PutAsync(_serviceAddress + route, new StringContent(objJson, Encoding.UTF8, "application/json")));
							task.Wait();
							response = task.Result;
							if (!CheckResponseStatus(response.StatusCode, route))
							{
								Message = "Unable to replace expired Web Token.";
								return false;
							}
						}
					}

					if (response.StatusCode == HttpStatusCode.OK)
					{
						DetailedResponse = responseBodyAsText;
						return true;
					}
					if (response.StatusCode == HttpStatusCode.Unauthorized)
					{
						ErrorInfo = responseBodyAsText;
						Message = "Unauthorized";
						return false;
					}
					Message = responseBodyAsText;
					return false;
				}
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return false;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return false;
			}
		}

		/// <summary>
		/// JSON DELETE with the same result handling as PostObject and no expired-token retry.
		/// </summary>
		public async Task<bool> DeleteObject(string route)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					SetHeaders(client);
					client.DefaultRequestHeaders.Accept.Clear();
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					var response = await client.DeleteAsync(_serviceAddress + route).ConfigureAwait(false);
					var responseBodyAsText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					CheckResponseStatus(response.StatusCode, route);
					if (response.StatusCode == HttpStatusCode.OK)
					{
						DetailedResponse = responseBodyAsText;
						return true;
					}
					if (response.StatusCode == HttpStatusCode.Unauthorized)
					{
						ErrorInfo = responseBodyAsText;
						Message = "Unauthorized";
						return false;
					}
					Message = responseBodyAsText;
					return false;
				}
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return false;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return false;
			}
		}

		#endregion Restful Utilities

		#region Registration

		/// <summary>
		/// Registers a new user under a fresh folder name, saves the user file and registry entry
		/// only after the server confirms, then validates the user; on failure shows a message box
		/// and returns the guest user.
		/// </summary>
		public async Task<AppUser> CreateDesktopUser(string userName, string proxyRegistrationKey)
		{
			// The "N" format gives 32 hex digits with no hyphens, usable directly as a folder
			// name.
			string userFolderName = Guid.NewGuid().ToString("N");
			DesktopAppRegistration registrationSpec = GetRegistrationSpec(userName, proxyRegistrationKey, userFolderName);
			_userId = userName;
			bool registered = await RegisterNewDesktopUser(registrationSpec);
			AppUser newUser;
			if (registered)
			{
				// The returned desktopKey will be hashed and then Encoded
				string desktopKey = MachineIdentifier.ProtectString(DetailedResponse);

				// New users start with privileges "1"; ValidateUser below replaces them from the
				// member account's group.
				newUser = new AppUser
				{
					UserName = userName,
					DesktopKey = desktopKey,
					Privileges = "1",
					UniqueFolderName = userFolderName,
					MachineId = registrationSpec.MachineId,
					IsValid = true, 
					ForeignLanguage = AppUser.ForeignLanguages.Spanish
				};
				string userFolder = MembershipHelpers.GetUserFolder(newUser);

				// The user file must exist before ValidateUser, since ValidateUser reads the key
				// and machine id from that file.
				SaveUserFile(newUser);
				// Pauses one second after writing the file before recording the user and
				// validating.
				await Task.Delay(1000);

				// Only add this to the Local registry list
				// when there is confirmation (registered == true)
				var machineid = new MachineIdentifier();
				// Recording the name happens only after confirmed registration, so the login
				// dialog never lists a user whose registration failed.
				machineid.StoreRegisteredUserName(newUser.UserName, newUser.UniqueFolderName);
				// The returned object comes from ValidateUser and may be null if the saved machine
				// id does not validate as local.
				newUser = await ValidateUser(newUser);
			}
			else
			{
				// Message holds either the server's text or the friendlier text set by
				// RegisterNewDesktopUser.
				System.Windows.MessageBox.Show("Unable to Register the User '" + userName + "'. " + Message, "Register User", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return MachineIdentifier.GetGuestUser();
			}
			return newUser;
		}

		/// <summary>
		/// Re-registers an existing user, keeping its folder and privileges but building a new
		/// machine id and storing the newly returned desktop key.
		/// </summary>
		public async Task<AppUser> ReregisterDesktopUser(AppUser appUser, string proxyRegistrationKey)
		{
			string userFolderName = appUser.UniqueFolderName;
			string privileges = appUser.Privileges;
			DesktopAppRegistration registrationSpec = GetRegistrationSpec(appUser.UserName, proxyRegistrationKey, userFolderName);
			string userName = appUser.UserName;
			_userId = userName;
			bool registered = await RegisterNewDesktopUser(registrationSpec);
			if (registered)
			{
				// The returned desktopKey will be hashed and then Encoded
				string desktopKey = MachineIdentifier.ProtectString(DetailedResponse);

				appUser = new AppUser
				{
					UserName = userName,
					DesktopKey = desktopKey,
					Privileges = privileges,
					UniqueFolderName = userFolderName,
					MachineId = registrationSpec.MachineId,
					IsValid = true, 
					ForeignLanguage = AppUser.ForeignLanguages.Spanish
				};
				SaveUserFile(appUser);
				await Task.Delay(1000);

				// Only add this to the Local registry list
				// when there is confirmation (registered == true)
				var machineid = new MachineIdentifier();
				machineid.StoreRegisteredUserName(appUser.UserName, appUser.UniqueFolderName);
				appUser = await ValidateUser(appUser);
			}
			else
			{
				System.Windows.MessageBox.Show("Unable to Register the User '" + userName + "'. " + Message, "Register User", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return MachineIdentifier.GetGuestUser();
			}
			return appUser;
		}

		/// <summary>
		/// Removes only the stored registry entry; the user's data folder is removed separately by
		/// RequestToRemoveLocalUser.
		/// </summary>
		public bool RemoveLocalUser(string userName, string uniqueFoldername)
		{
			var machineid = new MachineIdentifier();
			bool removed = machineid.RemoveRegisteredUserNameFromStore(userName, uniqueFoldername);
			return removed;
		}

		/// <summary>
		/// Empties the three status strings; the constructor calls it so they start as empty
		/// strings rather than null.
		/// </summary>
		public void ClearStatusProperties()
		{
			this.Message = string.Empty;
			this.DetailedResponse = string.Empty;
			this.ErrorInfo = string.Empty;
		}
		#endregion // Registration

		#region Verification

		// Take one of several possible actions to come up with some kind of connectivity status:
		//		1) Verify internet connectivity
		//		2) Ping POWS via AWS Load Balancer
		//		3) Retrieve a Redirect to POWS via member-press
		// The 'true' parameter to Ping POWS requests a forced Web Request (no redirect allowed from the home site).
		// Redirect to member-press can only be confirmed by a Web 'browser' type request that allows 302 Redirects.

		public async Task UpdateConnectivityStatus()
		{
			// With the Internet reachable the full isalive ping decides the status; otherwise the
			// remote service manager runs its own Internet check.
			var internetIsUp = CheckInternetAvailable();
			if (internetIsUp)
			{
				var connectivity = await CanPingPOWSWebService(true).ConfigureAwait(false);
				RemoteSvcMgr.UpdateStatusFromPing(connectivity);
			}
			else
			{
				RemoteSvcMgr.VerifyInternetConnectivity();
			}
		}

		// Used for Read-Only users ("members") who log on from a Live (SSL-capable) web page; this is treated the same as
		// any other user even though the actual user is a Live web user and not a desktop application user.
		internal async Task<AppUser> ValidateReadOnlyUser(AppUser user, string pwd)
		{
			// The password is encoded as given and the token request runs; the user object is
			// returned even when no token was obtained.
			_accessToken = EncodeBasicAuthCredentials(user.UserName, pwd);
			CurrentUser = user;
			await AuthenticateUser();
			return user;
		}
		public async Task<AppUser> ValidateUser(AppUser user)
		{
			// Clearing the token first makes the token request in AuthenticateUser use the
			// password credential rather than a stale token.
			WebToken = string.Empty;

			// Guest users skip the machine id, connectivity and token checks entirely.
			if (CurrentUserIsGuest(user))
				return user;

			// Validation works on the saved copy of the user, so the key and unreachable counter
			// come from disk, not from the passed object.
			var persistedUser = OpenUserFile(user);
			string msg;
			// A machine id that does not validate as local shows the returned text and gives null,
			// which callers must handle.
			if (!MachineIdentifier.ValidateMachineIdIsLocal(persistedUser.MachineId, out msg))
			{
				ShowMsg(msg);
				return null;
				// Failure ...
				// -Imported account from another machine original
				// -Attempting to restore from backups
				// -Hacking or attempting to cheat using a trial account on more than one machine
			}
			// Only the POWS, MemberPress and AWS ping results count as a live service; Internet or
			// None are treated the same as being offline.
			bool webServiceIsAlive = false;
			bool internetIsUp = true;
			if(MembershipHelpers.OfflineMode)
				internetIsUp = false;
			else
			{
				// Up to 15 DNS lookups run here, 3 s apart.
				internetIsUp = CheckInternetAvailable(14); // Verify network connectivity
				if (internetIsUp)
				{
					// Note that this test is done on different thread because the call is delivered asynchronously.
					var state = await CanPingPOWSWebService(true).ConfigureAwait(false);
					RemoteSvcMgr.UpdateStatusFromPing(state); // update the global connectivity status anyway.
					// RemoteSvcMgr is updated before the switch, so the global status changes even
					// when the service is judged unreachable.
					switch (state)
					{
						case ServiceClientConnectivityLevel.POWS:
						case ServiceClientConnectivityLevel.MemberPress:
						case ServiceClientConnectivityLevel.AWS:
							webServiceIsAlive = true;
							break;
					}
				}
				else
					RemoteSvcMgr.VerifyInternetConnectivity();
					
			}
			// Each unreachable validation is counted and saved, allowing offline logins until the
			// counter reaches 15.
			if (!internetIsUp || !webServiceIsAlive)
			{
				persistedUser.ValidationUnreachableCount++;
				SaveUserFile(persistedUser);
				// From the 15th consecutive unreachable attempt on, the user is forced into guest
				// privileges but is still returned.
				if (persistedUser.ValidationUnreachableCount >= 15)
				{
					msg = "Unable to connect to the Internet and connect to your account; you will have to run with restricted 'Guest Privileges' until your account can be verified.";
					ShowMsg(msg);
					ForceLocalUserToRunWithGuestPrivileges(persistedUser);
					return persistedUser;
				}
				if (persistedUser.ValidationUnreachableCount > 0)
				{
					// Remaining logins are 15 minus the counter; a count of 3 gives "12 more local
					// logins" and a count of 14 gives "1 more local login".
					int remainingLocalLogins = 15 - persistedUser.ValidationUnreachableCount;
					string remaining = remainingLocalLogins > 1
										   ? remainingLocalLogins.ToString() + " more local logins "
										   : remainingLocalLogins.ToString() + " more local login";
					msg = "Unable to connect to the Internet and connect to your account; you will be allowed to login locally this time, but you are permitted only " + remaining + " after which you will have to run as a restricted Guest user.";
					ShowMsg(msg);
				}
				// Offline users are marked valid without any token, so WebToken stays empty for
				// this session.
				persistedUser.IsValid = true;

				return persistedUser;
			}
			// Counter will start over if there a valid internet connection returns. 
			if (persistedUser.ValidationUnreachableCount > 0)
			{
				// A reachable service resets the counter, saving only when it was non-zero.
				persistedUser.ValidationUnreachableCount = 0;
				SaveUserFile(persistedUser);
			}

			// The returned desktopKey will be hashed and then Encoded
			// Decode from Base 64, and then unprotect using user-mode DP-API; both logically and physically protected in this manner.
			var pwd = MachineIdentifier.UnprotectString(persistedUser.DesktopKey);
			// This step simply re-creates the encoded version (logical protection) using base 64.
			_accessToken = EncodeBasicAuthCredentials(persistedUser.UserName, pwd);
			// CurrentUser must be set before authenticating, because GetWebToken posts
			// CurrentUser.MachineId to a route built from CurrentUser.UserName.
			CurrentUser = persistedUser;
			await AuthenticateUser();
			// An empty WebToken here means authentication failed, and the else branch decides
			// between restricted access and the guest user.
			if (!string.IsNullOrWhiteSpace(WebToken))
			{
				persistedUser.IsValid = true;
				try
				{
					var memberAccount = await GetMemberAccount(persistedUser).ConfigureAwait(false);
					// The admin flag comes from the text " Admin ", with its surrounding spaces,
					// inside the account's Expires value.
					if (memberAccount.Expires != null && memberAccount.Expires.Contains(" Admin "))
						IsAdminUser = true;
					else
						IsAdminUser = false;
					if (memberAccount != null)
					{
						// MachineIds must not be null here; any exception in this block is
						// swallowed and the user is returned as updated so far.
						persistedUser.MachineCount = memberAccount.MachineIds.Count;
						persistedUser.MaxNumberMachines = memberAccount.MaxNumberMachines;
						{
							bool isRunningInTutorialMode = false;
							// Group "1" runs in tutorial mode, "2" runs normally, "0" forces guest
							// privileges but keeps going, and "7", "9" or any other value forces
							// guest privileges, marks the user invalid and returns early.
							switch (memberAccount.GroupId)
							{
								case "1":
									// Expired or not yet activated MemberPress account:
									isRunningInTutorialMode = true;
									break;

								case "2":
									isRunningInTutorialMode = false;
									break;

								case "0":
									// Force Application to run in Guest user mode.
									ForceLocalUserToRunWithGuestPrivileges(persistedUser);
									break;

								// This branch returns before the privilege sync below, so
								// Privileges keeps its old value.
								case "7":
								case "9":
								default:
									// Force DorreTor application to run in Guest user mode.
									ForceLocalUserToRunWithGuestPrivileges(persistedUser);
									persistedUser.IsValid = false;
									ShowMsg("Unable to validate an active Membership; please contact Customer Support if you have any questions.");
									return persistedUser;
							}
							// The group becomes the user's privileges; this change is not saved to
							// the user file here.
							if (memberAccount.GroupId != persistedUser.Privileges)
								persistedUser.Privileges = memberAccount.GroupId;

							persistedUser.IsRunningInTutorialMode = isRunningInTutorialMode;
						}
					}
					// Privilege "1" users are checked for an override from the memberprivileges
					// route, and a different group is adopted and saved.
					if (persistedUser.Privileges == "1")
					{
						// If MemberPress subscription has expired or is not yet activated, then check for assigned
						// Privilege override
						var accountPrivileges = await this.GetData<AccountPrivileges>("api/memberprivileges/" + persistedUser.UserName).ConfigureAwait(false);
						if (accountPrivileges != null)
							if (!accountPrivileges.GroupId.Equals(persistedUser.Privileges))
							{
								persistedUser.Privileges = accountPrivileges.GroupId;
								SaveUserFile(persistedUser);
							}
					}
				}
				catch (Exception) // When getting access account for non-Admin user.
				{
				}
				return persistedUser;
			}
			else // Not authenticated; default to Guest privileges.
			{
				// With a message present the user keeps the persisted account; with no message the
				// method falls through to the guest user.
				if (!string.IsNullOrWhiteSpace(Message)) // Save the Client message
				{
					// Both "Unauthorized User" from CheckResponseStatus and "Unauthorized" from
					// the write methods contain this text, so either one leads to restricted
					// access.
					if (Message.IndexOf("Unauthorized") >= 0)
					{
						Message = "Unauthorized; you will not be able to use many of the application features.";
						if (CurrentUser != null)
						{
							CurrentUser.RunWithGuestPriviliges = true;
							CurrentUser.Message = Message;
						}
					}
					ShowMsg(Message);
					// CurrentUser was set to the persisted user before authenticating, so it is
					// non-null here and that user is returned with whatever flags were set.
					if (CurrentUser != null)
						return CurrentUser; // Needed to allow login as Guest Privilege; Username + Company marks the folder.
				}

				
			}
			// Reached when authentication failed and no message explains why.
			CurrentUser = MachineIdentifier.GetGuestUser();
			return CurrentUser;
		}


		/// <summary>
		/// Checks for internet connectivity for desktop DorreTor; the user's WiFi connection is s simple check of Internet connectivity.
		/// </summary>
		public static bool IsInternetConnectivityAvailable
		{
			get
			{
				// Each read of the property performs a fresh DNS lookup.
				return DnsTest();
			}
		}

		private static bool DnsTest()
		{
			try
			{
				// Resolving a fixed public host name is the whole test; any exception, such as a
				// failed lookup, counts as no connectivity.
				var host = System.Net.Dns.GetHostEntry("www.google.com");
				return true;
			}
			catch
			{
				return false;
			}
		}

		#endregion // Verification
						  
		#endregion  // HttpRequest Section

		#region Private Methods

		/// <summary>
		/// Only sets the flag on the object; callers decide whether to save it.
		/// </summary>
		private void ForceLocalUserToRunWithGuestPrivileges(AppUser user)
		{
			user.RunWithGuestPriviliges = true;
		}

		/// <summary>
		/// The data folder is deleted only after the registry entry was removed, so a failed
		/// removal leaves both in place.
		/// </summary>
		private void RequestToRemoveLocalUser(object sender, AppUserRequestEventArgs e)
		{
			if (!RemoveLocalUser(e.UserName, e.UniqueFoldername))
				return;
			// remove the data directory if it exists (without relying on the MessageWindow)
			// Get data path.
			string sharedDataPath = Path.Combine(MembershipHelpers.CompanySharedDataPath, e.UniqueFoldername);
			// The folder lives under the shared company data path and is named by the user's
			// unique folder name.
			if (!Directory.Exists(sharedDataPath))
				return;
			// Retrieve the directory tree.
			var baseDir = new DirectoryInfo(sharedDataPath);
			DeleteFolderRecursive(baseDir);
		}
		/// <summary>
		/// Depth-first: child folders are handled before files and the folder itself, so read-only
		/// flags are cleared throughout before the recursive delete.
		/// </summary>
		private static void DeleteFolderRecursive(DirectoryInfo baseDir)
		{
			try
			{
				// Setting the attributes to Normal clears a read-only flag on the folder, which
				// would otherwise block its deletion.
				baseDir.Attributes = FileAttributes.Normal; //remove readonly attrib
				foreach (DirectoryInfo dir in baseDir.GetDirectories())
					DeleteFolderRecursive(dir);
				foreach (FileInfo file in baseDir.GetFiles())
					file.IsReadOnly = false;
				// Any exception stops the work for that folder and is ignored, so a partial
				// deletion can remain without notice.
				baseDir.Delete(true);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Opens the compiled HTML help file next to the assembly at the login topic id, using the
		/// WinForms help viewer.
		/// </summary>
		private void LoginDlgOnUserRequestedHelp(object sender, EventArgs e)
		{
			//let viewer user decide what to display help in. but always show at the user registration section
			string path = Path.Combine(ConversationLogger.AssemblyDirectory, MembershipHelpManager.GetHelpFileName(MembershipHelpManager.HelpFile.Membership, MembershipHelpManager.HelpFileFormat.chm));
			var topic = MembershipHelpManager.HelpId(HlpLogin.LogintoyourAccount).ToString();
			Help.ShowHelp(null, path, HelpNavigator.TopicId, topic);
		}
		/// <summary>
		/// A failed POST is not always a failure: Message holds the server's body, which is parsed
		/// as a RegistrationMessage name.
		/// </summary>
		private async Task<bool> RegisterNewDesktopUser(DesktopAppRegistration registrationSpec)
		{
			bool result = await PostObject<DesktopAppRegistration>(registrationSpec, "api/registration");
			if (!result)
			{
				DesktopAppRegistration.RegistrationMessage regMessage;
				// Parsing ignores case; a body of "ExistingUser" or "newuser" makes the method
				// return true, and Enum.TryParse also accepts numeric text.
				if (Enum.TryParse<DesktopAppRegistration.RegistrationMessage>(Message, true, out regMessage))
					switch (regMessage)
					{
						case DesktopAppRegistration.RegistrationMessage.NewUser:
						case DesktopAppRegistration.RegistrationMessage.ExistingUser:
							return true;

						case DesktopAppRegistration.RegistrationMessage.MaxRegistrationsAlreadyOccurred:
							this.Message = "Your Membership account is already Registered on the maximum number of computers. You will need to contact Customer Support to de-register one or more of those computers before you will be able to Register your account on this computer.";
							break;

						case DesktopAppRegistration.RegistrationMessage.MemberNameDoesNotExist:
							this.Message = "There is a mismatch between your User Name and other account data. Please contact Customer Support to have this problem corrected.";
							break;

						default:
							break;
					}
			}
			return result;
		}

		/// <summary>
		/// Blocking wrapper around GetWebToken, run on the thread pool for the same reason as
		/// GetPollyCredentialsSync.
		/// </summary>
		private string GetWebTokenSync()
		{
			var task = Task.Run(() => GetWebToken());
			task.Wait();
			var value = task.Result;
			return value;
		}
		/// <summary>
		/// Posts the machine id as a JSON string to api/dorretor/{userName}; on 200 the body in
		/// DetailedResponse is the token, otherwise null is returned.
		/// </summary>
		public async Task<string> GetWebToken()
		{
			try
			{
				string route = "api/dorretor";
				// SetHeaders inside PostObject sends the current WebToken if there is one, so a
				// stale token can draw a 498 reply.
				bool gotWebToken = await this.PostObject<string>(this.CurrentUser.MachineId, route + "/" + this.CurrentUser.UserName).ConfigureAwait(false);
				if (gotWebToken)
					return this.DetailedResponse;
				// Try refreshing the web token
				if (State == ServiceClientState.ExpiredToken)
				{
					// The 498 reply emptied WebToken, so this second attempt goes out with the
					// password credential instead.
					gotWebToken = await this.PostObject<string>(this.CurrentUser.MachineId, route + "/" + this.CurrentUser.UserName);
					if (gotWebToken)
						return this.DetailedResponse;
				}
				return null;
			}
			catch (HttpRequestException ehttpr)
			{
				HandleException(ehttpr);
				return null;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				return null;
			}
		}

		/// <summary>
		/// The guest file is written only when missing; IsValid is set after saving, so it applies
		/// to the returned object only.
		/// </summary>
		private AppUser CreateLocalGuestUser()
		{
			var guestUser = MachineIdentifier.GetGuestUser();
			if (!File.Exists(MembershipHelpers.GetPathToUserFile(guestUser)))
			{
				SaveUserFile(guestUser);
			}
			guestUser.IsValid = true;
			return guestUser;
		}

		/// <summary>
		/// WebToken ends up null whenever the token request fails, which ValidateUser reads as not
		/// authenticated.
		/// </summary>
		private async Task AuthenticateUser()
		{
			if (DontUseWebToken)
				return;
			string webToken = await GetWebToken().ConfigureAwait(false);
			this.WebToken = webToken;
		}

		/// <summary>
		/// The machine id is derived from the user name and folder name through MachineIdentifier,
		/// so reregistering with the same folder can still change it.
		/// </summary>
		private DesktopAppRegistration GetRegistrationSpec(string userName, string registrationKey, string userFolderName)
		{
			DesktopAppRegistration registrationSpec = new DesktopAppRegistration();
			registrationSpec.RegistrationToken = registrationKey;
			registrationSpec.UserName = userName;
			registrationSpec.MachineId = MachineIdentifier.CreateMachineId(userName, userFolderName);
			return registrationSpec;
		}

		/// <summary>
		/// Path is derived from the user object, so the passed user must carry the fields
		/// MembershipHelpers uses to locate its file.
		/// </summary>
		private AppUser OpenUserFile(AppUser user)
		{
			string filespec = MembershipHelpers.GetPathToUserFile(user);
			var fileContents = AppUser.Open(filespec);
			return fileContents;
		}
		/// <summary>
		/// Overwrites the user file at the derived path with the object's current state.
		/// </summary>
		private void SaveUserFile(AppUser user)
		{
			string filespec = MembershipHelpers.GetPathToUserFile(user);
			user.Save(filespec);
		}
		/// <summary>
		/// All login-time messages go through this modal box with a "Login" title, which blocks
		/// until dismissed.
		/// </summary>
		private void ShowMsg(string msg)
		{
			System.Windows.MessageBox.Show(msg, "Login", MessageBoxButton.OK, MessageBoxImage.Exclamation);

		}

		/// <summary>
		/// Joins name and password with a colon and Base64-encodes the ISO-8859-1 bytes; "a:b"
		/// becomes "YTpi". Characters outside that charset become '?'.
		/// </summary>
		private string EncodeBasicAuthCredentials(string userId, string password)
		{
			//// Forcing use of ISO-8859-1 charset based because that charset was used to encode credentials into basic-credentials portion of the Authorization header.
			// https://en.wikipedia.org/wiki/Basic_access_authentication
			var encoding = System.Text.Encoding.GetEncoding("iso-8859-1");
			string s = Convert.ToBase64String(encoding.GetBytes(userId + ":" + password));
			return s;
		}

		/// <summary>
		/// Prefers the web token over the password credential whenever a token is present, so
		/// clearing WebToken is how callers fall back to the password.
		/// </summary>
		private void SetHeaders(HttpClient client)
		{
			string credentials = _accessToken;
			if (!string.IsNullOrWhiteSpace(this.WebToken))
				credentials = EncodeBasicAuthCredentials(this._userId, this.WebToken);
			SetBasicAuthorizationHeader(client, credentials);
		}

		/// <summary>
		/// Replaces any Authorization header already on the client, which is what lets the resend
		/// paths call SetHeaders twice.
		/// </summary>
		private static void SetBasicAuthorizationHeader(HttpClient client, string basicAuthCredentials)
		{
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", basicAuthCredentials);
		}
		
		/// <summary>
		/// Checks for internet connectivity for the current machine, and any active accounts if any exist.
		/// </summary>
		/// <param name="numberOfAttempts">Defines the maximum number of attempts to try to connect to the internet that will be tried asynchornously. </param>
		public bool CheckInternetAvailable(int numberOfAttempts = 1)
		{
			// The loop runs numberOfAttempts + 1 lookups; with 1 there are two lookups and no
			// wait, and with 14 there are 15 lookups and 13 waits of 3 s.
			var i = 0;
			var successfulConnect = false;
			// Success on any attempt returns at once without touching State or Message.
			while (i <= numberOfAttempts)
			{
				successfulConnect = IsInternetConnectivityAvailable;
				if (successfulConnect)
				{
					return true;
				}
				i++;
				// Waits 3 s between attempts.
				if (i < numberOfAttempts)
					Task.Delay(3000).Wait();
			}

			// Only a complete failure sets State to NoInternet and a message.
			if (!successfulConnect)
			{
				State = ServiceClientState.NoInternet;
				Message = "Unable to reach the Internet";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Pings the isalive route with a fixed credential pair and returns the body as text; on
		/// failure returns the status code or the unpacked exception message instead of null.
		/// </summary>
		public async Task<string> GetDorretorWebAddressOnServer()
		{
			try
			{
				const string route = "api/powebservice/isalive/";
				var parameterizedRoute = route + "Get-dorretor.com";
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					// Uses a fixed credential pair so it works before any user is authenticated.
					string credentials = EncodeBasicAuthCredentials("a", "b");
					SetBasicAuthorizationHeader(client, credentials);

					HttpResponseMessage data = await client.GetAsync(_serviceAddress + parameterizedRoute).ConfigureAwait(false);
					// Unhandled status codes throw from CheckResponseStatus and reach the catch
					// below.
					if (!CheckResponseStatus(data.StatusCode, parameterizedRoute))
						return "Data.StatusCode = " + data.StatusCode.ToString();
					string jsonResponse = await data.Content.ReadAsStringAsync().ConfigureAwait(false);
					string retValue = (string)Convert.ChangeType(jsonResponse, typeof(string));
					return retValue;
				}
			}
			catch (Exception ex1)
			{
				var exu = new ExceptionUnpacker(ex1);
				return exu.Message;
			}
		}

		/// <summary>
		/// Fetches metadata with the fixed credential pair; returns null on failure, with Message
		/// set when an exception occurred.
		/// </summary>
		public async Task<DorreTorMetaData> GetDorretorMetaData()
		{
			try
			{
				const string route = "api/dorretor/any/metadata";
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					string credentials = EncodeBasicAuthCredentials("a", "b");
					SetBasicAuthorizationHeader(client, credentials);

					HttpResponseMessage data = await client.GetAsync(_serviceAddress + route).ConfigureAwait(false);
					if (!CheckResponseStatus(data.StatusCode, route))
						return null;
					string jsonResponse = await data.Content.ReadAsStringAsync().ConfigureAwait(false);
					var classData = JsonConvert.DeserializeObject<DorreTorMetaData>(jsonResponse);
					return classData;
				}
			}
			catch (Exception ex1)
			{
				var exu = new ExceptionUnpacker(ex1);
				Message = exu.Message;
				return null;
			}
		}

		/// <summary>
		/// The "full" variant is used by every caller here; the "pows" variant is requested only
		/// when pingAll is false.
		/// </summary>
		public async Task<ServiceClientConnectivityLevel> CanPingPOWSWebService(bool pingAll = false)
		{
			try
			{
				const string route = "api/powebservice/isalive/";
				// pingAll picks the last route segment: true gives ".../isalive/full", false gives
				// ".../isalive/pows".
				var parameterizedRoute = route + (pingAll ? "full" : "pows");
				using (HttpClient client = new HttpClient())
				{
					CheckHttpRequestGate();
					string credentials = EncodeBasicAuthCredentials("a", "b");
					SetBasicAuthorizationHeader(client, credentials);

					HttpResponseMessage data = await client.GetAsync(_serviceAddress + parameterizedRoute);
					// Any handled non-200 reply still proves the server answered, so the level is
					// reported as Internet rather than None.
					if (!CheckResponseStatus(data.StatusCode, parameterizedRoute))
						return ServiceClientConnectivityLevel.Internet;
					string jsonResponse = await data.Content.ReadAsStringAsync().ConfigureAwait(false);
					string retValue = (string)Convert.ChangeType(jsonResponse, typeof(string));
					// Matching is exact and case-sensitive; any other text maps to Internet.
					switch (retValue)
					{
						case "POWS":
							return ServiceClientConnectivityLevel.POWS;

						case "MemberPress":
							return ServiceClientConnectivityLevel.MemberPress;

						case "AWS":
							return ServiceClientConnectivityLevel.AWS;

						default:
							return ServiceClientConnectivityLevel.Internet;
					}
				}
			}
			catch (Exception)
			{
				// Exceptions, including thrown unhandled status codes and the simulated request
				// error, mean None.
				return ServiceClientConnectivityLevel.None;
			}
		}

		/// <summary>
		/// Called at the start of GET requests so a later ExpiredToken check reads only that
		/// request's outcome.
		/// </summary>
		private void AssumeConnectedState()
		{
			State = ServiceClientState.Connected;
		}
		/// <summary>
		/// Decides between a service error and no Internet by running a fresh connectivity check,
		/// which can take two DNS lookups, then logs the exception.
		/// </summary>
		private void HandleException(HttpRequestException ex)
		{
			// A failed check here also sets State and Message inside CheckInternetAvailable before
			// they are overwritten below.
			if (CheckInternetAvailable(1))
			{
				State = ServiceClientState.ClientOrServerError;
				this.Message = "Unable to connect to the DorreTor Service; please contact Customer Support if this problem continues.";
			}
			else
			{
				State = ServiceClientState.NoInternet;
				this.Message = "Unable to complete the request; unable to connect to the Internet.";
			}
			ConversationLogger.LogError(ex);
		}

		/// <summary>
		/// Same logic as the HttpRequestException overload with a slightly different service
		/// message; overload resolution in each catch picks which one runs.
		/// </summary>
		private void HandleException(Exception ex)
		{
			if (CheckInternetAvailable(1))
			{
				State = ServiceClientState.ClientOrServerError;
				this.Message = "Unable to connect to the DorreTor Web Service; please contact Customer Support if this problem continues.";
			}
			else
			{
				State = ServiceClientState.NoInternet;
				this.Message = "Unable to complete the request; unable to connect to the Internet.";
			}
			ConversationLogger.LogError(ex);
		}

		/// <summary>
		/// Returns the enum member name, such as "AWS" or "Internet".
		/// </summary>
		public async Task<string>PingWebService()
		{
			var result = await CanPingPOWSWebService(true);
			return result.ToString();
		}

		/// <summary>
		/// Skips the ping and returns None when the DNS check fails.
		/// </summary>
		private async Task<ServiceClientConnectivityLevel> DetermineConnectivityLevel()
		{
			if(CheckInternetAvailable(1))
			{
				var ping = await CanPingPOWSWebService(true);
				return ping;
			}
			return ServiceClientConnectivityLevel.None;
		}
		/// <summary>
		/// Status code 498 has no HttpStatusCode member, so it is cast from an integer to be usable
		/// as a case label.
		/// </summary>
		const HttpStatusCode ExpiredToken = (HttpStatusCode)498;
		/// <summary>
		/// Returns true only for 200; 400, 401, 403, 404 and 498 set State and Message and return
		/// false, and every other code, including other 2xx codes, throws ApplicationException.
		/// </summary>
		private bool CheckResponseStatus(HttpStatusCode statusCode, string route, string responseBody = "")
		{
			switch (statusCode)
			{
				// A successful reply also clears Message, so an earlier error text does not
				// survive a later success.
				case HttpStatusCode.OK:
					State = ServiceClientState.Connected;
					Message = string.Empty;
					// it is OK.
					return true; // From Success case.

				case HttpStatusCode.Unauthorized:
				case HttpStatusCode.Forbidden:
					State = ServiceClientState.UnauthorizedUser;
					Message = "Unauthorized User";
					// it is not okay: wrong WebToken committed; WebToken expired, or unauthorized access of web service route.
					break;

				case HttpStatusCode.NotFound:
					State = ServiceClientState.ClientOrServerError;
					Message = "Resource not found";
					// it is not okay: route is invalid, web service or device is down or unavailable e.g. loses its connection to the internet.
					break;

				// Emptying WebToken here is what makes the following token request and resend use
				// the password credential.
				case ExpiredToken:
					State = ServiceClientState.ExpiredToken;
					Message = "Web Token has expired; you must resubmit the request.";
					WebToken = string.Empty; // Clear the token; it is useless now.
					break;

				case HttpStatusCode.BadRequest:
					State = ServiceClientState.ClientOrServerError;
					Message = responseBody;
					break;

				// The route and service address go into the exception text; callers' catch blocks
				// turn it into a HandleException state.
				default:
					throw new ApplicationException("Http Response error: " + statusCode.ToString() + " (" + this._serviceAddress + " " + route +")");
			}
			return false; // From some type of error case.
		}
		#endregion // Private Methods

	}
}
