/*
 * Gives each test its own uniquely named scratch folder under the temp path, with a helper for
 * paths inside it, and removes the whole tree when disposed.
 */
using System;
using System.IO;

namespace PrepMembershipSetup.Tests
{
  /// <summary>A fresh folder under the temp folder, deleted on Dispose.</summary>
  public sealed class TempFolder : IDisposable
  {
    public TempFolder()
    {
      Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prep-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path);
    }

    public string Path { get; }

    public string File(string name) => System.IO.Path.Combine(Path, name);

    public void Dispose()
    {
      // Attributes are reset to Normal first, because a recursive delete fails on read-only files.
      foreach (var f in Directory.GetFiles(Path, "*", SearchOption.AllDirectories))
        System.IO.File.SetAttributes(f, FileAttributes.Normal);
      Directory.Delete(Path, true);
    }
  }
}
