/*
 * Keeps log lines in memory and writes them to, or reads them from, a single UTF-8 text file.
 * Lines are plain text or key/value pairs joined by a tab, and LogItemExists looks them up by
 * prefix. WriteFile replaces the file's content and ReadFile only loads into an empty log, so
 * appending means reading first, then adding lines, then writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ConversationBase
{
    public class SimpleLogFile
    {
        public const string KeyValueDelimiter = "\t";

        public SimpleLogFile( string filespec )
        {
            Filespec = filespec;
            if( string.IsNullOrEmpty( Filespec ) )
            {
                // With no path given, a new temporary file is used; Path.GetTempFileName creates
                // it empty.
                Filespec = Path.GetTempFileName();
            }
            _items = new List<string>();
            Message = string.Empty;
        }

        private List<string> _items;

        public string Filespec { get; set; }
        public string Message { get; private set; }

        public void AddLine( string line )
        {
            _items.Add( line );
        }

        public void AddLine( string key, string value )
        {
            _items.Add( key + KeyValueDelimiter + value );
        }

        /// <summary>
        /// Returns the first line that starts with itemOrKey. If that line has a tab after its
        /// first character and splits into two or more non-empty parts, the second part is
        /// returned; otherwise the whole line is. For example, "Count\t5" looked up with "Count"
        /// gives "5", and "Co" would also match it.
        /// </summary>
        public bool LogItemExists( string itemOrKey, out string itemOrValue )
        {
            itemOrValue = string.Empty;
            foreach( var item in _items )
            {
                if( item.StartsWith( itemOrKey ) )
                {
                    // itemOrKey is what we think might be the key.
                    if( item.IndexOf( KeyValueDelimiter ) > 0 )
                    {
                        string[] parts = item.Split( new string[] { KeyValueDelimiter }, StringSplitOptions.RemoveEmptyEntries );
                        if( parts.Length > 1 )
                        {
                            itemOrValue = parts[ 1 ];
                            return true;
                        }
                    }

                    itemOrValue = item;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the Log file to the Filespec. If you want to append, you must
        /// read it into memory first.
        /// </summary>
        /// <returns></returns>
        public bool WriteFile()
        {
            try
            {
                Message = string.Empty;
                // Overwrites any existing file; failures are reported through Message instead of
                // being thrown.
                System.IO.File.WriteAllLines( Filespec, _items.ToArray(), Encoding.UTF8 );
                return true;
            }
            catch( Exception ex )
            {
                Message = ex.Message;
                return false;
            }

        }

        public bool ReadFile()
        {
            try
            {
                if( System.IO.File.Exists( Filespec ) == false )
                {
                    // A missing file is created empty and counts as a successful read that loads
                    // nothing.
                    System.IO.File.Create( Filespec ).Dispose();
                    return true;
                }
                Message = string.Empty;
                // Reading into a log that already holds lines is refused, so file lines never mix
                // with lines not yet written.
                if( _items.Count == 0 )
                {
                    string[] items = System.IO.File.ReadAllLines( Filespec, Encoding.UTF8 );
                    _items.AddRange( items );
                    return true;
                }
                Message = "The Log already contains items and cannot be 'Read into'.";
                return false;

            }
            catch( Exception ex )
            {
                Message = ex.Message;
                return false;
            }
        }

        public void OpenInNotepad()
        {
            System.Diagnostics.Process.Start( @"Notepad.exe", Filespec );
        }
    }
}
