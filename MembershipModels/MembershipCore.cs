/*
 * Collects small static helpers: a lookup from storage bucket name to AWS region, UTF-8 Base64
 * encoding and decoding of text, and a one-line description of the protocols enabled on
 * ServicePointManager.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Net;
using Amazon;

namespace MembershipModels
{
    public class MembershipCore
    {
        /// <summary>
        /// String tags that name kinds of binary files.
        /// </summary>
        public const string BinaryFileTypeImage = "Image";
        public const string BinaryFileTypeSound = "Sound";
        public const string BinaryFileTypePortalMessage = "PortalMessage";

        /// <summary>
        /// The match is exact and case-sensitive, so "dorretor-installs" gives USEast1 while
        /// "Dorretor-Installs" falls to the default. Any name not listed, null included, returns
        /// USWest2.
        /// </summary>
        public static Amazon.RegionEndpoint GetBucketRegion(string bucketName)
        {
            switch (bucketName)
            {
                case "flashcard-decks":              return Amazon.RegionEndpoint.USWest2;
                case "dorretor-flc-installs":        return Amazon.RegionEndpoint.USWest2;

                case "dorretor-installs":            return Amazon.RegionEndpoint.USEast1;

                case "dorretor-spv-condp":               return Amazon.RegionEndpoint.USWest2;
                case "dorretor-spv-features":            return Amazon.RegionEndpoint.USWest2;
                
                case "dorretor-spv-installs":            return Amazon.RegionEndpoint.USEast1;

                case "dorretor-spv-mac-installs":        return Amazon.RegionEndpoint.USWest1;
                case "dorretor-spv-mac-spanish":         return Amazon.RegionEndpoint.USWest1;
                
                case "dorretor-spv-miscfiles":           return Amazon.RegionEndpoint.USEast1;
                case "dorretor-spv-spanish":             return Amazon.RegionEndpoint.USEast1;
                case "dorretor - spv - spanish - test":  return Amazon.RegionEndpoint.USEast1;

                case "dorretor-tut-installs":            return Amazon.RegionEndpoint.USEast1;
                case "DorretorWebsite":                  return Amazon.RegionEndpoint.USEast1;

                // Both data buckets share one return through case fall-through.
                case "dorretor-lorrezo-data":
                case "dorretor-sonrie-data":         return Amazon.RegionEndpoint.USWest2;

                default:                             return Amazon.RegionEndpoint.USWest2;
            }
        }

        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Throws FormatException when the input is not valid Base64. The bytes are read as UTF-8,
        /// which reverses Base64Encode.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Reports the process-wide SecurityProtocol flags as their enum text after a fixed label.
        /// </summary>
        public static string GetNetworkProtocolsInfo()
        {
            string enabled = "Enabled Service Point protocols:   " + ServicePointManager.SecurityProtocol.ToString();
            return enabled;
        }
    }
}
