/*
 * Abstract handler for one file: subclasses say how to react to a missing or non-editable file and
 * how to check out, check in or abandon changes, and they hold the checked-out and
 * saved-in-session flags, while the base keeps only the path.
 */
namespace ConversationBase
{
  public abstract class BaseSourceFileHandler
  {
    public string FilePath { get; set; }

    public abstract void HandleFileMissing();

    public abstract void HandleFileNotEditable();

    public abstract void HandleDoneUsing();

    public abstract bool IsFileCheckedOut { get; set; }

    public abstract bool FileSavedDuringSession { get; set; }

    public abstract void Checkout();

    public abstract void Checkin();

    public abstract void AbandonChanges();

    protected BaseSourceFileHandler()
    {
      FilePath = string.Empty;
    }

    protected BaseSourceFileHandler(string filePath)
    {
      FilePath = filePath;
    }
  }
}
