using System;
using System.IO;

namespace NativeMethods
{
	public enum KnownFolder
	{
		PublicDocuments
	}

	/// <summary>
	/// Known shell folders. GetPath throws when the folder is not there, so callers fall back.
	/// </summary>
	public static class KnownFolders
	{
		public static string GetPath(KnownFolder folder)
		{
			var path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
				throw new DirectoryNotFoundException("No known folder " + folder + " on this computer.");
			return path;
		}
	}
}
