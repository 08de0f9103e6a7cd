/*
 * Flattens an exception and its chain of inner exceptions into delimited strings, and can split
 * such strings back into one entry per exception. The constructor walks the chain once, outermost
 * first, and numbers each level from 1. Split works on the Message or StackTrace text that this
 * walk builds. For an exception "A" wrapping "B", Message becomes "(1):A~~(2):B~~", and Split
 * returns "(1):A~~" and "(2):B~~".
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace IxriRel
{
    public class ExceptionUnpacker
    {
        private const string DelimiterLeft = "(";
        private const string DelimiterRight = "):";
        private const string DelimiterEnd = "~~";

        public ExceptionUnpacker(Exception ex)
        {
            Message = string.Empty;
            StackTrace = string.Empty;
            ContainedExceptionsCount = 0;
            UnpackException(ex);
        }

        public string Message { get; private set; }
        public string FriendlyMessage { get; private set; }
        public string StackTrace { get; private set; }
        public int ContainedExceptionsCount { get; private set; }


        /// <summary>
        /// Null gives an empty list. Text with no numbered prefix also gives an empty list, because
        /// only regex matches are collected.
        /// </summary>
        public static List<string> Split(string messageOrTrace)
        {
            if (messageOrTrace == null) return new List<string>();
            return ParseExceptionStrings(messageOrTrace);
        }

        private static List<string> ParseExceptionStrings(string text)
        {
            var exceptionStrings = new List<string>();
            try
            {
                // Each match runs from a "(n):" prefix with one or two digits to the nearest "~~".
                // Singleline lets a match span the newlines inside a stack trace. The groups are
                // non-capturing, so each match adds only its whole text once.
                Regex objRx = new Regex(@"(?:(?:\([\d]{1,2}\):).*?~~)", RegexOptions.Singleline);
                for (Match match = objRx.Match(text); match.Success; match = match.NextMatch())
                {
                    for (var groupIndex = 0; groupIndex < match.Groups.Count; groupIndex++)
                    {
                        Group grp = match.Groups[groupIndex];
                        if (grp.Success && grp.Length > 0)
                            exceptionStrings.Add(grp.Value);
                    }
                }
            }
            catch (ArgumentException)
            {
                // Just return what we've gotten
            }

            return exceptionStrings;
        }

        /// <summary>
        /// The recursion goes down InnerException, so entries appear outermost first.
        /// FriendlyMessage starts as null; string concatenation treats that as empty. Its messages
        /// are separated by two spaces, not by delimiters.
        /// </summary>
        private void UnpackException(Exception ex)
        {
            Message += GetPrefix() + (ex.Message ?? string.Empty) + DelimiterEnd;
            FriendlyMessage += ex.Message + "  ";
            StackTrace += GetPrefix() + (ex.StackTrace ?? string.Empty) + DelimiterEnd;
            ContainedExceptionsCount += 1;
            if (ex.InnerException != null)
                UnpackException(ex.InnerException);
        }

        private string GetPrefix()
        {
            // This is read before ContainedExceptionsCount is incremented, so the first exception
            // gets "(1):".
            return DelimiterLeft + (ContainedExceptionsCount + 1) + DelimiterRight;
        }
    }
}
