/*
 * Plain data holder for a microphone check: system mic, other mics, presence, mute state, volume
 * and error text; OtherMics starts as an empty list.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Windows.Forms;

namespace MembershipServicesClient
{
    public class MicInfo
    {
        public MicInfo()
        {


            OtherMics = new List<string>();
        }

        public string SystemMic { get; set; }
        public List<string> OtherMics { get; set; }

        public bool MicExists { get; set; }
        public bool IsMuted { get; set; }
        public int Volume { get; set; }
        public string Error { get; set; }
    }
}
