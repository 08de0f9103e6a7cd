/*
 * Bundles several FlashcardDataImportFile records into one ':'-separated string and back, and
 * derives an item name of the form "user:latestFiletime" from the newest file time.
 * SetPropertiesFromS3Data replaces ImportFiles and recomputes LatestLocalFiletimeAsUTC, while
 * GetS3Data and GetS3ItemName rebuild the string and the name from the current list. Static
 * helpers read the time back out of a name and compare a DateTime against stored UTC ticks.
 */
using System;
using System.Collections.Generic;

namespace MembershipModels.Flashcards
{
  public class FlashcardsDataImportPackage
  {
    public const string Delimiter = ":";
    public enum TicksTimeCompare
    {
      FirstIsEarlier,
      Same,
      FirstIsLater,
    }

    public FlashcardsDataImportPackage()
    {
      this.ImportFiles = new List<FlashcardDataImportFile>();
    }

    public List<FlashcardDataImportFile> ImportFiles { get; set; }

    public string UserName { get; set; }

    public long LatestLocalFiletimeAsUTC { get; set; }

    public string ExistingS3ItemName { get; set; }


    /// <summary>
    /// The list is cleared even for blank input, but LatestLocalFiletimeAsUTC is then left
    /// unchanged. Empty segments such as a trailing ':' are skipped, and each remaining one is
    /// parsed by ParseS3Data.
    /// </summary>
    public void SetPropertiesFromS3Data(string s3Data)
    {
      this.ImportFiles.Clear();
      if (!string.IsNullOrWhiteSpace(s3Data))
      {
        var dataImportFileStrings = s3Data.Split(new string[] { Delimiter }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string dataImportFileString in dataImportFileStrings)
        {
          FlashcardDataImportFile newFile = new FlashcardDataImportFile();
          newFile.ParseS3Data(dataImportFileString);
          this.ImportFiles.Add(newFile);
        }

        this.LatestLocalFiletimeAsUTC = this.GetLatestLocalFiletime();
      }
    }

    /// <summary>
    /// Files with blank Base64Data are skipped, and ':' is added only between entries, so two files
    /// give "rec1:rec2".
    /// </summary>
    public string GetS3Data()
    {
      string returnData = string.Empty;
      foreach (FlashcardDataImportFile importFile in this.ImportFiles)
      {
        if (!string.IsNullOrWhiteSpace(importFile.Base64Data))
        {
          if (!string.IsNullOrWhiteSpace(returnData))
          {
            returnData += Delimiter;
          }

          returnData += importFile.GetS3Data();
        }
      }

      return returnData;
    }

    /// <summary>
    /// Returns 0 for an empty list or when no time is positive.
    /// </summary>
    private long GetLatestLocalFiletime()
    {
      long latest = 0;
      foreach (FlashcardDataImportFile file in this.ImportFiles)
      {
        if (file.LocalFiletimeAsUTC > latest)
        {
          latest = file.LocalFiletimeAsUTC;
        }
      }

      return latest;
    }

    /// <summary>
    /// UserName "user1" with newest time 12345 gives "user1:12345"; a null name gives
    /// "UNKNOWN:12345".
    /// </summary>
    public string GetS3ItemName()
    {
      long latest = this.GetLatestLocalFiletime();
      if (this.UserName != null)
      {
        return this.UserName + ":" + latest.ToString();
      }

      return "UNKNOWN:" + latest.ToString();
    }

    /// <summary>
    /// The DateTime is converted to UTC before its ticks are compared; a value one tick earlier
    /// than utcTicks gives FirstIsEarlier.
    /// </summary>
    public static TicksTimeCompare CompareTimes(DateTime localFileTime, long utcTicks)
    {
      long localTicks = localFileTime.ToUniversalTime().Ticks;
      if (localTicks == utcTicks)
      {
        return TicksTimeCompare.Same;
      }

      if (localTicks < utcTicks)
      {
        return TicksTimeCompare.FirstIsEarlier;
      }

      return TicksTimeCompare.FirstIsLater;
    }

    /// <summary>
    /// Reads the second ':' segment as the time, so "user1:12345" gives 12345. A name that itself
    /// contains ':' shifts the number out of that position, and any failure gives 0.
    /// </summary>
    public static long ParseLatestFiletimeFromName(string itemName)
    {
      if (!string.IsNullOrWhiteSpace(itemName))
      {
        if (itemName.Contains(Delimiter))
        {
          var split = itemName.Split(new string[] { Delimiter }, StringSplitOptions.RemoveEmptyEntries);

          long latest;
          if (split.Length >= 2 && long.TryParse(split[1], out latest))
          {
            return latest;
          }
        }
      }

      return 0;
    }
  }
}
