/*
 * Runs the service client against an HTTP server started on the port of the configured web service
 * address, with the AWS region and STS endpoint variables pointed at it. StandInService is the
 * class fixture: xUnit builds it once for all the tests in ServiceClientTests and disposes it
 * afterwards, while each test gets a new instance, its own temporary folder and OfflineMode reset
 * to false. MemberClient gives a client carrying a user, web token and secret; clients built from
 * an address alone act as anonymous or guest. Most tests save through the client, read back
 * through it, and then check the server's records or the client's State and Message.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CoreAudioApi;
using MembershipModels;
using MembershipModels.Flashcards;
using MembershipModels.Mergeables;
using MembershipServicesClient;
using MembershipWebServiceStandIn;
using PortalHelpMgr;
using Xunit;

namespace PrepMembershipSetup.Tests
{
  /// <summary>The web service stand-in at the address of the tests' WebServiceAddress setting, and AWS STS pointed at it.</summary>
  public sealed class StandInService : IDisposable
  {
    /// <summary>
    /// The voices folder is filled before the server starts, so the main conversations description
    /// is there to be fetched.
    /// </summary>
    public StandInService()
    {
      Address = MembershipHelpers.WebServiceAddress;
      Voices = new TempFolder();
      File.WriteAllText(Voices.File(VoicesData.MainConversationsDescriptionsKey), "main conversations");
      Server = new StandInServer(new Uri(Address).Port, Voices.Path);
      Server.Start();
      // The environment variables send the AWS SDK's region and STS calls to the local server, so
      // temporary credentials are issued there.
      Environment.SetEnvironmentVariable("AWS_REGION", "us-east-1");
      Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_STS", Address);
    }

    public string Address { get; }
    public StandInServer Server { get; }
    public TempFolder Voices { get; }

    /// <summary>
    /// Both the server and the voices folder are released once, after the last test in the class.
    /// </summary>
    public void Dispose()
    {
      Server.Dispose();
      Voices.Dispose();
    }
  }

  public class ServiceClientTests : IClassFixture<StandInService>, IDisposable
  {
    private readonly StandInService _service;
    private readonly TempFolder _folder = new TempFolder();

    public ServiceClientTests(StandInService service)
    {
      _service = service;
      // OfflineMode is static and some tests switch it on, so it is reset at the start of each
      // test and again in Dispose.
      MembershipHelpers.OfflineMode = false;
    }

    public void Dispose()
    {
      MembershipHelpers.OfflineMode = false;
      _folder.Dispose();
    }

    /// <summary>A member's client as the program holds it once the log-in has passed.</summary>
    private ServiceClient MemberClient(string userName = "ana")
    {
      // The machine id is built from the same user name and folder, so ValidateMachineIdIsLocal
      // accepts it on this computer.
      var user = new AppUser { UserName = userName, UniqueFolderName = userName + "-folder", MachineId = MachineIdentifier.CreateMachineId(userName, userName + "-folder") };
      return new ServiceClient(_service.Address, user, "web-token", "secret");
    }

    private string DataFile(string name, string text)
    {
      var file = _folder.File(name);
      File.WriteAllText(file, text);
      return file;
    }

    [Fact]
    public async Task LivenessAndMetadataComeFromTheService()
    {
      var client = new ServiceClient(MembershipHelpers.WebServiceAddress);
      // Ping answers "POWS", and CanPingPOWSWebService maps that answer to the POWS level.
      Assert.Equal("POWS", await client.PingWebService());
      Assert.Equal(ServiceClient.ServiceClientConnectivityLevel.POWS, await client.CanPingPOWSWebService());
      // GetConnectivityLevel also depends on general internet access, so the expected level
      // follows IsInternetConnectivityAvailable.
      var expected = ServiceClient.IsInternetConnectivityAvailable ? ServiceClient.ServiceClientConnectivityLevel.POWS : ServiceClient.ServiceClientConnectivityLevel.None;
      Assert.Equal(expected, await client.GetConnectivityLevel());
      Assert.Equal(_service.Address, await client.GetDorretorWebAddressOnServer());
      var metaData = await client.GetDorretorMetaData();
      Assert.Equal(_service.Address, metaData.NextPowsUri);
      Assert.Equal("support@vendor.example", metaData.CustomerServiceEmail);

      var spaces = client.RemoteSvcMgr;
      spaces.RemoteSpaceHierarchy.Available = true;
      // Each ping level sets which remote spaces are available: at POWS, S3 is unavailable; at
      // AWS, MemberPress is available; at None, POWS itself is unavailable.
      spaces.UpdateStatusFromPing(ServiceClient.ServiceClientConnectivityLevel.POWS);
      Assert.False(spaces.RemoteSpaceHierarchy.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonS3).Available);
      spaces.UpdateStatusFromPing(ServiceClient.ServiceClientConnectivityLevel.AWS);
      Assert.True(spaces.RemoteSpaceHierarchy.GetRemoteSpace(RemoteSpace.RemoteSpaceType.MemberPress).Available);
      spaces.UpdateStatusFromPing(ServiceClient.ServiceClientConnectivityLevel.None);
      Assert.False(spaces.RemoteSpaceHierarchy.GetRemoteSpace(RemoteSpace.RemoteSpaceType.POWS).Available);
    }

    [Fact]
    public async Task SupportMailReachesTheService()
    {
      await new ServiceClient(_service.Address).SendEmail(new MailMessageLite2 { Subject = "Direct", Body = "hello" });
      // The support helper sends through the service as well; the report reaches the configured
      // support address with the details as its body.
      await MembershipHelpers.SendErrorMessageToSupport("Crash report", "details", false);

      Assert.Contains(_service.Server.Mail, m => m.Subject == "Direct" && m.Body == "hello");
      var report = _service.Server.Mail.Single(m => m.Subject == "Crash report");
      Assert.Equal("support@vendor.example", report.ToAddress);
      Assert.Equal("details", report.Body);
    }

    [Fact]
    public async Task RegistrationIsRefused()
    {
      // CreateDesktopUser shows a WPF message box on refusal, so under Mono the test follows its
      // registration step, which it calls first.
      var client = new ServiceClient(_service.Address);
      var spec = new DesktopAppRegistration { UserName = "nuevo", RegistrationToken = "KEY", MachineId = MachineIdentifier.CreateMachineId("nuevo", "f") };
      // The server refuses the registration: PostObject returns false, Message holds the refusal
      // reason's name, and the state becomes ClientOrServerError.
      Assert.False(await client.PostObject(spec, "api/registration"));
      Assert.Equal(nameof(DesktopAppRegistration.RegistrationMessage.MemberNameDoesNotExist), client.Message);
      Assert.Equal(ServiceClient.ServiceClientState.ClientOrServerError, client.State);

      // RegisterNewDesktopUser is private, so it is called by reflection; after a refusal the user
      // name is not stored among the local registered users.
      var register = typeof(ServiceClient).GetMethod("RegisterNewDesktopUser", BindingFlags.NonPublic | BindingFlags.Instance);
      Assert.False(await (Task<bool>)register.Invoke(client, new object[] { spec }));
      Assert.StartsWith("There is a mismatch between your User Name", client.Message);
      Assert.DoesNotContain(new MachineIdentifier().RetrieveRegisteredUserNames(), u => u.UserName == "nuevo");

      // An anonymous client gets no web token.
      Assert.Null(await client.GetWebToken());
    }

    [Fact]
    public async Task GuestAndOfflineLogIns()
    {
      var client = new ServiceClient(_service.Address);
      var guest = MachineIdentifier.GetGuestUser();
      // The guest is returned as the same instance without calling the server, and the web token
      // stays empty.
      Assert.Same(guest, await client.ValidateUser(guest));
      Assert.True(client.CurrentUserIsGuest(guest));
      Assert.Equal(string.Empty, client.WebToken);

      // Offline, each log-in is counted in the user's file before the message box (WPF) says how
      // many remain.
      MembershipHelpers.OfflineMode = true;
      var user = new AppUser { UserName = "luis", UniqueFolderName = "luis-folder", MachineId = MachineIdentifier.CreateMachineId("luis", "luis-folder") };
      user.Save(MembershipHelpers.GetPathToUserFile(user));
      // The offline log-in throws before returning, yet the unreachable count saved in the user's
      // file has already gone up to 1.
      await Assert.ThrowsAsync<FileNotFoundException>(() => client.ValidateUser(user));
      Assert.Equal(1, AppUser.Open(MembershipHelpers.GetPathToUserFile(user)).ValidationUnreachableCount);

      user.MachineId = "not a machine id";
      user.Save(MembershipHelpers.GetPathToUserFile(user));
      // With a machine id that is not local, the count read back from the file is 0.
      await Assert.ThrowsAsync<FileNotFoundException>(() => client.ValidateUser(user));
      Assert.Equal(0, AppUser.Open(MembershipHelpers.GetPathToUserFile(user)).ValidationUnreachableCount);
    }

    [Fact]
    public void MachineIdAndLocalUsers()
    {
      var id = MachineIdentifier.CreateMachineId("marta", "marta-folder");
      // A machine id parses back into user name, folder and the current computer's name.
      Assert.True(MachineIdentifier.ParseMachineId(id, out var name, out var folder, out var computer));
      Assert.Equal(new[] { "marta", "marta-folder", Environment.MachineName }, new[] { name, folder, computer });
      Assert.True(MachineIdentifier.ValidateMachineIdIsLocal(id, out var message));
      // An id naming another host is not local and comes with a message.
      Assert.False(MachineIdentifier.ValidateMachineIdIsLocal("abc*host", out message));
      Assert.NotEmpty(message);
      Assert.Equal("clave:1", MachineIdentifier.UnprotectString(MachineIdentifier.ProtectString("clave:1")));

      var store = new MachineIdentifier();
      store.StoreRegisteredUserName("marta", "marta-folder");
      store.StoreRegisteredUserName("pablo", "pablo-folder");
      // Storing the same user name in other case replaces the earlier entry, so only the new
      // spelling and folder remain.
      store.StoreRegisteredUserName("MARTA", "marta-new");
      var users = store.RetrieveRegisteredUserNames();
      Assert.Equal("marta-new", users.Single(u => u.UserName == "MARTA").UniqueFolderName);
      Assert.DoesNotContain(users, u => u.UserName == "marta");
      // Removal needs the folder to match; with another folder nothing is removed.
      Assert.False(store.RemoveRegisteredUserNameFromStore("pablo", "other-folder"));

      var client = new ServiceClient(_service.Address);
      Assert.True(client.RemoveLocalUser("pablo", "pablo-folder"));
      Assert.DoesNotContain(store.RetrieveRegisteredUserNames(), u => u.UserName == "pablo");

      var profile = new AppUser { UserName = "marta", UniqueFolderName = "marta-new", Privileges = "2" };
      var file = MembershipHelpers.GetPathToUserFile(profile);
      // The user file lives at the shared data path, under the user's folder, as AppUser.dat.
      Assert.Equal(Path.Combine(MembershipHelpers.CompanySharedDataPath, "marta-new", "AppUser.dat"), file);
      profile.Save(file);
      // A user saved with privileges of "2" reads back as having completed the tutorial.
      Assert.True(AppUser.Open(file).HasCompletedTutorial);
    }

    [Fact]
    public async Task PackagesAreStoredAndReadBack()
    {
      var client = MemberClient();

      var imports = new FlashcardsDataImportPackage { UserName = "ana" };
      imports.ImportFiles.Add(new FlashcardDataImportFile { Base64Filename = "a2luZGxl", Base64Data = "ZGF0YQ==", LocalFiletimeAsUTC = 637000000000, FileType = FlashcardDataImportFile.KindleFileType });
      Assert.True(await client.SaveFlashcardsImportsToServer(imports));
      // The server timestamp for imports is the latest local file time they carry, and a user with
      // no imports gives -1.
      Assert.Equal(637000000000, await client.GetFlashcardImportFilesServerTimestamp());
      var fetched = await client.GetServerVersionOfFlashcardsImports(imports.GetS3ItemName());
      Assert.Equal("ZGF0YQ==", fetched.ImportFiles.Single().Base64Data);
      Assert.Equal(-1, await client.GetFlashcardImportFilesServerTimestamp("nobody"));

      Assert.True(await client.SaveOrphanedImmersionBlockToCloud(new ImmersionBlockPackage { UserId = "ana", SerializedData = "one" }));
      Assert.True(await client.SaveOrphanedImmersionBlockToCloud(new ImmersionBlockPackage { UserId = "ana", SerializedData = "two" }));
      // Orphaned blocks come back in the order they were saved; deleting with a count of 1 removes
      // only the first.
      Assert.Equal(new[] { "one", "two" }, (await client.GetOrphanedImmersionBlocks()).Select(b => b.SerializedData));
      Assert.True(await client.DeleteOrphanedImmersionBlocks(1));
      Assert.Equal("two", (await client.GetOrphanedImmersionBlocks()).Single().SerializedData);

      Assert.True(client.SaveImmersionProjectToCloud(new ImmersionProjectPackage { UserId = "ana", ProjectId = "p1", Version = 3, SerializedData = "project" }));
      // A project is fetched by its version number and deleted by its project id, after which the
      // fetch gives null.
      Assert.Equal("project", await client.GetSerializedImmersionProjectFromCloud("3"));
      Assert.True(await client.DeleteImmersionProjectFromCloud("p1"));
      Assert.Null(await client.GetSerializedImmersionProjectFromCloud("3"));

      Assert.True(client.SaveTutorialToCloud("t1", "First steps", DataFile("tutorial.dat", "tutorial session")));
      var info = (await client.GetTutorialInfo()).Single();
      Assert.Equal(new[] { "t1", "First steps" }, new[] { info.Key, info.Value });
      // The tutorial is stored as the base64 of the source file, so the fetched data matches the
      // base64 of that file.
      Assert.Equal(MembershipHelpers.Base64EncodeFile(_folder.File("tutorial.dat")), (await client.GetTutorial("t1")).SerializedData);

      var voices = await client.GetConversationDescriptions(VoicesData.MainConversationsDescriptionsKey);
      Assert.Equal("main conversations", voices.SerializedCondpFile);
    }

    [Fact]
    public async Task FilesAreStoredAndReadBack()
    {
      var client = MemberClient();
      var text = new string('x', 60);
      var source = DataFile("source.bin", text);

      // Binary files are kept per file type: the name exists only under the type it was saved
      // with, and the list holds just that name.
      Assert.True(await client.PutBinaryFileOnS3(source, "pic1", BinaryFileType.Image));
      Assert.True(await client.BinaryFileExistsOnS3("pic1", BinaryFileType.Image));
      Assert.False(await client.BinaryFileExistsOnS3("pic2", BinaryFileType.Image));
      Assert.True(await client.GetBinaryFileFromS3(_folder.File("pic.bin"), "pic1", BinaryFileType.Image));
      Assert.Equal(text, File.ReadAllText(_folder.File("pic.bin")));
      Assert.Equal(new[] { "pic1" }, await client.GetListOfBinaryFilesOnS3(BinaryFileType.Image));
      await client.PutBinaryFileOnS3(source, "news1", BinaryFileType.PortalMessage);
      // Without a name, GetPortalMessageFile returns the name of the message file; given a name,
      // it downloads the file and returns its local path.
      Assert.Equal("news1", await client.GetPortalMessageFile());
      Assert.Equal(text, File.ReadAllText(await client.GetPortalMessageFile("news1")));

#pragma warning disable CS0612
      Assert.True(await client.PutVoiceCoachPerson(source, "Ana", "coach1", "1"));
      Assert.True(await client.GetVoiceCoach("coach1", _folder.File("coach.bin")));
#pragma warning restore CS0612
      Assert.Equal(text, File.ReadAllText(_folder.File("coach.bin")));

      Assert.True(await client.PutMiscellaneousData(source, "settings"));
      Assert.True(await client.GetMiscellaneousData("settings", _folder.File("misc.bin")));
      Assert.False(await client.GetMiscellaneousData("missing", _folder.File("none.bin")));
      // A missing item gives false, and Message names the item and the data kind.
      Assert.Equal("missing not found S3: Miscellaneous data", client.Message);

      Assert.True(await client.PutLorreZoData(source, "history", 5));
      // A read succeeds only when the stored version is newer than the one given: 5 against 4
      // downloads, while 5 against 5 gives "NoNewerVersion:5".
      Assert.True(await client.GetLorreZoData("history", _folder.File("lorrezo.bin"), 4));
      Assert.Equal(text, File.ReadAllText(_folder.File("lorrezo.bin")));
      Assert.False(await client.GetLorreZoData("history", _folder.File("lorrezo2.bin"), 5));
      Assert.Equal("NoNewerVersion:5", client.Message);
      Assert.True(await client.PutApolinarData(source, "history", 2));
      Assert.True(await client.GetApolinarData("history", _folder.File("apolinar.bin"), 1));
      // An Apolinar name never stored gives TransportPackage.DataNotFound as the message.
      Assert.False(await client.GetApolinarData("other", _folder.File("apolinar2.bin"), 1));
      Assert.Equal(TransportPackage.DataNotFound, client.Message);
    }

    [Fact]
    public async Task MergeableObjectsAreListedFetchedAndDeleted()
    {
      var client = MemberClient();
      var package = new TransportPackage(TransportPackage.WebServicePurpose.PutObject, TransportPackage.MergeableResource.ApolinarCustomData, new DateTime(2026, 5, 6, 7, 8, 9))
      { UserId = "ana", Name = "Custom", VersionNumber = 10001, SerializedData = "merge me", Uri = "api/mergeables" };
      // The object is stored under its storage id; listing by user and resource code finds it, and
      // it is fetched or deleted by the id appended to the URI.
      Assert.True(client.PutSerializedMergeableObjectSync(package));
      var id = package.GetStorageId();

      var list = new TransportPackage { Uri = "api/mergeables/ana/10" };
      Assert.Equal("Custom", (await client.GetListOfMergeableObjects(list)).Single().Name);
      Assert.Equal(10001, client.GetListOfMergeableObjectsSync(list).Single().VersionNumber);
      Assert.Equal("merge me", client.GetSerializedMergeableObjectSync(new TransportPackage { Uri = "api/mergeables/" + id }).SerializedData);
      Assert.True(client.DeleteMergeableObjectsSync("api/mergeables/" + id));
      Assert.Empty(await client.GetListOfMergeableObjects(list));
      // After deletion, the list is empty and the fetch gives null.
      Assert.Null(client.GetSerializedMergeableObjectSync(new TransportPackage { Uri = "api/mergeables/" + id }));
    }

    [Fact]
    public async Task CredentialsAndTemporaryAwsSession()
    {
      var client = MemberClient();
      var polly = await client.GetPollyCredentials();
      // The Polly key starts with AKIA, the prefix of long-term AWS access keys, while the
      // temporary key below starts with ASIA.
      Assert.StartsWith("AKIA", polly.Key);
      Assert.NotEmpty(polly.Value);
      // Both dictionary services give three credential parts, none of them empty for Oxford.
      Assert.Equal(3, (await client.GetDictionaryWebServiceCredentials(IxtaTo.SpanishDictionary.Oxford)).Count(c => c.Length > 0));
      Assert.Equal(3, (await client.GetCredentialsFromWebService(MembershipHelpers.ResourceType.DictionaryWebService, client.CurrentUser, IxtaTo.SpanishDictionary.Collins)).Count);
      Assert.NotEmpty((await client.GetConversationsCredentials()).Value);

      // The duration is in seconds; 900 and 3600 are accepted.
      var session = await client.GetTemporaryAwsCredentials(MembershipHelpers.ResourceType.AmazonPolly, client.CurrentUser, 900);
      var credentials = session.GetCredentials();
      Assert.StartsWith("ASIA", credentials.AccessKey);
      Assert.NotEmpty(credentials.Token);
      Assert.NotEmpty(client.GetTemporaryAwsCredentialsSync(3600).GetCredentials().Token);
      // STS refuses a session shorter than its minimum.
      await Assert.ThrowsAsync<Amazon.SecurityToken.AmazonSecurityTokenServiceException>(() => client.GetTemporaryAwsCredentials(MembershipHelpers.ResourceType.AmazonPolly, client.CurrentUser, 60));

      // Offline, both the sync and async Polly calls give "offline" and do not reach the server.
      MembershipHelpers.OfflineMode = true;
      Assert.Equal("offline", client.GetPollyCredentialsSync().Key);
      Assert.Equal("offline", (await client.GetPollyCredentials()).Value);
    }

    [Fact]
    public async Task WaitIsCutShortAndJsonRoundTrips()
    {
      var wait = new CancellableWait();
      var started = DateTime.UtcNow;
      // The 20 second delay is stopped after 50 ms; the task then returns true, well inside the
      // ten-second bound.
      var delay = wait.CancellableDelay(20000);
      await Task.Delay(50);
      wait.StopWaiting();
      Assert.True(await delay);
      Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(10));

      var mail = new MailMessageLite2 { Subject = "¿Qué tal?", Body = "bien" };
      // JSON round-trips both in memory and through a file, keeping non-ASCII text intact.
      Assert.Equal("¿Qué tal?", ServiceClient.JSonDeserialize<MailMessageLite2>(ServiceClient.JsonSerialize(mail)).Subject);
      ServiceClient.JsonSerializeToFile(mail, _folder.File("mail.json"));
      Assert.Equal("bien", ServiceClient.JSonDeserializeFromFile<MailMessageLite2>(_folder.File("mail.json")).Body);
    }

    [Fact]
    public void MicrophoneAndLanguagePack()
    {
      try
      {
        // The simulated device is static and shared, so each value changed here is restored in
        // finally for later tests.
        SimulatedCaptureDevice.Level = 0.42f;
        var info = SpeechInfo.GetMicInfo();
        Assert.True(info.MicExists);
        // A device level of 0.42 is reported as a volume of 42.
        Assert.Equal(42, info.Volume);
        Assert.False(info.IsMuted);
        Assert.Null(info.Error);

        SpeechInfo.MuteMic();
        Assert.True(SpeechInfo.GetMicInfo().IsMuted);
        SpeechInfo.UnmuteMic();
        Assert.False(SpeechInfo.GetMicInfo().IsMuted);

        SimulatedCaptureDevice.Present = false;
        // With no device present, GetMicInfo reports an error instead of throwing.
        Assert.NotNull(SpeechInfo.GetMicInfo().Error);
      }
      finally
      {
        SimulatedCaptureDevice.Present = true;
        SimulatedCaptureDevice.Muted = false;
        SimulatedCaptureDevice.Level = 1f;
      }

      var smart = SpeechInfo.GetLanguagePackInstallInstructions();
      var plain = SpeechInfo.GetLanguagePackInstallInstructions(false);
      // Both forms share the first line; in the second, the smart form marks the settings name
      // with # while the plain one quotes it.
      Assert.Equal(smart[0], plain[0]);
      Assert.Contains("#Time and Language#", smart[1]);
      Assert.Contains("'Time and Language'", plain[1]);
    }

    [Fact]
    public void HelpFileNamesAndTopics()
    {
      Assert.Equal("DorreTor Spanish Fluency Membership Help.chm", MembershipHelpManager.GetHelpFileName(MembershipHelpManager.HelpFile.Membership, MembershipHelpManager.HelpFileFormat.chm));
      Assert.Equal(MembershipHelpManager.GetHelpFileName(MembershipHelpManager.HelpFile.Portal, MembershipHelpManager.HelpFileFormat.Pdf),
        MembershipHelpManager.GetHelpFileName(MembershipHelpManager.HelpFile.Pares, MembershipHelpManager.HelpFileFormat.Pdf));
      Assert.EndsWith(".pdf", MembershipHelpManager.GetHelpFileName(MembershipHelpManager.HelpFile.Voices, MembershipHelpManager.HelpFileFormat.Pdf));
      // A HelpFile value outside the enum gives an empty name.
      Assert.Equal(string.Empty, MembershipHelpManager.GetHelpFileName((MembershipHelpManager.HelpFile)42));
      Assert.Equal(3, MembershipHelpManager.HelpId(HlpLogin.GettingStarted));
    }

    [Fact]
    public async Task ClientReportsFailedRequests()
    {
      var member = MemberClient();
      // An unknown path gives null, with state ClientOrServerError and "Resource not found".
      Assert.Null(await member.GetData<string>("api/nothing/here"));
      Assert.Equal(ServiceClient.ServiceClientState.ClientOrServerError, member.State);
      Assert.Equal("Resource not found", member.Message);

      var anonymous = new ServiceClient(_service.Address);
      // Without a user or token the server refuses, the state becomes UnauthorizedUser, and the
      // credentials come back with a null key.
      Assert.Null(await anonymous.GetData<string>("api/miscellaneous/settings"));
      Assert.Equal(ServiceClient.ServiceClientState.UnauthorizedUser, anonymous.State);
      Assert.Null((await anonymous.GetConversationsCredentials()).Key);

      // Port 1 on the loopback address refuses connections, so every call through this client
      // fails.
      var down = new ServiceClient("http://127.0.0.1:1/", member.CurrentUser, "web-token", "secret");
      Assert.Null(await down.GetData<string>("api/miscellaneous/settings"));
      Assert.Contains(down.State, new[] { ServiceClient.ServiceClientState.ClientOrServerError, ServiceClient.ServiceClientState.NoInternet });
      Assert.StartsWith("Unable to", down.Message);
      Assert.Equal(ServiceClient.ServiceClientConnectivityLevel.None, await down.CanPingPOWSWebService());
      // Only without internet access does the check run, and it is expected to take at least 3
      // seconds when given 2.
      if (!ServiceClient.IsInternetConnectivityAvailable)
      {
        var started = DateTime.UtcNow;
        Assert.False(down.CheckInternetAvailable(2));
        Assert.True(DateTime.UtcNow - started >= TimeSpan.FromSeconds(3));
      }
      var file = DataFile("unsaved.txt", "unsaved");
      // Each save through the unreachable client returns false instead of throwing.
      Assert.False(await down.SaveFlashcardsImportsToServer(new FlashcardsDataImportPackage { UserName = "ana" }));
      Assert.False(await down.PutBinaryFileOnS3(file, "pic1", BinaryFileType.Image));
#pragma warning disable CS0612
      Assert.False(await down.PutVoiceCoachPeople(file, "1"));
      Assert.False(await down.PutVoiceCoachPerson(file, "Ana", "coach1", "1"));
#pragma warning restore CS0612
      Assert.False(down.SaveTutorialToCloud("t1", "First steps", file));

      // With the simulated HTTP error on, a request to a reachable server also fails with "Unable
      // to", and the ping reports None.
      member.IsSimulatingHttpRequestError = true;
      Assert.False(await member.PutMiscellaneousData(DataFile("x.txt", "x"), "simulated"));
      Assert.StartsWith("Unable to", member.Message);
      Assert.Equal(ServiceClient.ServiceClientConnectivityLevel.None, await member.CanPingPOWSWebService());
    }
  }
}
