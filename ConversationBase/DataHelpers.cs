/*
 * Static helpers for unique ids, billing-date arithmetic, protobuf-net persistence to files and
 * strings, float comparison and Base64. ProtoBufSave waits for another process's exclusive hold on
 * the file to end, then clears its read-only flag and serializes. ProtoBufOpen returns a new T
 * when the file is missing; when reading fails, it moves the file aside to an .error copy and then
 * throws. A string from ProtoBufSerialize is meant to be read back by ProtoBufDeserialize, which
 * uses the matching byte conversion.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using ProtoBuf;
using System.Text;
using System.Security.Cryptography;

namespace ConversationBase
{
  public class DataHelpers
  {
    public static string GetUniqueId()
    {
      return Guid.NewGuid().ToString("N").ToUpper();
    }

    public static DateTime GetNextBillingDate(DateTime startDate, DateTime today)
    {
      // A billing date equal to today rolls on a month: start 15 Jan with today 15 Mar gives 15
      // Apr, and a today before the start gives the start date. AddMonths clamps, so a start of 31
      // Jan moves to 28 or 29 Feb and stays on that day.
      DateTime next = startDate.Date;
      while (today >= next)
      {
        next = next.AddMonths(1);
      }

      return next;
    }

    /// <summary>
    /// Counts the months spanned, inclusive, in either order and ignoring time: from 1 Jan to 15
    /// Mar, min steps to 1 Feb, 1 Mar and 1 Apr, and the last step passes max and is taken back,
    /// giving 3. The same day gives 1, and 1 Jan to 1 Feb gives 2.
    /// </summary>
    public static int GetBillingMonths(DateTime dateTime1, DateTime dateTime2)
    {
      DateTime beginning = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day);
      DateTime now = new DateTime(dateTime2.Year, dateTime2.Month, dateTime2.Day);

      DateTime max, min;
      if (beginning > now)
      {
        max = beginning;
        min = now;
      }
      else if (beginning < now)
      {
        max = now;
        min = beginning;
      }
      else
      {
        // same
        return 1;
      }

      int numOfMonths = 1;
      while (min < max)
      {
        // increment month by month
        numOfMonths++;
        min = min.AddMonths(1);
        if (min > max)
        {
          numOfMonths--;
        }
      }

      return Math.Abs(numOfMonths);
    }

    public static void ProtoBufSave<T>(string filespec, T objectToSave)
    {
      var fileMode = File.Exists(filespec) ? FileMode.Truncate : FileMode.Create;
      if (fileMode == FileMode.Truncate)
      {
        // make sure file is not being used by another process
        bool isLocked = false;
        FileInfo fi = new FileInfo(filespec);
        // Checks up to three times, one second apart, and throws IOException if the file is still
        // held open.
        for (int i = 0; i < 3; i++)
        {
          if (IsFileLocked(fi))
          {
            Thread.Sleep(1000);
            isLocked = true;
          }
          else
          {
            isLocked = false;
            break;
          }
        }

        if (isLocked)
        {
          throw new IOException("File is locked by another process: " + filespec);
        }
      }
      if (File.Exists(filespec))
      {
        // A read-only file can't be opened for writing, so the flag is cleared first.
        if (filespec.IsFileReadOnly())
        {
          // enable the file's settings to be saved
          filespec.SetFileWritable();
        }
      }

      using (FileStream file = new FileStream(filespec, fileMode))
      {
        // serialize preferences
        Serializer.Serialize(file, objectToSave);

        // make sure everything is saved
        file.Flush();
      }
    }

    private static bool IsFileLocked(FileInfo file)
    {
      try
      {
        // Opening with FileShare.None fails while any other handle is open, and any IOException,
        // even one for a missing file, counts as locked.
        using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
        {
          stream.Close();
        }
      }
      catch (IOException)
      {
        //the file is unavailable because it is:
        //still being written to
        //or being processed by another thread
        //or does not exist (has already been processed)
        return true;
      }

      //file is not locked
      return false;
    }

    public static string ProtoBufSerialize<T>(T objectToSave)
    {
      using (var ms = new MemoryStream())
      {
        Serializer.Serialize(ms, objectToSave);
        return ms.ToArray().Bytes2String();
      }
    }

    public static T ProtoBufOpen<T>(string filespec) where T : new()
    {
      // A missing file yields a fresh T, so callers get defaults rather than an error.
      if (!File.Exists(filespec))
      {
        return new T();
      }

      T result;
      string errorFileInfo = string.Empty;
      try
      {
        using (FileStream file = File.OpenRead(filespec))
        {
          // deserialize preferences
          result = Serializer.Deserialize<T>(file);
        }
      }
      catch(Exception ex)
      {
        // The bad file is copied to a uniquely named .error file beside it and deleted, so the
        // next open returns a new T; the finally throws the wrapping exception even when the copy
        // or delete fails.
        try
        {
          errorFileInfo = Path.Combine(Path.GetDirectoryName(filespec), GetUniqueId() + ".error");
          File.Copy(filespec, errorFileInfo);
          File.Delete(filespec);
        }
        finally
        {
          throw new ApplicationException("File reading exception; ref: " + errorFileInfo, ex);
        }
      }

      return result;
    }

    public static T ProtoBufDeserialize<T>(string serializedObject)
    {
      try
      {
        using (var ms = new MemoryStream(serializedObject.String2Bytes()))
        {
          return Serializer.Deserialize<T>(ms);
        }
      }
      catch (Exception ex)
      {
        throw new ApplicationException("Unable to deserialize object of type " + typeof(T).Name, ex);
      }
    }

    public static bool FloatsAlmostEqual(float a, float b, float ignorableDifference)
    {
      // The tolerance is inclusive: a difference exactly equal to ignorableDifference counts as
      // equal.
      return Math.Abs(a - b) <= ignorableDifference;
    }

    public static bool FloatsAlmostEqual(double a, double b, double ignorableDifference)
    {
      return Math.Abs(a - b) <= ignorableDifference;
    }

    public static string Base64EncodeFile(string filespec)
    {
      return Convert.ToBase64String(File.ReadAllBytes(filespec));
    }

    public static void Base64DecodeToFile(string base64string, string filespec)
    {
      // Invalid Base64 makes FromBase64String throw FormatException, and an existing file is
      // overwritten.
      var imageBytes = Convert.FromBase64String(base64string);
      File.WriteAllBytes(filespec, imageBytes);
    }

    public static string Base64Encode(string plainText)
    {
      return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
    }

    public static string Base64Decode(string base64EncodedData)
    {
      var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
      return Encoding.UTF8.GetString(base64EncodedBytes);
    }
  }
}
