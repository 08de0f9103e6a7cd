using System;
using System.Linq;
using System.IO;
using System.Diagnostics;

namespace ConversationBase {
    /// <summary>
    /// Static file/folder helper routines.
    /// </summary>
    public class PathHelpers {

        /// <summary>
        /// Gets the file extention for the passed in ConversationFileType.
        /// </summary>
        /// <param name="type">The ConversationFileType to get the extension of.</param>
        /// <returns>The extension.</returns>
        public static string GetFileExtension(ConversationFileType type) {
            switch (type) {
                case ConversationFileType.WMAFile:
                    // Path.GetExtension returns the literal unchanged, so each case yields its
                    // dotted extension, e.g. ".wma".
                    return System.IO.Path.GetExtension(".wma");
                case ConversationFileType.WAVFile:
                    return System.IO.Path.GetExtension(".wav");
                case ConversationFileType.OggFile:
                    return System.IO.Path.GetExtension(".ogg");
                case ConversationFileType.SoundIndexFile:
                    return System.IO.Path.GetExtension(".sidx");
                case ConversationFileType.TextFile:
                    return System.IO.Path.GetExtension(".txt");
                case ConversationFileType.EditorMetaFile:
                    return System.IO.Path.GetExtension(".conv");
                case ConversationFileType.NonStandardUsageFile:
                    return System.IO.Path.GetExtension(".usgx");
                case ConversationFileType.IdiomLibrary:
                    return System.IO.Path.GetExtension(".idiom");
                case ConversationFileType.ConversationMetaData:
                    return System.IO.Path.GetExtension(".meta");
                case ConversationFileType.GrammarCountFile:
                    return System.IO.Path.GetExtension(".gcf");
                case ConversationFileType.UsersConversationHistoryFile:
                    return System.IO.Path.GetExtension(".uchis");
                case ConversationFileType.ConversationBookmarkFile:
                    return System.IO.Path.GetExtension(".cbkm");
                case ConversationFileType.ConversationIdiomFile:
                    return System.IO.Path.GetExtension(".cidiom");
                case ConversationFileType.ConversationRatingsFile:
                    return System.IO.Path.GetExtension(".crate");
                case ConversationFileType.ThemesFile:
                    return System.IO.Path.GetExtension(".thms");
                case ConversationFileType.VoiceContactsFile:
                    return System.IO.Path.GetExtension(".vct");
                case ConversationFileType.IndexCardsFile:
                    return System.IO.Path.GetExtension(".fich");
                case ConversationFileType.AudioClipFile:
                    return System.IO.Path.GetExtension(".aclf");
                case ConversationFileType.ProgrammedLessonsFile:
                    return System.IO.Path.GetExtension(".plesson");
                case ConversationFileType.ConversationUsageFile:
                    return System.IO.Path.GetExtension(".cusg");
                case ConversationFileType.ConversationsDescriptionsFile:
                    // Three description file types map to the same ".condp" extension; the
                    // canonical filename is what separates them.
                    return System.IO.Path.GetExtension(".condp");
                case ConversationFileType.FeaturesDescriptionsFile:
                    return System.IO.Path.GetExtension(".condp");
                case ConversationFileType.DownloadZipPackage:
                    return System.IO.Path.GetExtension(".zpkg");
                case ConversationFileType.VoiceContactsShortFile:
                    return System.IO.Path.GetExtension(".vctshrt");
                case ConversationFileType.ColloquialVariantsFile:
                    return System.IO.Path.GetExtension(".collvt");
                case ConversationFileType.UserTips:
                    return System.IO.Path.GetExtension(".vtip");
                case ConversationFileType.VoiceCoachDescriptionsFile:
                    return System.IO.Path.GetExtension(".condp");
                default:
                    // An unlisted file type throws instead of producing a path with no extension.
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Retrieves the canonical filename for the passed in ConversationFileType.
        /// Types without a canonical name give an empty string.
        /// </summary>
        /// <returns>The canonical name of the file</returns>
        public static string GetCanonicalFilename(ConversationFileType type) {
            switch(type) {
                case ConversationFileType.IdiomLibrary:
                    return "Spanish" + GetFileExtension(type);
                case ConversationFileType.ThemesFile:
                    return "ContentThemes" + GetFileExtension(type);
                case ConversationFileType.VoiceContactsFile:
                    return "VoiceContacts" + GetFileExtension(type);
                case ConversationFileType.IndexCardsFile:
                    return "IndexCards" + GetFileExtension(type);
                case ConversationFileType.ConversationsDescriptionsFile:
                    // ConversationsDescriptionsFile, FeaturesDescriptionsFile and
                    // VoiceCoachDescriptionsFile share the ".condp" extension, so only these base
                    // names tell those files apart.
                    return "MainConversations" + GetFileExtension(type);
                case ConversationFileType.FeaturesDescriptionsFile:
                    return "Features" + GetFileExtension(type);
                case ConversationFileType.VoiceContactsShortFile:
                    return "VctShort" + GetFileExtension(type);
                case ConversationFileType.ColloquialVariantsFile:
                    return "Cv" + GetFileExtension(type);
                case ConversationFileType.UserTips:
                    return "UserTips" + GetFileExtension(type);
                case ConversationFileType.VoiceCoachDescriptionsFile:
                    return "VoiceCoachDescriptions" + GetFileExtension(type);
                default:
                    // Callers must check for the empty result; the type has a canonical name only
                    // when listed above.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets a file path for a data file name and type; if no file exists and the create flag is set
        /// true, an empty file is created.
        /// </summary>
        /// <param name="type">Type of conversation data file.</param>
        /// <param name="baseFileName">Filename without path or extension; ie, Basic_Spanish.</param>
        /// <param name="fromPath">Path to the directory to get the file path from; ie, Common.</param>
        /// <param name="create">Set true to force the creation of an empty file at the target location.</param>
        /// <returns>The string containing the full path including directory, along with an appropriate extension.</returns>
        public static string GetFilePath(ConversationFileType type, string baseFileName, string fromPath,
            bool create) {
            // GetFolderPath returns an empty string when fromPath is neither an existing directory
            // nor an existing file. Path.Combine then yields a bare file name that resolves
            // against the current working directory.
            string folder = GetFolderPath(fromPath);
            string targetFile = Path.Combine(folder, baseFileName + GetFileExtension(type));
            // The empty file is written only when create is set and nothing exists yet, so an
            // existing file's contents are never overwritten here.
            if (create && !File.Exists(targetFile)) {
                File.WriteAllText(targetFile, string.Empty);
            }
            return targetFile;
        }

        /// <summary>
        /// sets the date on a file properly
        /// <param name="filespec">The file to change</param>
        /// <param name="desiredDate">the file's new creation date</param>
        /// </summary>
        public void TouchCreatedDateUtc(string filespec, DateTime desiredDate) {
            System.IO.File.SetCreationTimeUtc(filespec, desiredDate);
        }

        /// <summary>
        /// Gets a file path for a data file by applying a type extenstion on a file's base
        /// file name.
        /// </summary>
        /// <param name="type">Type of conversation data file.</param>
        /// <param name="fromPath">Path of a file whose folder and name without extension are used.</param>
        /// <param name="create">Set true to force the creation of an empty file at the target location.</param>
        public static string GetFilePath(ConversationFileType type, string fromPath, bool create) {
            string folder = GetFolderPath(fromPath);
            // fromPath must be an existing file for its folder to be kept. The extension is
            // dropped and the type's extension is put in its place, e.g. "Basic.txt" with TextFile
            // becomes "Basic.txt" and with EditorMetaFile becomes "Basic.conv".
            string baseFileName = Path.GetFileNameWithoutExtension(fromPath);
            return GetFilePath(type, baseFileName, folder, create);
        }

        /// <summary>
        /// Retrieves the version information from the target file
        /// </summary>
        /// <param name="filespec">A file path (relative or absolute)</param>
        /// <returns>The file's version information</returns>
        public static FileVersionInfo GetVersionNumber(string filespec) {
            return FileVersionInfo.GetVersionInfo(filespec);
        }

        /// <summary>
        /// Gets whether the file at the target path is read only.
        /// </summary>
        /// <param name="filespec">A file path.</param>
        /// <returns>True if the file is read only.</returns>
        public static bool IsFileReadOnly(string filespec) {
            return (File.GetAttributes(filespec) & FileAttributes.ReadOnly) ==
                FileAttributes.ReadOnly;
        }

        /// <summary>
        /// Sets the file's READONLY attribute off, if possible
        /// </summary>
        /// <param name="filespec">A file path.</param>
        /// <returns>True if had enough "get-na-do-it" permission for the job, false otherwise</returns>
        public static bool SetFileWritable(string filespec) {
            try {
                FileAttributes attbz = File.GetAttributes(filespec);
                // Only the ReadOnly flag is cleared; every other attribute is written back as it
                // was read.
                attbz &= (~FileAttributes.ReadOnly);
                File.SetAttributes(filespec, attbz);
                // Any exception from reading or writing attributes falls through to return false,
                // with no detail kept.
                return true;
            }
            catch (System.Exception) {
            }
            return false;
        }

        /// <summary>
        /// Builds a folder path which will reference an existing directory.
        /// <param name="fromPath">Incoming path information from the caller.</param>
        /// <return>A verfied path, or string.Empty if none is provided.</return>
        /// </summary>
        public static string GetFolderPath(string fromPath) {
            if (Directory.Exists(fromPath)) {
                return fromPath;
            }

            if (File.Exists(fromPath)) {
                return new FileInfo(fromPath).DirectoryName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Deletes a file from the target path.
        /// </summary>
        /// <param name="filespec">A filepath (relative or absolute).</param>
        /// <returns>True if the file no longer exists.</returns>
        public static bool DeleteFile(string filespec, out string message) {
            message = string.Empty;

            try {
                // A file that is already absent counts as success, because the contract is that
                // the file no longer exists.
                if (File.Exists(filespec)) {
                    File.Delete(filespec);
                    return true;
                } else {
                    return true;
                }
            } catch(UnauthorizedAccessException ex) {
                message = "You do not have required permission for this operation " + ex.Message;
                return false;
            } catch (IOException ex) {
                message = "File in use " + ex.Message;
                return false;
            } catch (System.Exception ex){
                message = "Unable to delete the file: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns a string whereby characters normally prevented by the Windows operating
        /// system from use in filenames are removed.
        /// </summary>
        /// <param name="filename">The string to test and possibly alter.</param>
        /// <returns>A string containing a filename buildable string.</returns>
        public static string RemoveIllegalCharactersFromFileName(string filename) {
            char[] removeChars = Path.GetInvalidFileNameChars();
            int count = 0;
            // Characters are copied in place into a buffer of the input's length, so the result
            // can never be longer than the input.
            char[] temp = new char[filename.Length];
            foreach (var ch in filename) {
                if (Array.IndexOf(removeChars, ch) == -1) {
                    temp[count] = ch;
                    count++;
                }
            }

            // Input made up entirely of invalid characters, or empty input, gives an empty string.
            if (count == 0) {
                return string.Empty;
            }

            // When nothing was removed, the original string instance is returned unchanged.
            if (count == filename.Length) {
                return filename;
            }

            return new string(temp, 0, count);
        }
    }
}
