/*
 * Plain holder for a serialized payload with its version, local filename, and remote storage name
 * and folder.
 */
using System;

namespace MembershipModels.Tracker
{
	public class MiscellaneousDataPackage
	{
		public String RemoteStorageName { get; set; }
		public String LocalFilename     { get; set; }
		public String SerializedData    { get; set; }
		public Int32  Version           { get; set; }
		public String RemoteStorageFolder { get; set; }
	}
}
