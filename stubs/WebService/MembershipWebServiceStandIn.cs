// STAND-IN: the membership web service (the "api/..." routes that MembershipServicesClient.ServiceClient
// calls) and the AWS Security Token Service endpoint that the AWS SDK reaches for GetSessionToken.
// The real service can't be had here. This one listens on http://127.0.0.1:<port>/, keeps what is PUT
// or POSTed in memory and answers later GETs and DELETEs from that store. Membership is a licence
// check and stays closed: every registration is refused, and no web token, member account or
// privilege is known. Data routes ask only for Basic credentials of some user.
//
//   mono MembershipWebServiceStandIn.exe <port> [voices-folder]
//
// Point the program's WebServiceAddress setting at http://127.0.0.1:<port>/, and the AWS SDK at
// the same address with AWS_ENDPOINT_URL_STS (and a region in AWS_REGION). The voices folder holds
// the conversation description files served by api/voices/<file name>. The mergeable objects, whose
// routes their callers choose, are served at api/mergeables: PUT the package; GET
// api/mergeables/<user>/<resource tag> lists them; GET or DELETE api/mergeables/<storage id>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MembershipModels;
using MembershipModels.Flashcards;
using MembershipModels.Mergeables;
using MembershipModels.Pares;
using MembershipModels.Tracker;
using Newtonsoft.Json;

namespace MembershipWebServiceStandIn
{
  public sealed class StandInServer : IDisposable
  {
    private const string StsNamespace = "https://sts.amazonaws.com/doc/2011-06-15/";
    private const int MinimumSessionSeconds = 900;
    private const int MaximumSessionSeconds = 129600;

    private readonly HttpListener _listener = new HttpListener();
    private readonly object _lock = new object();
    private readonly Dictionary<string, string> _issuedKeys = new Dictionary<string, string>();
    private readonly Dictionary<string, FlashcardsDataImportPackage> _flashcardImports = new Dictionary<string, FlashcardsDataImportPackage>();
    private readonly List<ImmersionBlockPackage> _immersionBlocks = new List<ImmersionBlockPackage>();
    private readonly List<ImmersionProjectPackage> _projects = new List<ImmersionProjectPackage>();
    private readonly Dictionary<string, string> _binaryFiles = new Dictionary<string, string>();
    private readonly List<string> _binaryFileOrder = new List<string>();
    private readonly Dictionary<string, VoiceCoachPackage> _voiceCoach = new Dictionary<string, VoiceCoachPackage>();
    private readonly Dictionary<string, MiscellaneousDataPackage> _miscellaneous = new Dictionary<string, MiscellaneousDataPackage>();
    private readonly Dictionary<string, ApolinarDataPackage> _versionedData = new Dictionary<string, ApolinarDataPackage>();
    private readonly List<TutorialSessionPackage> _tutorials = new List<TutorialSessionPackage>();
    private readonly Dictionary<string, TransportPackage> _mergeables = new Dictionary<string, TransportPackage>();

    public StandInServer(int port, string voicesFolder = null)
    {
      Address = "http://127.0.0.1:" + port + "/";
      VoicesFolder = voicesFolder;
      Mail = new List<MailMessageLite2>();
      _listener.Prefixes.Add(Address);
    }

    public string Address { get; }
    public string VoicesFolder { get; }
    /// <summary>The support mail received, oldest first.</summary>
    public List<MailMessageLite2> Mail { get; }

    public static void Main(string[] args)
    {
      if (args.Length < 1 || !int.TryParse(args[0], out var port))
      {
        Console.WriteLine("usage: MembershipWebServiceStandIn.exe <port> [voices-folder]");
        return;
      }
      using (var server = new StandInServer(port, args.Length > 1 ? args[1] : null))
      {
        server.Start();
        Console.WriteLine("Membership web service stand-in at " + server.Address + "; press Enter to stop.");
        Console.ReadLine();
      }
    }

    public void Start()
    {
      _listener.Start();
      Task.Run(() => Listen());
    }

    public void Dispose()
    {
      if (_listener.IsListening) _listener.Stop();
      _listener.Close();
    }

    private async Task Listen()
    {
      while (_listener.IsListening)
      {
        HttpListenerContext context;
        try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
        catch (Exception) { return; }
        var _ = Task.Run(() => Answer(context));
      }
    }

    private void Answer(HttpListenerContext context)
    {
      var request = context.Request;
      string body;
      using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
      var path = request.Url.AbsolutePath.Trim('/');
      var reply = NotFound();
      try
      {
        lock (_lock)
        {
          if (path.StartsWith("api/", StringComparison.OrdinalIgnoreCase))
          {
            var segments = path.Split('/').Skip(1).Select(Uri.UnescapeDataString).ToArray();
            reply = Route(request.HttpMethod, segments, body, request.Headers["Authorization"]);
          }
          else if (request.HttpMethod == "POST")
            reply = AnswerSts(ParseForm(body), request.Headers["Authorization"]);
        }
      }
      catch (JsonException ex)
      {
        reply = new Reply(HttpStatusCode.BadRequest, ex.Message);
      }
      var bytes = Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
      context.Response.StatusCode = (int)reply.Status;
      context.Response.ContentType = reply.ContentType;
      context.Response.ContentLength64 = bytes.Length;
      context.Response.OutputStream.Write(bytes, 0, bytes.Length);
      context.Response.Close();
    }

    private Reply Route(string method, string[] s, string body, string authorization)
    {
      var resource = s.Length > 0 ? s[0].ToLowerInvariant() : string.Empty;
      switch (resource)
      {
        case "powebservice":
          // Only the web service itself answers here; MemberPress and AWS are not reached.
          if (s.Length == 3 && s[1] == "isalive")
            return Ok(s[2] == "Get-dorretor.com" ? Address : "POWS");
          break;
        case "dorretor":
          if (method == "GET" && s.Length == 3 && s[2] == "metadata")
          {
            var metaData = new DorreTorMetaData();
            metaData.SetDefaultValues();
            metaData.NextPowsUri = Address;
            return Json(metaData);
          }
          // Web tokens are issued to members only.
          return new Reply(HttpStatusCode.Unauthorized, "Unauthorized");
        case "registration":
          return new Reply(HttpStatusCode.BadRequest, DesktopAppRegistration.RegistrationMessage.MemberNameDoesNotExist.ToString());
        case "accounts":
        case "memberprivileges":
          return new Reply(HttpStatusCode.Unauthorized, "Unauthorized");
        case "messages":
          if (method != "POST") break;
          Mail.Add(JsonConvert.DeserializeObject<MailMessageLite2>(body));
          return Ok("Sent");
      }

      if (UserOf(authorization) == null)
        return new Reply(HttpStatusCode.Unauthorized, "Unauthorized");

      switch (resource)
      {
        case "flashcards":
          if (s.Length == 2 && s[1].EndsWith("-credentials"))
            return Ok(IssueKeys(s[1], s[1] == "polly-credentials" ? 2 : 3));
          break;
        case "voices":
          if (s.Length == 3 && s[1] == "conversations-credentials")
            return Ok(IssueKeys(s[1], 2));
          if (s.Length == 2) return Voices(s[1]);
          break;
        case "flashcardsimports":
          return FlashcardImports(method, s, body);
        case "immersionblock":
          return ImmersionBlocks(method, s, body);
        case "tracker":
          return Tracker(method, s, body);
        case "binaryfile":
          return BinaryFiles(method, s, body);
        case "voicecoach":
          if (method == "PUT")
          {
            var package = JsonConvert.DeserializeObject<VoiceCoachPackage>(body);
            _voiceCoach[package.Id] = package;
            return Ok("Saved");
          }
          if (s.Length == 2 && _voiceCoach.TryGetValue(s[1], out var person)) return Ok(person.SerializedData);
          break;
        case "miscellaneous":
          if (method == "PUT")
          {
            var package = JsonConvert.DeserializeObject<MiscellaneousDataPackage>(body);
            _miscellaneous[package.RemoteStorageName] = package;
            return Ok("Saved");
          }
          if (s.Length == 2)
            return Ok(_miscellaneous.TryGetValue(s[1], out var data) ? data.SerializedData : TransportPackage.DataNotFound);
          break;
        case "lorrezo":
        case "apolinar":
          return VersionedData(resource, method, s, body);
        case "tutorial":
          return Tutorials(method, s, body);
        case "mergeables":
          return Mergeables(method, s, body);
      }
      return NotFound();
    }

    /// <summary>The user of Basic credentials "user:secret", or null when either part is missing.</summary>
    private static string UserOf(string authorization)
    {
      if (authorization == null || !authorization.StartsWith("Basic ")) return null;
      try
      {
        var pair = Encoding.GetEncoding("iso-8859-1").GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
        var colon = pair.IndexOf(':');
        return colon > 0 && colon < pair.Length - 1 ? pair.Substring(0, colon) : null;
      }
      catch (FormatException)
      {
        return null;
      }
    }

    /// <summary>
    /// A fresh access key and secret, joined by the route's name as the client splits them; a third
    /// part is the application key of the dictionary services. STS accepts the issued keys only.
    /// </summary>
    private string IssueKeys(string separator, int parts)
    {
      var accessKey = "AKIA" + RandomText(8).ToUpperInvariant();
      var secret = RandomText(20);
      _issuedKeys[accessKey] = secret;
      var values = new List<string> { accessKey, secret };
      if (parts > 2) values.Add(RandomText(8));
      return string.Join(separator, values);
    }

    private static string RandomText(int bytes)
    {
      var data = new byte[bytes];
      using (var random = RandomNumberGenerator.Create()) random.GetBytes(data);
      return BitConverter.ToString(data).Replace("-", string.Empty).ToLowerInvariant();
    }

    private Reply Voices(string name)
    {
      var file = VoicesFolder == null ? null : Path.Combine(VoicesFolder, Path.GetFileName(name));
      if (file == null || !File.Exists(file)) return NotFound();
      return Json(new VoicesData
      {
        Version = File.GetLastWriteTimeUtc(file).Ticks.ToString(),
        Published = File.GetLastWriteTimeUtc(file),
        SerializedCondpFile = File.ReadAllText(file),
        ResourcesContainerLocation = Address + "api/voices/"
      });
    }

    private Reply FlashcardImports(string method, string[] s, string body)
    {
      if (method == "PUT")
      {
        var package = JsonConvert.DeserializeObject<FlashcardsDataImportPackage>(body);
        _flashcardImports[package.GetS3ItemName()] = package;
        return Ok("Saved");
      }
      if (s.Length == 2)
      {
        // The server's timestamp is the newest of the user's stored imports.
        var times = _flashcardImports.Keys.Where(k => k.StartsWith(s[1] + FlashcardsDataImportPackage.Delimiter))
          .Select(FlashcardsDataImportPackage.ParseLatestFiletimeFromName).ToList();
        return times.Count == 0 ? NotFound() : Ok(times.Max().ToString());
      }
      if (s.Length == 3 && _flashcardImports.TryGetValue(s[2], out var stored))
        return Ok(stored.GetS3Data());
      return NotFound();
    }

    private Reply ImmersionBlocks(string method, string[] s, string body)
    {
      if (method == "PUT")
      {
        _immersionBlocks.Add(JsonConvert.DeserializeObject<ImmersionBlockPackage>(body));
        return Ok("Saved");
      }
      var blocks = s.Length > 1 ? _immersionBlocks.Where(b => b.UserId == s[1]).ToList() : new List<ImmersionBlockPackage>();
      if (method == "DELETE" && s.Length == 3 && int.TryParse(s[2], out var count))
      {
        // The oldest blocks go first.
        foreach (var block in blocks.Take(count)) _immersionBlocks.Remove(block);
        return Ok(Math.Min(count, blocks.Count).ToString());
      }
      return method == "GET" && s.Length == 2 ? Json(blocks) : NotFound();
    }

    /// <summary>A project is found by its user and either its id or its version.</summary>
    private Reply Tracker(string method, string[] s, string body)
    {
      if (method == "PUT")
      {
        var package = JsonConvert.DeserializeObject<ImmersionProjectPackage>(body);
        _projects.RemoveAll(p => p.UserId == package.UserId && p.ProjectId == package.ProjectId && p.Version == package.Version);
        _projects.Add(package);
        return Ok("Saved");
      }
      if (s.Length != 3) return NotFound();
      var found = _projects.Where(p => p.UserId == s[1] && (p.ProjectId == s[2] || p.Version.ToString() == s[2])).ToList();
      if (method == "DELETE")
      {
        found.ForEach(p => _projects.Remove(p));
        return found.Count > 0 ? Ok("Deleted") : NotFound();
      }
      return found.Count > 0 ? Ok(found.Last().SerializedData) : NotFound();
    }

    /// <summary>
    /// PUT key/type stores a file; GET key/type says whether it exists, key/type/reserved gives it,
    /// type/a/b/c lists the keys of a type and type alone names the newest file of that type.
    /// </summary>
    private Reply BinaryFiles(string method, string[] s, string body)
    {
      if (method == "PUT" && s.Length == 3)
      {
        var id = s[1] + "/" + s[2];
        _binaryFiles[id] = JsonConvert.DeserializeObject<string>(body);
        _binaryFileOrder.Remove(id);
        _binaryFileOrder.Add(id);
        return Ok("Saved");
      }
      switch (s.Length)
      {
        case 2:
          var newest = _binaryFileOrder.LastOrDefault(k => k.EndsWith("/" + s[1]));
          return newest == null ? NotFound() : Ok(newest.Substring(0, newest.LastIndexOf('/')));
        case 3:
          return Ok(_binaryFiles.ContainsKey(s[1] + "/" + s[2]) ? "true" : "false");
        case 4:
          if (_binaryFiles.TryGetValue(s[1] + "/" + s[2], out var content)) return Ok(content);
          break;
        case 5:
          return Json(_binaryFileOrder.Where(k => k.EndsWith("/" + s[1])).Select(k => k.Substring(0, k.LastIndexOf('/'))).ToList());
      }
      return NotFound();
    }

    /// <summary>GET id/localVersion gives the data only when the stored version is newer.</summary>
    private Reply VersionedData(string resource, string method, string[] s, string body)
    {
      if (method == "PUT")
      {
        var package = JsonConvert.DeserializeObject<ApolinarDataPackage>(body);
        _versionedData[resource + "/" + package.Name] = package;
        return Ok("Saved");
      }
      if (s.Length != 3 || !int.TryParse(s[2], out var localVersion)) return NotFound();
      if (!_versionedData.TryGetValue(resource + "/" + s[1], out var stored)) return Ok(TransportPackage.DataNotFound);
      return Ok(stored.Version > localVersion ? stored.SerializedData : "NoNewerVersion:" + stored.Version);
    }

    private Reply Tutorials(string method, string[] s, string body)
    {
      if (method == "PUT")
      {
        var package = JsonConvert.DeserializeObject<TutorialSessionPackage>(body);
        _tutorials.RemoveAll(t => t.UserId == package.UserId && t.SessionId == package.SessionId);
        _tutorials.Add(package);
        return Ok("Saved");
      }
      var mine = s.Length > 1 ? _tutorials.Where(t => t.UserId == s[1]).ToList() : new List<TutorialSessionPackage>();
      if (s.Length == 2) return Json(mine.Select(t => new KeyValuePairClass(t.SessionId, t.SessionName)).ToList());
      var tutorial = s.Length == 3 ? mine.FirstOrDefault(t => t.SessionId == s[2]) : null;
      return tutorial == null ? NotFound() : Ok(tutorial.SerializedData);
    }

    private Reply Mergeables(string method, string[] s, string body)
    {
      if (method == "PUT")
      {
        var package = JsonConvert.DeserializeObject<TransportPackage>(body);
        _mergeables[package.GetStorageId()] = package;
        return Ok("Saved");
      }
      if (method == "GET" && s.Length == 3)
      {
        // The listing carries the keys' fields without the data.
        var listing = _mergeables.Where(m => m.Value.UserId == s[1] && m.Key.Split(TransportPackage.S3KeyCompatibleDelimiter)[3] == s[2])
          .Select(m => TransportPackage.DeserializeId(m.Key)).ToList();
        return Json(listing);
      }
      if (s.Length == 2 && _mergeables.TryGetValue(s[1], out var stored))
      {
        if (method != "DELETE") return Json(stored);
        _mergeables.Remove(s[1]);
        return Ok("Deleted");
      }
      return NotFound();
    }

    /// <summary>
    /// STS GetSessionToken (query protocol, XML answer) for a key that this service issued, with a
    /// duration inside the range that STS allows.
    /// </summary>
    private Reply AnswerSts(Dictionary<string, string> form, string authorization)
    {
      form.TryGetValue("DurationSeconds", out var duration);
      // Real STS serves many actions besides GetSessionToken; this stub answers any other action
      // with an InvalidAction error.
      if (!form.TryGetValue("Action", out var action) || action != "GetSessionToken")
        return StsError(HttpStatusCode.BadRequest, "InvalidAction", "Only GetSessionToken is served.");
      // Real STS verifies each request's Signature Version 4 signature. This stub only takes the
      // access key from the Credential= part of the Authorization header and checks that it issued
      // that key; it never checks the signature, date or region.
      var credential = authorization == null ? null : authorization.Split(new[] { "Credential=" }, StringSplitOptions.None).Skip(1).FirstOrDefault();
      var accessKey = credential == null ? null : credential.Split('/')[0];
      if (accessKey == null || !_issuedKeys.ContainsKey(accessKey))
        return StsError(HttpStatusCode.Forbidden, "InvalidClientTokenId", "The security token included in the request is invalid.");
      // The default of 43200 seconds and the 900 to 129600 range match STS for IAM users. Real STS
      // limits root-account sessions to 3600 seconds, but this stub applies the IAM-user range to
      // every key.
      var seconds = int.TryParse(duration, out var d) ? d : 43200;
      if (seconds < MinimumSessionSeconds || seconds > MaximumSessionSeconds)
        return StsError(HttpStatusCode.BadRequest, "ValidationError", "DurationSeconds must be between " + MinimumSessionSeconds + " and " + MaximumSessionSeconds + ".");

      // Unlike STS, the session token and keys returned are random hex text that this stub does
      // not record. A later request signed with them fails the issued-key check.
      var xml = "<GetSessionTokenResponse xmlns=\"" + StsNamespace + "\"><GetSessionTokenResult><Credentials>" +
                "<SessionToken>" + RandomText(32) + "</SessionToken>" +
                "<SecretAccessKey>" + RandomText(20) + "</SecretAccessKey>" +
                "<Expiration>" + DateTime.UtcNow.AddSeconds(seconds).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + "</Expiration>" +
                "<AccessKeyId>ASIA" + RandomText(8).ToUpperInvariant() + "</AccessKeyId>" +
                "</Credentials></GetSessionTokenResult><ResponseMetadata><RequestId>" + Guid.NewGuid() + "</RequestId></ResponseMetadata></GetSessionTokenResponse>";
      return new Reply(HttpStatusCode.OK, xml, "text/xml");
    }

    /// <summary>The fields of a form-encoded body. (System.Web's parser would replace this process's configuration under Mono.)</summary>
    private static Dictionary<string, string> ParseForm(string body)
    {
      return body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(field => field.Split(new[] { '=' }, 2))
        .ToDictionary(pair => Uri.UnescapeDataString(pair[0].Replace('+', ' ')), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : string.Empty);
    }

    private static Reply StsError(HttpStatusCode status, string code, string message)
    {
      var xml = "<ErrorResponse xmlns=\"" + StsNamespace + "\"><Error><Type>Sender</Type><Code>" + code + "</Code><Message>" + message +
                "</Message></Error><RequestId>" + Guid.NewGuid() + "</RequestId></ErrorResponse>";
      return new Reply(status, xml, "text/xml");
    }

    private static Reply Ok(string text) => new Reply(HttpStatusCode.OK, text);

    private static Reply NotFound() => new Reply(HttpStatusCode.NotFound, "Resource not found");

    private static Reply Json(object value) => new Reply(HttpStatusCode.OK, JsonConvert.SerializeObject(value), "application/json");

    private sealed class Reply
    {
      public Reply(HttpStatusCode status, string body, string contentType = "text/plain")
      {
        Status = status;
        Body = body;
        ContentType = contentType;
      }

      public HttpStatusCode Status { get; }
      public string Body { get; }
      public string ContentType { get; }
    }
  }
}
