namespace ConversationBase
{
  /// <summary>
  /// Extension forms of the PathHelpers and StringHelpers file and code page 1252 helpers.
  /// </summary>
  public static class ExtensionMethods
  {
    public static bool IsFileReadOnly(this string filespec)
    {
      return PathHelpers.IsFileReadOnly(filespec);
    }

    public static bool SetFileWritable(this string filespec)
    {
      return PathHelpers.SetFileWritable(filespec);
    }

    public static byte[] String2Bytes(this string str)
    {
      return StringHelpers.String2Bytes(str);
    }

    public static string Bytes2String(this byte[] bytes)
    {
      return StringHelpers.Bytes2String(bytes);
    }
  }
}
