/*
 * Stores a member's profile data (ids, name, gender, phone, city, country, level and program
 * settings) as a protobuf contract that can be loaded from and saved to a file through
 * DataHelpers, compared field by field and copied.
 */
namespace MembershipModels.Membership
{
using System;
using ProtoBuf;


[ProtoContract]
public class MemberMetaData : ICloneable
{
    /// <summary>
    /// All string properties start as empty strings, so two new instances compare equal in
    /// InstancesDiffer.
    /// </summary>
    public MemberMetaData()
    {
        this.UserId = string.Empty;
        this.MembershipName = string.Empty;
        this.PhoneCountry = string.Empty;
        this.PhoneNumber = string.Empty;
        this.ImmersionProjectId = string.Empty;
        this.City = string.Empty;
        this.Country = string.Empty;
    }

    /// <summary>
    /// Numbers 3000 to 3010 are the keys in saved files; changing one stops existing files from
    /// filling that property.
    /// </summary>
    [ProtoMember(3000)]
    public string UserId { get; set; }

    [ProtoMember(3001)]
    public string MembershipName { get; set; }

    [ProtoMember(3002)]
    public Pares.LanguageGender MembershipGender { get; set; }

    [ProtoMember(3003)]
    public string PhoneCountry { get; set; }

    [ProtoMember(3004)]
    public string PhoneNumber { get; set; }

    [ProtoMember(3005)]
    public string ImmersionProjectId { get; set; }

    [ProtoMember(3006)]
    public string City { get; set; }

    [ProtoMember(3007)]
    public string Country { get; set; }

    [ProtoMember(3008)]
    public int Level { get; set; }

    [ProtoMember(3009)]
    public bool IsPaused { get; set; }

    [ProtoMember(3010)]
    public int ProgressiveVideoProgram { get; set; }


    #region Open and Save

    /// <summary>
    /// Any read or parse failure gives null rather than an exception.
    /// </summary>
    public static MemberMetaData Open(string filespec)
    {
      MemberMetaData c;

      try
      {
        c = ConversationBase.DataHelpers.ProtoBufOpen<MemberMetaData>(filespec);
      }
      catch (Exception)
      {
        c = null;
      }

      return c;
    }


    /// <summary>
    /// The path is not stored on the instance, so each call needs it.
    /// </summary>
    public void Save(string filespec)
    {
      if (string.IsNullOrWhiteSpace(filespec))
      {
        throw new ApplicationException("Missing filespec: MemberMetaData.Save()");
      }

      ConversationBase.DataHelpers.ProtoBufSave<MemberMetaData>(filespec, this);
    }

    #endregion


    /// <summary>
    /// Compares all eleven serialized properties with == and returns true if any one differs.
    /// Strings differ by case, and null differs from empty. A null argument throws.
    /// </summary>
    public bool InstancesDiffer(MemberMetaData anotherInstance)
    {
      if (anotherInstance == null)
      {
        throw new ArgumentNullException();
      }

      if (this.UserId == anotherInstance.UserId &&
        this.MembershipName == anotherInstance.MembershipName &&
        this.PhoneCountry == anotherInstance.PhoneCountry &&
        this.PhoneNumber == anotherInstance.PhoneNumber &&
        this.ImmersionProjectId == anotherInstance.ImmersionProjectId &&
        this.City == anotherInstance.City &&
        this.Country == anotherInstance.Country &&
        this.MembershipGender == anotherInstance.MembershipGender &&
        this.Level == anotherInstance.Level &&
        this.IsPaused == anotherInstance.IsPaused &&
        this.ProgressiveVideoProgram == anotherInstance.ProgressiveVideoProgram)
      {
        return false;
      }

      return true;
    }


    public MemberMetaData GetCopy()
    {
      MemberMetaData copyObject = (MemberMetaData)this.Clone();
      return copyObject;
    }

    /// <summary>
    /// MemberwiseClone copies each field into a new instance; a later assignment on the copy does
    /// not affect the original.
    /// </summary>
    public object Clone()
    {
      return this.MemberwiseClone();
    }
  }
}
