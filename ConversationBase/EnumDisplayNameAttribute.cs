/*
 * Attaches one display text to an enum member; EnumTypeConverter uses it in place of the member
 * name.
 */
using System;

namespace ConversationBase
{
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
  public class EnumDisplayNameAttribute : Attribute
  {
    public EnumDisplayNameAttribute(string displayName)
    {
      DisplayName = displayName;
    }

    public string DisplayName { get; set; }
  }
}
