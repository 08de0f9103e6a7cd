/*
 * Searches a FlowDocument in two independent ways that share one instance. Text search walks
 * TextPointers forward from CurrentPosition and looks inside one text run at a time. It skips text
 * whose parent is not an inline or whose foreground is not darker than gray, and each hit moves
 * CurrentPosition past it, which is how FindNext, Replace and ReplaceAll continue. Inline search
 * works on word-tagged inlines in top-level paragraphs or in table-cell paragraphs: it matches a
 * space-separated phrase word by word across consecutive sibling inlines and remembers the tag
 * index of the last hit in _currentWordIndex. Setting Document resets the pointer but not that
 * index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ConversationBase
{
    /// <summary>
    /// Finds and replaces text, inlines and table cell contents in a FlowDocument.
    /// </summary>
    public sealed class RichTextBoxFindManager
    {
        /// <summary>
        /// Returned by GetInlineWordIndex when an inline has no tag index. While the stored index
        /// is below it, such inlines pass the wordIndex &gt; currentWordIndex test, and a paragraph
        /// whose last run has no tag is never skipped as already passed.
        /// </summary>
        private const int NoWordIndex = 9000200;

        /// <summary>
        /// Where the next text search starts; it is moved past each hit through the ref parameter
        /// of GetTextRangeFromPosition.
        /// </summary>
        private TextPointer _currentPosition;
        /// <summary>
        /// Tag index of the first inline of the last phrase hit, or -1 to search from the top; it
        /// starts at 0 until a Find call sets it. It is shared by the paragraph and table searches,
        /// so calling one after the other continues from the other's hit.
        /// </summary>
        private int _currentWordIndex;
        private FlowDocument _document;

        public RichTextBoxFindManager( FlowDocument flowDocument )
        {
            Document = flowDocument;
        }

        public FlowDocument Document
        {
            get { return _document; }
            set
            {
                _document = value;
                // A new document makes text search restart at its start; the word index is left as
                // it was.
                _currentPosition = _document.ContentStart;
            }
        }

        public TextPointer CurrentPosition
        {
            get { return _currentPosition; }
            set
            {
                if( value == null )
                    throw new ArgumentNullException( "value" );

                // Rejects pointers outside the current document's content range; the two ends
                // themselves are allowed.
                if( value.CompareTo( Document.ContentStart ) < 0 || value.CompareTo( Document.ContentEnd ) > 0 )
                    throw new ArgumentOutOfRangeException( "value" );

                _currentPosition = value;
            }
        }

        public TextRange FindNext( string input, FindOptions findOptions )
        {
            // Continues from the stored position and advances it past the hit; returns null once
            // nothing more is found.
            return GetTextRangeFromPosition( ref _currentPosition, input, findOptions );
        }

        public List<Inline> FindNextInline( string input, FindOptions findOptions )
        {
            // Resumes after the stored word index and wraps to the top once if nothing lies after
            // it.
            return FindInlines( ref _currentWordIndex, input, findOptions );
        }

        public List<Inline> FindInline( string input, FindOptions findOptions )
        {
            // Resetting to -1 makes FindInlines run a single pass from the first paragraph instead
            // of resuming after the last hit.
            _currentWordIndex = -1;
            return FindInlines( ref _currentWordIndex, input, findOptions );
        }

        public List<Inline> FindNextTableCell( string input, FindOptions findOptions )
        {
            return FindTextInTable( ref _currentWordIndex, input, findOptions );
        }

        public List<Inline> FindTableCell( string input, FindOptions findOptions )
        {
            _currentWordIndex = -1;
            return FindTextInTable( ref _currentWordIndex, input, findOptions );
        }

        public TextRange Replace( string input, string replacement, FindOptions findOptions )
        {
            TextRange found = FindNext( input, findOptions );
            if( found != null )
            {
                // Setting Text replaces the matched content; the returned range then covers the
                // replacement text, and the search goes on after it.
                found.Text = replacement;
                _currentPosition = found.End;
            }
            return found;
        }

        public int ReplaceAll( string input, string replacement, FindOptions findOptions, Action<TextRange> action )
        {
            int replacedCount = 0;
            // Always starts from the top, so earlier FindNext progress is discarded.
            _currentPosition = Document.ContentStart;
            // Each Replace leaves the position just after the inserted text, so a replacement that
            // itself contains input is not matched again by this loop.
            while( _currentPosition.CompareTo( Document.ContentEnd ) < 0 )
            {
                TextRange replaced = Replace( input, replacement, findOptions );
                // A null result leaves the loop to its condition check; the count and the action
                // only cover actual replacements.
                if( replaced == null )
                    continue;

                replacedCount++;
                if( action != null )
                    action( replaced );
            }
            return replacedCount;
        }

        /// <summary>
        /// Scans run by run: non-text contexts and obscured text are stepped over, and input is
        /// looked for within each run's text alone, so a match split across runs is not found. With
        /// IgnoreAccents the index still fits the run because RemoveAccents swaps characters one
        /// for one. For example, run text "hola mundo" and input "mundo" give foundIndex 5, a range
        /// over offsets 5 to 10, and the position left at 10.
        /// </summary>
        public TextRange GetTextRangeFromPosition( ref TextPointer position, string input, FindOptions findOptions )
        {
            bool matchWholeWord = ( findOptions & FindOptions.MatchWholeWord ) == FindOptions.MatchWholeWord;
            TextRange result = null;

            while( position != null )
            {
                if( position.CompareTo( Document.ContentEnd ) == 0 )
                    break;

                bool obscured = IsInlineObscured( position );
                if( position.GetPointerContext( LogicalDirection.Forward ) != TextPointerContext.Text || obscured )
                {
                    position = position.GetNextContextPosition( LogicalDirection.Forward );
                    continue;
                }

                string runText = position.GetTextInRun( LogicalDirection.Forward );
                // StringHelpers.IndexOf takes the text to find first and the text to search
                // second.
                int foundIndex = StringHelpers.IndexOf( input, runText, findOptions );
                if( foundIndex < 0 )
                {
                    // No hit: jump to the end of this run, so the next iteration meets the
                    // following element or run.
                    position = position.GetPositionAtOffset( runText.Length );
                    continue;
                }

                position = position.GetPositionAtOffset( foundIndex );
                TextPointer end = position.GetPositionAtOffset( input.Length );
                result = new TextRange( position, end );

                // The run search already matches whole words within the run; IsWholeWord also
                // checks the characters just outside the range in the document, across run
                // boundaries.
                bool accepted = !matchWholeWord || IsWholeWord( result );
                // Advancing past the candidate even when it is rejected keeps the recursive call
                // from finding the same text again.
                position = position.GetPositionAtOffset( input.Length );
                if( accepted )
                    break;

                // Not a whole word: carry on searching after it.
                return GetTextRangeFromPosition( ref position, input, findOptions );
            }
            return result;
        }

        public static string RemoveAccents( string text )
        {
            return StringHelpers.RemoveAccents( text );
        }

        /// <summary>
        /// Works like FindInlines, but over paragraphs inside the cells of top-level tables only,
        /// and without the revealed-text filter.
        /// </summary>
        private List<Inline> FindTextInTable( ref int currentWordIndex, string input, FindOptions findOptions )
        {
            FlowDocument document = Document;
            string[] words = input.Split( new[] { ' ' } );
            // A resumed search (index 0 or above) gets a second pass. If the first pass finds
            // nothing, the index is reset to -1 and the tables are scanned again from the top, so
            // the search wraps around once. A fresh search (-1) makes only one pass.
            int passes = currentWordIndex >= 0 ? 2 : 1;

            for( int pass = 1; pass <= passes; pass++ )
            {
                foreach( Block block in document.Blocks )
                {
                    Table table = block as Table;
                    if( table == null )
                        continue;

                    foreach( TableRowGroup rowGroup in table.RowGroups )
                    {
                        foreach( TableRow row in rowGroup.Rows )
                        {
                            foreach( TableCell cell in row.Cells )
                            {
                                foreach( Block cellBlock in cell.Blocks )
                                {
                                    Paragraph paragraph = cellBlock as Paragraph;
                                    if( paragraph == null )
                                        continue;

                                    // Skips a paragraph whose last run carries a tag index at or
                                    // below the stored one, treating it as already passed; with -1
                                    // or 0 no paragraph is skipped.
                                    if( currentWordIndex > 0 && GetInlineWordIndex( paragraph.Inlines.LastInline as Run ) <= currentWordIndex )
                                        continue;

                                    TextRange paragraphRange = new TextRange( paragraph.ContentStart, paragraph.ContentEnd );
                                    // Quick test on the whole paragraph text before walking its
                                    // inlines one by one.
                                    if( StringHelpers.IndexOf( input, paragraphRange.Text, findOptions ) < 0 )
                                        continue;

                                    foreach( Inline inline in paragraph.Inlines )
                                    {
                                        int wordIndex = GetInlineWordIndex( inline );
                                        List<Inline> phrase;
                                        if( wordIndex > currentWordIndex && IsPhraseMatch( inline, words, findOptions, out phrase ) )
                                        {
                                            // Remembers the first inline's index so the next call
                                            // resumes after this phrase.
                                            currentWordIndex = wordIndex;
                                            return phrase;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                currentWordIndex = -1;
            }
            // An empty list, not null, means no phrase was found.
            return new List<Inline>();
        }

        /// <summary>
        /// Trims both the word and the run text and tests whether the run contains the word under
        /// the given options. A Span is judged by its word-form run; any other inline, or none, is
        /// no match.
        /// </summary>
        private static bool InlineContainsText( Inline inline, string text, FindOptions options )
        {
            if( inline == null )
                return false;

            string trimmedText = text.Trim();
            Run run = inline as Run;
            if( run != null )
            {
                string runText = run.Text.Trim();
                if( StringHelpers.IndexOf( trimmedText, runText, options ) >= 0 )
                    return true;
            }
            else if( inline is Span )
            {
                Run wordFormRun = ConversationInlineHelpers.ExtractWordFormRunFromSpan( inline as Span );
                if( wordFormRun != null )
                    return InlineContainsText( wordFormRun, text, options );
            }
            return false;
        }

        /// <summary>
        /// Matches words[0] in the given inline and each further word in the next sibling inline,
        /// so "buenos días" needs an inline containing "buenos" directly followed by one containing
        /// "días". Running out of siblings makes the match fail.
        /// </summary>
        private static bool IsPhraseMatch( Inline inline, string[] words, FindOptions options, out List<Inline> phrase )
        {
            phrase = null;
            if( !InlineContainsText( inline, words[ 0 ], options ) )
                return false;

            Inline lastInline = inline;
            for( int i = 1; i < words.Length; i++ )
            {
                lastInline = lastInline.NextInline;
                if( !InlineContainsText( lastInline, words[ i ], options ) )
                    return false;
            }

            // The phrase is described by its first and last inline.
            phrase = new List<Inline> { inline, lastInline };
            return true;
        }

        /// <summary>
        /// Searches top-level paragraphs only and skips inlines that IsRevealed rejects; the pass
        /// and skip rules are the same as in FindTextInTable.
        /// </summary>
        private List<Inline> FindInlines( ref int currentWordIndex, string input, FindOptions findOptions )
        {
            FlowDocument document = Document;
            string[] words = input.Split( new[] { ' ' } );
            int passes = currentWordIndex >= 0 ? 2 : 1;

            for( int pass = 1; pass <= passes; pass++ )
            {
                foreach( Block block in document.Blocks )
                {
                    Paragraph paragraph = block as Paragraph;
                    if( paragraph == null )
                        continue;

                    if( currentWordIndex > 0 && GetInlineWordIndex( paragraph.Inlines.LastInline as Run ) <= currentWordIndex )
                        continue;

                    TextRange paragraphRange = new TextRange( paragraph.ContentStart, paragraph.ContentEnd );
                    if( StringHelpers.IndexOf( input, paragraphRange.Text, findOptions ) < 0 )
                        continue;

                    foreach( Inline inline in paragraph.Inlines )
                    {
                        if( inline == null || !IsRevealed( inline ) )
                            continue;

                        int wordIndex = GetInlineWordIndex( inline );
                        List<Inline> phrase;
                        if( wordIndex > currentWordIndex && IsPhraseMatch( inline, words, findOptions, out phrase ) )
                        {
                            currentWordIndex = wordIndex;
                            return phrase;
                        }
                    }
                }
                currentWordIndex = -1;
            }
            return new List<Inline>();
        }

        private static bool IsRevealed( Inline inline )
        {
            // A Span without a word-form run is judged by its own text effects.
            Run wordFormRun = inline is Span ? ConversationInlineHelpers.ExtractWordFormRunFromSpan( inline as Span ) : null;
            if( wordFormRun != null )
                return IsRevealed( wordFormRun );

            // An inline counts as revealed when it has no text effects or its first effect covers
            // no positions.
            return inline.TextEffects.Count <= 0 || inline.TextEffects[ 0 ].PositionCount == 0;
        }

        /// <summary>
        /// A pointer whose parent is not an Inline counts as obscured. Otherwise an inline counts
        /// as obscured when its foreground is not darker than gray, so such text is skipped by text
        /// search.
        /// </summary>
        private static bool IsInlineObscured( TextPointer position )
        {
            Inline inline = position.Parent as Inline;
            if( inline == null )
                return true;

            return !VariousExtensions.IsDarkerThan( inline.Foreground as SolidColorBrush, Colors.Gray );
        }

        /// <summary>
        /// Reads the tag index through ConversationInlineHelpers, falling back to NoWordIndex.
        /// </summary>
        private static int GetInlineWordIndex( FrameworkContentElement inline )
        {
            int wordIndex;
            if( ConversationInlineHelpers.GetContentElementTagIndex( inline, out wordIndex ) )
                return wordIndex;

            return NoWordIndex;
        }

        private static bool IsWordChar( char character )
        {
            return char.IsLetterOrDigit( character ) || character == '_';
        }

        /// <summary>
        /// Looks one character past each end of the range. At the document start or a line start
        /// only the following character is checked, at the document end only the preceding one, and
        /// elsewhere both. When no text lies next to the range, GetTextInRun copies nothing, the
        /// buffer keeps '\0', and that side counts as a boundary.
        /// </summary>
        private bool IsWholeWord( TextRange textRange )
        {
            char[] buffer = new char[ 1 ];

            if( textRange.Start.CompareTo( Document.ContentStart ) == 0 || textRange.Start.IsAtLineStartPosition )
            {
                textRange.End.GetTextInRun( LogicalDirection.Forward, buffer, 0, 1 );
                return !IsWordChar( buffer[ 0 ] );
            }

            if( textRange.End.CompareTo( Document.ContentEnd ) == 0 )
            {
                textRange.Start.GetTextInRun( LogicalDirection.Backward, buffer, 0, 1 );
                return !IsWordChar( buffer[ 0 ] );
            }

            textRange.End.GetTextInRun( LogicalDirection.Forward, buffer, 0, 1 );
            if( IsWordChar( buffer[ 0 ] ) )
                return false;

            textRange.Start.GetTextInRun( LogicalDirection.Backward, buffer, 0, 1 );
            return !IsWordChar( buffer[ 0 ] );
        }
    }
}
