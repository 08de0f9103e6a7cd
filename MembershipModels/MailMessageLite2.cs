/*
 * A plain data carrier for one email: addresses, display names, subject and body, plus an optional
 * attachment given as a file name and Base64-encoded content.
 */
namespace MembershipModels
{
    public class MailMessageLite2
    {
        public string ToAddress { get; set; }
        public string ToCarbonCopy { get; set; }
        public string ToBlindCopy { get; set; }
        public string FromAddress { get; set; }
        public string ToName { get; set; }
        public string FromName { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string AttachmentFilename { get; set; }
        public string Base64Attachment { get; set; }
    }
}
