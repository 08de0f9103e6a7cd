using System;
using System.Windows;
using System.IO;

namespace ConversationBase
{
  using System;
  using System.Linq;

  /// <summary>
  /// Runs a save action only when the file exists and is writable; otherwise routes the problem to
  /// the source-control handler.
  /// </summary>
  public class FileSaveWrapper
  {
    /// <summary>
    /// Shared by every instance; when set, all saves are skipped and every file reports read-only.
    /// </summary>
    public static bool UseReadOnlyMode { get; set; }

    private readonly Action _saveAction;
    public enum FileCheckMode
    {
      CheckOnce,
      CheckWhenAsked
    }

    private readonly FileCheckMode _fileCheckMode;
    private bool _isReadOnly;

    public FileSaveWrapper(Action saveAction, FileCheckMode mode, string filespec)
      : this(saveAction, mode, filespec, new ManualSourceFileHandler())
    {
    }

    public FileSaveWrapper(Action saveAction, FileCheckMode mode, string filespec, BaseSourceFileHandler sourceHandler)
    {
      this.SourceHandler = sourceHandler;
      this.SourceHandler.FilePath = filespec;

      _saveAction = saveAction;
      Filespec = filespec;
      _fileCheckMode = mode;
      FileExists = true;
      ReportReadOnlyTrue = false;

      // CheckOnce caches the file state now; CheckWhenAsked checks the disk on every IsReadOnly
      // read.
      if (_fileCheckMode == FileCheckMode.CheckOnce && UseReadOnlyMode == false)
      {
        SetReadOnly();
      }
    }

    public BaseSourceFileHandler SourceHandler { get; private set; }

    public string Filespec { get; private set; }
    public bool FileExists { get; private set; }

    public bool ReportReadOnlyTrue { get; set; }

    public bool IsReadOnly
    {
      get
      {
        //Using SVN protocol to determine read-only mode is not reliable enough for
        //users to purely rely on the application to determine read-only status.
        //Users might end up saving over each other's work. 
        //Only enabling read-only mode under certain development settings of the application
        //is the safest way to avoid potential problems.
        if (UseReadOnlyMode)
        {
          return true;
        }

        if (ReportReadOnlyTrue)
        {
          return true;
        }

        // This check can also set FileExists to false as a side effect.
        if (_fileCheckMode == FileCheckMode.CheckWhenAsked)
        {
          string msg;
          return CheckReadOnlyMode(out msg);
        }

        return _isReadOnly;
      }

      private set { _isReadOnly = value; }
    }

    public void Save()
    {
      if (UseReadOnlyMode)
      {
        return;
      }

      if (!IsReadOnly)
      {
        // A null action lets the save pass silently without marking the file as saved.
        if (_saveAction != null) // can't stop overwriting fixed files
        {
          _saveAction();
          this.SourceHandler.FileSavedDuringSession = true;
        }
      }
      else
      {
        HandleReadOnly();
      }
    }

    public void HandleReadOnly()
    {
      if (UseReadOnlyMode)
      {
        return;
      }

      string msg;
      CheckReadOnlyMode(out msg);

      // CheckReadOnlyMode has just set FileExists from the disk.
      if (!FileExists)
      {
        SourceHandler.HandleFileMissing();
        return;
      }

      if (IsReadOnly)
      {
        SourceHandler.HandleFileNotEditable();
        // after the dust settles from an initial check, override default setting
      }

      // Re-reads the state after the handler may have checked the file out, and syncs
      // IsFileCheckedOut.
      SetReadOnly();
    }

    private void SetReadOnly()
    {
      string msg;
      IsReadOnly = CheckReadOnlyMode(out msg);

      this.SourceHandler.IsFileCheckedOut = !IsReadOnly;
    }

    private bool CheckReadOnlyMode(out string msg)
    {
      string foundReadOnly = string.Empty;
      bool isReadOnly = false;

      // check for existence first
      FileExists = File.Exists(Filespec);
      if (!FileExists)
      {
        foundReadOnly = Environment.NewLine + Filespec;
        // A missing file counts as read-only so Save goes to HandleReadOnly instead of writing.
        isReadOnly = true; // exhaust out
      }
      else if (Filespec.IsFileReadOnly())
      {
        foundReadOnly += Environment.NewLine + Filespec;
        isReadOnly = true;
      }

      msg = foundReadOnly;
      return isReadOnly;
    }
  }
}
