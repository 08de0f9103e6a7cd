/*
 * Represents a zoom percentage tied to a reference. It converts lists of these to and from a text
 * form in which each entry is reference^value and entries are separated by '|'.
 */
using System;
using System.Collections.Generic;

namespace MembershipModels
{
    public class ZoomItem
    {
        public const char zoomDelimiter = '|';
        public const char zoomTokenDelimiter = '^';

        /* format is:
         * RefId1^37 | RefId2^38 | RefId3^39
         */

        public ZoomItem() { }

        public ZoomItem(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Clamps for display: 0 or below shows "100%", above 300 shows "300%", and 150 shows
        /// "150%". Value itself is left unchanged.
        /// </summary>
        public string Name
        {
            get
            {
                if (Value <= 0)
                {
                    return "100%";
                }
                if (Value > 300)
                {
                    return "300%";
                }
                return Value.ToString() + "%";
            }
        }

        public int Value { get; set; }

        public string Reference { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Blank input yields an empty list. Spaces are not trimmed, so " RefId2^38" gives
        /// Reference " RefId2", while int.Parse accepts the space around the number. A segment
        /// without '^' throws IndexOutOfRangeException, and a non-numeric value throws
        /// FormatException.
        /// </summary>
        public static List<ZoomItem> ParseZoomChanges(string zoomChanges)
        {
            List<ZoomItem> zoomItems = new List<ZoomItem>();

            if (!string.IsNullOrWhiteSpace(zoomChanges))
            {
                string[] zooms = zoomChanges.Split(zoomDelimiter);
                foreach (string z in zooms)
                {
                    string[] parts = z.Split(zoomTokenDelimiter);

                    ZoomItem item = new ZoomItem();
                    item.Value = int.Parse(parts[1]);
                    item.Reference = parts[0];

                    zoomItems.Add(item);
                }
            }
            return zoomItems;
        }

        /// <summary>
        /// Builds the form that ParseZoomChanges reads: two items give "A^37|B^38", and an empty
        /// list gives "". It uses no instance state.
        /// </summary>
        public string CreateZoomString(List<ZoomItem> zoomItems)
        {
            string detailInfo = string.Empty;

            foreach (ZoomItem item in zoomItems)
            {
                if (string.IsNullOrWhiteSpace(detailInfo))
                {
                    detailInfo = item.Reference + zoomTokenDelimiter + item.Value.ToString();
                }
                else
                {
                    detailInfo += zoomDelimiter;
                    detailInfo += item.Reference + zoomTokenDelimiter + item.Value.ToString();
                }
            }
            return detailInfo;
        }
    }
}
