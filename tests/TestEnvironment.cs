using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace PrepMembershipSetup.Tests
{
  internal static class TestEnvironment
  {
    /// <summary>
    /// Off Windows the shared company folder falls back to %PUBLIC%\Documents: point it at a
    /// folder of this test run. The event log cannot be written, as for a user without the rights.
    /// </summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void PointPublicFolderAtTemp()
    {
      var folder = Path.Combine(Path.GetTempPath(), "prep-tests-public-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      Environment.SetEnvironmentVariable("PUBLIC", folder);
      // Mono's stand-in for the Windows event log, at a place that cannot be written.
      Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:/dev/null/eventlog");
    }
  }
}
