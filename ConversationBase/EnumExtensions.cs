/*
 * Converts enum values to ints and ints back to values of a chosen enum type.
 */
using System;

namespace ConversationBase
{
  public static class EnumExtensions
  {
    public static int EnumToInt(this object enumValue)
    {
      // Any object that is not an enum gives 0.
      return enumValue is Enum ? Convert.ToInt32(enumValue) : 0;
    }

    public static int EnumToInt(this Enum enumValue)
    {
      return Convert.ToInt32(enumValue);
    }

    public static T ToEnum<T>(this int intValue)
    {
      // A number with no named member still parses, to an unnamed value; if T is not an enum type,
      // the call throws.
      return (T) Enum.Parse(typeof(T), intValue.ToString());
    }
  }
}
