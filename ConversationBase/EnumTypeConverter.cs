/*
 * Turns enum values into display strings. EnumTypeConverter uses an EnumDisplayName text when the
 * member has one, and otherwise the member name. EnumLocaleBaseTypeConverter then passes that text
 * as a key to a static event, and a subscriber may supply a localized string in its place. Other
 * conversions fall through to EnumConverter.
 */
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System;

namespace ConversationBase
{
  public class EnumLocaleBaseTypeConverter : EnumTypeConverter
  {
    /// <summary>
    /// Because the event is static, one subscription serves every instance; all handlers share one
    /// args object, so the last handler to set LocalizedValue wins.
    /// </summary>
    public static event CheckForLocaleVersion OnRequestTypeConversion;
    public delegate void CheckForLocaleVersion(object sender, LocaleVersionEventArgs a);

    public EnumLocaleBaseTypeConverter(Type enumType)
      : base(enumType)
    {
    }

    /// <summary>
    /// GetDisplayName converts the value of an enum to a localized (or desired culture) string
    /// </summary>
    protected override string GetDisplayName(object enumValue)
    {
      var result = base.GetDisplayName(enumValue);
      if (OnRequestTypeConversion != null)
      {
        var args = new LocaleVersionEventArgs { Key = result };
        OnRequestTypeConversion.Invoke(this, args);
        // A null or empty LocalizedValue keeps the text that has not been localized.
        if (!string.IsNullOrEmpty(args.LocalizedValue))
        {
          return args.LocalizedValue;
        }
      }

      return result;
    }
  }

  public class LocaleVersionEventArgs : EventArgs
  {
    public string Key { get; set; }
    public string LocalizedValue { get; set; }
  }

  public class EnumTypeConverter : EnumConverter
  {
    public EnumTypeConverter(Type enumType)
      : base(enumType)
    { }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      // Only enum-to-string conversion is handled here.
      if (destinationType == typeof(string) && value != null && value.GetType().IsEnum)
      {
        return GetDisplayName(value);
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }

    protected virtual string GetDisplayName(object enumValue)
    {
      // Flag combinations and unnamed values have no matching field, so GetField returns null
      // here, and the value's own text is the name.
      var displayAttribute = this.EnumType.GetField(enumValue.ToString())
              ?.GetCustomAttributes(typeof(EnumDisplayNameAttribute), false).FirstOrDefault() as EnumDisplayNameAttribute;
      if (displayAttribute != null)
      {
        return displayAttribute.DisplayName;
      }

      return Enum.GetName(this.EnumType, enumValue) ?? enumValue.ToString();
    }

    /// <summary>
    /// A static form for callers with no converter instance; T must be the enum's own type, because
    /// both the field lookup and GetName use typeof(T).
    /// </summary>
    public static string GetDisplayName<T>(object enumValue)
    {
      var displayAttribute = typeof(T).GetField(enumValue.ToString())
        ?.GetCustomAttributes(typeof(EnumDisplayNameAttribute), false).FirstOrDefault() as EnumDisplayNameAttribute;
      if (displayAttribute != null)
      {
        return displayAttribute.DisplayName;
      }

      return Enum.GetName(typeof(T), enumValue) ?? enumValue.ToString();
    }
  }
}
