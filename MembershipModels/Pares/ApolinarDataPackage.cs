/*
 * Carries a named, versioned, serialized Apolinar payload; GetName builds names in the form
 * userId:baseName-index.
 */
using System;

namespace MembershipModels.Pares
{
	public class ApolinarDataPackage
	{
		public String Name { get; set; }

		public String SerializedData { get; set; }

		public Int32 Version { get; set; }

		/// <summary>
		/// With the defaults this gives "DorreTor:UserHistory-1".
		/// </summary>
		public static String GetName(String userId = "DorreTor", String baseName = "UserHistory", Int32 index = 1)
		{
			// The index is not zero-padded, so 12 gives "-12".
			return userId + ":" + baseName + "-" + index.ToString();
		}
	}
}
