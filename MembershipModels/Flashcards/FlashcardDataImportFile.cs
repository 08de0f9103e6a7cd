/*
 * Packs one imported file into a '^'-separated record of Base64Filename, Base64Data, a long
 * filetime and a file type, and reads such a record back. The class defines "Kindle" and "Voices"
 * as file-type values.
 */
using System;

using ProtoBuf;

namespace MembershipModels.Flashcards
{
  public class FlashcardDataImportFile
  {
    public const string KindleFileType = "Kindle";
    public const string VoicesFileType = "Voices";

    private const char _delimiter = '^';

    public string Base64Filename { get; set; }

    public string Base64Data { get; set; }

    public long LocalFiletimeAsUTC { get; set; }

    public string FileType { get; set; }

    /// <summary>
    /// Fields map by position. With fewer than four nothing is set, extra fields are ignored, and
    /// an unparsable time keeps the previous value. s3Data must not be null.
    /// </summary>
    public void ParseS3Data(string s3Data)
    {
      string[] split = s3Data.Split(new string[] { _delimiter.ToString() }, StringSplitOptions.None);
      if (split.Length >= 4)
      {
        this.Base64Filename = split[0];
        this.Base64Data = split[1];
        long utc;
        if (long.TryParse(split[2], out utc))
        {
          this.LocalFiletimeAsUTC = utc;
        }

        this.FileType = split[3];
      }
    }

    /// <summary>
    /// Returns empty when either Base64 part is missing. The record relies on no field containing
    /// '^'.
    /// </summary>
    public string GetS3Data()
    {
      if (string.IsNullOrEmpty(this.Base64Filename) || string.IsNullOrEmpty(this.Base64Data))
      {
        return string.Empty;
      }

      return this.Base64Filename + _delimiter + this.Base64Data + _delimiter + this.LocalFiletimeAsUTC.ToString() + _delimiter + this.FileType;
    }
  }
}
