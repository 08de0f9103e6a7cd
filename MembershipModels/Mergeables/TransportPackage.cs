/*
 * Describes one object moving between the app and remote storage: its owner, resource type and
 * version, the web-service request it is for, and its payload. GetStorageId packs the identifying
 * fields into a '*'-separated key, and DeserializeId rebuilds a package from such a key. Both rely
 * on GetTransportTime and GetDateTimeFromTransportTime for the twelve-digit time field. Clone
 * gives a shallow copy.
 */
using ConversationBase;
using System;

namespace MembershipModels.Mergeables
{
	public class TransportPackage : ICloneable
	{
		public const Char   S3KeyCompatibleDelimiter  = '*';
		public const Char   FilenameCompatibleDelimiter  = '~';
		public const String DataNotFound  = "DataNotFound";
		public const Int32  MinimumVersionNumber  = 10000;
		public const String Wildcard  = "_";
		private const Int32 _transportTimeStringLength = 12;

		/// <summary>
		/// The numeric values are written into keys as two-digit tags and parsed back, so a stored
		/// key depends on these numbers staying the same.
		/// </summary>
		public enum MergeableResource { Test = 0, ImmersionlProject = 1, FlashcardDeck = 2, FlashcardImportFile = 3,
			                            ApolinarUserHistory = 4, TutorialProject = 5, SonrieUserHistory = 6, 
										CreativeJournalHistory = 7, CreativeJournals = 8, InspirationalData = 9,
										ApolinarCustomData = 10};

		public enum WebServicePurpose { GetListOfUserObjects = 00, GetListOfObjectVersions = 01, GetObject = 02,
										PutObject = 03, GetMetaData = 04, DeleteObject = 05 };

		public TransportPackage()
		{
		}

		public TransportPackage(WebServicePurpose purpose, MergeableResource resourceType, DateTime dt)
			: this()
		{
			Purpose = purpose;
			ResourceType = resourceType;
			Time = GetTransportTime(dt);
		}

		public String UserId       { get; set; }
		public String Name         { get; set; }
		public String ComputerName { get; set; }
		public Int32  VersionNumber { get; set; }
		public String Argument1 { get; set; }
		public String Uri { get; set; }
		public WebServicePurpose Purpose { get; set; }
		public MergeableResource ResourceType { get; set; }
		public String KeyPrefix { get; set; }
		public String Time { get; set; }
		public String SerializedData { get; set; }
		public String StorageFolder { get; set; }
		public Boolean OpenLocal { get; set; }

		/// <summary>
		/// Fields are userId, name, five-digit version, two-digit resource tag and time. For
		/// example, a null UserId, Name "deck", version 12 and FlashcardDeck give
		/// "UNKNOWN*deck*00012*02*" followed by the time. A '*' inside Name adds a field, and
		/// DeserializeId then returns null.
		/// </summary>
		public String GetStorageId()
		{
			return (UserId ?? "UNKNOWN") + S3KeyCompatibleDelimiter + Name + S3KeyCompatibleDelimiter + VersionNumber.ToString("D5") +
					S3KeyCompatibleDelimiter + GetResourceTypeTag() + S3KeyCompatibleDelimiter + Time;
		}

		private String GetResourceTypeTag()
		{
			return (((Int32)ResourceType).ToString("D2"));
		}

		/// <summary>
		/// Anything but exactly two digits maps to Test, the enum's zero value.
		/// </summary>
		private static MergeableResource GetMergeableResourceFromTag(String tag)
		{
			Int32 type;
			if (!String.IsNullOrEmpty(tag) && tag.Length == 2 && Int32.TryParse(tag, out type))
			{
				return (MergeableResource)type;
			}
			else
			{
				return MergeableResource.Test;
			}
		}

		/// <summary>
		/// Returns null unless the key splits into exactly five fields. Purpose is not part of the
		/// key, so it keeps its default.
		/// </summary>
		public static TransportPackage DeserializeId(String storageId)
		{
			String[] elements = storageId.Split(S3KeyCompatibleDelimiter);
			Int32 version;

			if (elements.Length == 5)
			{
				// userId + "*" + name + "*" + version + "*" + resourceType + "*" + time

				TransportPackage result = new TransportPackage();

				for (int i = 0; i < 5; i++)
				{
					if (i < elements.Length)
					{
						switch (i)
						{
						case 0:
							result.UserId = elements[i];
							break;
						case 1:
							result.Name = elements[i];
							break;
						case 2:
							// An unparseable version leaves VersionNumber at 0.
							if (Int32.TryParse(elements[i], out version))
							{
								result.VersionNumber = version;
							}
							break;
						case 3:
							if (Int32.TryParse(elements[i], out version))
							{
								result.ResourceType = GetMergeableResourceFromTag(elements[i]);
							}
							break;
						case 4:
							result.Time = elements[i] ?? "";
							break;
						default:
							break;
						}
					}
				}

				// Going through the constructor round-trips Time through a DateTime, so a
				// malformed time comes back as "010101010101". Besides type and time, only UserId,
				// Name and VersionNumber are carried over.
				TransportPackage item = new TransportPackage(result.Purpose, result.ResourceType, TransportPackage.GetDateTimeFromTransportTime(result.Time))
					  { UserId = result.UserId, Name = result.Name, VersionNumber = result.VersionNumber };
				return item;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Reads six two-digit fields: the year after 2000, then month, day, hour, minute and
		/// second. A field that fails to parse keeps 1 for that part, and a string that is not
		/// twelve characters long keeps 1 for all six parts.
		/// </summary>
		public static DateTime GetDateTimeFromTransportTime(String transportTime)
		{
			Int32 number;
			Int32 year   = 1;
			Int32 month  = 1;
			Int32 day    = 1;
			Int32 hour   = 1;
			Int32 minute = 1;
			Int32 second = 1;

			if (transportTime.Length == _transportTimeStringLength)
			{
				for (int i = 0; i < transportTime.Length; i += 2)
				{
					if (Int32.TryParse(transportTime.Substring(i, 2), out number))
					{
						switch (i)
						{
						case 0:
							year  = 2000 + number;
							break;
						case 2:
							month = number;
							break;
						case 4:
							day = number;
							break;
						case 6:
							hour = number;
							break;
						case 8:
							minute = number;
							break;
						case 10:
							second = number;
							break;
						default:
							break;
						}
					}
				}
			}

			return new DateTime(year, month, day, hour, minute, second);
		}

		/// <summary>
		/// Inverse of GetDateTimeFromTransportTime; years before 2001 are clamped to 01.
		/// </summary>
		public static String GetTransportTime(DateTime dt)
		{
			Int32 year = dt.Year - 2000;
			if (year < 1)
			{
				year = 1;
			}

			return year.ToString("D2") + dt.Month.ToString("D2") + dt.Day.ToString("D2") + 
				   dt.Hour.ToString("D2") + dt.Minute.ToString("D2") + dt.Second.ToString("D2");
		}

		public object Clone()
		{
			return (TransportPackage)this.MemberwiseClone();
		}
	}
}
