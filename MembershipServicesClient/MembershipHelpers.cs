using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ConversationBase;
using IxriRel;
using MembershipModels;

namespace MembershipServicesClient
{
  /// <summary>
  /// The membership folders, names and support mail shared by the member's apps. Every user's data
  /// lives in a folder named after its UniqueFolderName under the company's shared data folder.
  /// </summary>
  public static class MembershipHelpers
  {
    public enum ResourceType
    {
      AmazonPolly,
      DictionaryWebService
    }

    private const string _guestDataFolderName = "Guest";
    private const string _usersFileName = "RegisteredUsers.dat";
    private const string _userFileName = "AppUser.dat";
    private const string _portalMessageFolderName = "PortalMessages";
    private const string _webServiceAddressSetting = "WebServiceAddress";

    /// <summary>
    /// Long, medium and short names of each app, without the company name.
    /// </summary>
    private static readonly Dictionary<MembershipDesktopLocation, string[]> _appNames = new Dictionary<MembershipDesktopLocation, string[]>
    {
      { MembershipDesktopLocation.Flashcards, new[] { "Periquete for Spanish", "Periquete", "Periquete" } },
      { MembershipDesktopLocation.Tutorial, new[] { "How to Learn Spanish Tutorial", "Spanish Tutorial", "Tutorial" } },
      { MembershipDesktopLocation.Voices, new[] { "Spanish Voices", "Voices", "Voices" } },
      { MembershipDesktopLocation.Tracker, new[] { "Spanish Fluency Membership Portal", "Membership Portal", "Portal" } },
      { MembershipDesktopLocation.ProjectTracker, new[] { "Immersion Project Tracker", "Project Tracker", "Tracker" } },
      { MembershipDesktopLocation.Pares, new[] { "Apolinar for Spanish", "Apolinar", "Apolinar" } },
      { MembershipDesktopLocation.Activations, new[] { "Spanish Fluency Membership Activations", "Activations", "Activations" } },
      { MembershipDesktopLocation.LorreZo, new[] { "LorreZo for Spanish", "LorreZo", "LorreZo" } },
      { MembershipDesktopLocation.Sonrie, new[] { "Sonríe for Spanish", "Sonríe", "Sonríe" } },
      { MembershipDesktopLocation.WebDictionaries, new[] { "Spanish Web Dictionaries", "Web Dictionaries", "Dictionaries" } },
      { MembershipDesktopLocation.CreativeJournalEditor, new[] { "Creative Journal Editor", "Creative Journal", "Journal" } },
      { MembershipDesktopLocation.SpanishFluencyPrep, new[] { "Spanish Fluency Membership Setup", "Membership Setup", "Setup" } },
    };

    /// <summary>
    /// Set when the user chooses to work without the web service; no request is then made.
    /// </summary>
    public static bool OfflineMode { get; set; }

    /// <summary>
    /// The foreign language the apps teach; null means Spanish.
    /// </summary>
    public static string Language { get; set; }

    /// <summary>
    /// The membership web service, from the WebServiceAddress setting of the program's config file;
    /// without the setting, the default address of the service's metadata.
    /// </summary>
    public static string WebServiceAddress
    {
      get
      {
        var address = ConfigurationManager.AppSettings[_webServiceAddressSetting];
        if (!string.IsNullOrWhiteSpace(address))
          return address;
        var metaData = new DorreTorMetaData();
        metaData.SetDefaultValues();
        return metaData.NextPowsUri;
      }
    }

    /// <summary>
    /// The company's shared data folder, created when missing.
    /// </summary>
    public static string CompanySharedDataPath
    {
      get { return ConversationLogConfig.DefaultCompanySharedDataPath; }
    }

    public static string GetCompanyLoggingPath()
    {
      return ConversationLogConfig.DefaultLogPath;
    }

    public static string GetGuestDataFolderName()
    {
      return _guestDataFolderName;
    }

    /// <summary>
    /// The file holding the protected list of users registered on this machine.
    /// </summary>
    public static string GetPathToUsersFile()
    {
      return Path.Combine(CompanySharedDataPath, _usersFileName);
    }

    public static string GetUserFolder(AppUser user)
    {
      return Path.Combine(CompanySharedDataPath, user.UniqueFolderName);
    }

    /// <summary>
    /// The user's profile file; the user's folder is created when missing.
    /// </summary>
    public static string GetPathToUserFile(AppUser user)
    {
      return Path.Combine(CreateFolder(GetUserFolder(user)), _userFileName);
    }

    public static string GetPortalMessageFolder(AppUser user)
    {
      return CreateFolder(Path.Combine(GetUserFolder(user), _portalMessageFolderName));
    }

    /// <summary>
    /// The data folder of one app for the user, created when missing.
    /// </summary>
    public static string GetUsersAppDataPath(AppUser user, MembershipDesktopLocation location)
    {
      return CreateFolder(Path.Combine(GetUserFolder(user), location.ToString()));
    }

    /// <summary>
    /// The folder this setup program runs from, where its own files are installed.
    /// </summary>
    public static string GetMembershipDownloaderFolderPath()
    {
      return ConversationLogger.AssemblyDirectory;
    }

    public static string Base64EncodeFile(string filespec)
    {
      return DataHelpers.Base64EncodeFile(filespec);
    }

    /// <summary>
    /// False when the text is missing or not Base64, or the file cannot be written.
    /// </summary>
    public static bool Base64DecodeToFile(string base64string, string filespec)
    {
      if (string.IsNullOrEmpty(base64string))
        return false;
      try
      {
        DataHelpers.Base64DecodeToFile(base64string, filespec);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// The UFN member that names the same value, which FlowDocFormatHelperBase swaps for its
    /// display name.
    /// </summary>
    public static string NameTag(UserFriendlyNameTags tag)
    {
      return Enum.GetNames(typeof(UserFriendlyNameTags))
        .First(name => name.StartsWith("UFN") && Enum.Parse(typeof(UserFriendlyNameTags), name).Equals(tag));
    }

    /// <summary>
    /// The display name of a UFN tag; any other text comes back unchanged.
    /// </summary>
    public static string GetNameFromTag(string tag)
    {
      var field = typeof(UserFriendlyNameTags).GetField(tag ?? string.Empty);
      var attribute = field == null ? null : (EnumDisplayNameAttribute)Attribute.GetCustomAttribute(field, typeof(EnumDisplayNameAttribute));
      return attribute == null ? tag : attribute.DisplayName;
    }

    /// <summary>
    /// Long and Full give the whole name, Medium and Default the medium one, Short the shortest.
    /// </summary>
    public static string GetAppName(MembershipDesktopLocation location, AppNameVersion version)
    {
      var names = _appNames[location];
      switch (version)
      {
        case AppNameVersion.Short:
          return names[2];
        case AppNameVersion.Medium:
        case AppNameVersion.Default:
          return names[1];
        default:
          return names[0];
      }
    }

    /// <summary>
    /// Mails support through the membership web service. It runs inside the error handlers, so it
    /// never throws: a failure is only logged. With attachLogFile the session's log file goes along.
    /// </summary>
    public static async Task SendErrorMessageToSupport(string subject, string body, bool attachLogFile)
    {
      try
      {
        var metaData = new DorreTorMetaData();
        metaData.SetDefaultValues();
        var mail = new MailMessageLite2
        {
          ToAddress = metaData.CustomerServiceEmail,
          FromName = ConversationLogger.ApplicationName,
          Subject = subject,
          Body = body
        };
        var logFile = attachLogFile ? GetLogFile() : null;
        if (logFile != null)
        {
          mail.AttachmentFilename = Path.GetFileName(logFile);
          mail.Base64Attachment = Base64EncodeFile(logFile);
        }
        await new ServiceClient(WebServiceAddress).SendEmail(mail).ConfigureAwait(false);
      }
      catch (Exception ex)
      {
        ConversationLogger.LogError(ex);
      }
    }

    private static string GetLogFile()
    {
      if (ConversationLogger.Config == null)
        return null;
      ConversationLogger.Flush();
      var persistor = ConversationLogger.Config.LogPersistors.OfType<FileLogPersistor>().FirstOrDefault();
      return persistor != null && File.Exists(persistor.Filespec) ? persistor.Filespec : null;
    }

    private static string CreateFolder(string path)
    {
      if (!Directory.Exists(path))
        Directory.CreateDirectory(path);
      return path;
    }
  }
}
