/*
 * Holds size constants: bytes per megabyte (1024 × 1024, as a double) and megabytes per audio CD.
 */
namespace ConversationBase
{
    public class UsefulConsts
    {
        public const double BytesPerMB = 1024 * 1024;
        public const int MBPerAudioCD = 700;
    }
}
