/*
 * Describes a published set of update notices. Each UpdateItem tags its kind with UpdateItemType
 * and carries a version, a URL and start and end dates.
 */
using System;
using System.Collections.Generic;

namespace MembershipModels
{
    public class UpdateInfo
    {
        public enum UpdateItemType
        {
            SupportEmail,
            SupportPhone,
            MembershipWebsiteUrl,
            WebService,
            VoicesUpdate,
            FlashcardsUpdate,
            TutorialUpdate,
            Other
        }

        private List<UpdateItem> _items;

        public UpdateInfo()
        {
            _items = new List<UpdateItem>();
        }

        public DateTime Published { get; set; }

        /// <summary>
        /// The list is created in the constructor and cannot be replaced from outside, so callers
        /// add to it in place.
        /// </summary>
        public List<UpdateItem> Items
        {
            get { return _items; }
            private set { _items = value; }
        }
    }

    public class UpdateItem
    {
        public UpdateInfo.UpdateItemType ItemType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Url { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
