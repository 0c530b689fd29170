namespace Veldaren.Net.Nntp.Helper
{
    /// <summary>
    /// One attachment cut out of an article: a uuencoded block or a yEnc part, with the encoded
    /// lines it carries.
    /// </summary>
    public class AttachItem
    {
        public string FileName = string.Empty;
        public int Section = 0;
        public int Sections_Count = 0;
        public int total_size = 0;
        public long offset = 0;
        public int size = 0;
        public AttachTypes AT = AttachTypes.NONE;
        public string DebugSourceArticle = string.Empty;
        public string Data = string.Empty;
    }
}
