/*
 * Provides small standalone helpers: size subtraction, brush brightness comparison, character
 * counting, null-guarded evaluation, and in-place or copied list shuffling. It also holds a WPF
 * value converter that inverts a Visibility. None of them shares state with another; each shuffle
 * creates its own Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ConversationBase
{
    #region Extension Methods

    /// <summary>
    /// See page 396 of "Pro LINQ In C#2008"
    /// </summary>
    public static class VariousExtensions
    {
        public static Size Subtract(this Size s1, Size s2)
        {
            // Subtracts component-wise; Size rejects negative dimensions, so an s2 larger than s1
            // in either dimension throws.
            return new Size(s1.Width - s2.Width, s1.Height - s2.Height);
        }

        /// <summary>
        /// Returns true if brush is darker than the passed color
        /// </summary>
        /// <param name="brush">Can be null</param>
        /// <param name="color">Cannot be null</param>
        public static bool IsDarkerThan(this SolidColorBrush brush, Color color)
        {
            // A null brush counts as darker than any color.
            if (brush == null)
                return true;
            // Brightness is the plain sum of the three channels, 0 to 765, with alpha ignored;
            // e.g. (200,0,0) sums to 200 and is darker than (100,100,100) at 300.
            var passedColorScaled = (color.R + color.G + color.B);
            var subjectColorScaled = (brush.Color.R + brush.Color.G + brush.Color.B);
            return subjectColorScaled < passedColorScaled;
        }

        public static int CountChar(this string str, char c)
        {
            // Linear scan of every char; an empty string gives 0.
            var cnt = 0;
            for (var i = 0; i < str.Length; i++)
            {
                if (str[i] == c)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        [Obsolete]
        public static TResult With<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator)
            where TInput : class
            where TResult : class
        {
            // The evaluator is skipped when o is null, so chained With calls yield null at the
            // first null link.
            return (o == null) ? null : evaluator(o);
        }

        [Obsolete]
        public static TResult Return<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator, TResult failureValue)
            where TInput : class
        {
            // Like With, but yields failureValue on null, and TResult may be a value type.
            return (o == null) ? failureValue : evaluator(o);
        }

        /// <summary>
        /// See http://stackoverflow.com/questions/273313/randomize-a-listt
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            var rng = new Random();
            // Fisher–Yates in place: n walks down from the last index, and each pass swaps
            // position n with a random index from 0 to n.
            var n = list.Count;
            // Lists of 0 or 1 items are left untouched.
            while (n > 1)
            {
                n--;
                // Next's bound is exclusive, so k ranges over 0..n and may equal n, leaving that
                // item in place; e.g. with 3 items, the first pass has n = 2 and k is 0, 1 or 2.
                var k = rng.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }


        /// <summary>
        /// Returns a new list in random order and leaves the source unchanged, by sorting on a
        /// random key drawn for each item.
        /// </summary>
        public static IList<T> GetShuffledCopy<T>(this IList<T> list)
            where T : class            
        {
            var rnd = new Random();
            var shuffled = from item in list
                           orderby rnd.Next()
                           select item;

            return shuffled.ToList();
        }
    }
    #endregion
    /// <summary>
    /// Inverts a Visibility for one-way bindings: Visible becomes Collapsed, and Hidden or
    /// Collapsed becomes Visible.
    /// </summary>
    public class VisibilityToOppositeVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // A null source is treated like Visible and hides the target.
                return Visibility.Collapsed;
            }

            // The unboxing cast throws for any value that is not a Visibility.
            return (Visibility)value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is supported; a TwoWay binding that writes back throws here.
            throw new NotSupportedException();
        }

        #endregion
    }
}
