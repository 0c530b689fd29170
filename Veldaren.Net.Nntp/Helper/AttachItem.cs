namespace Veldaren.Net.Nntp.Helper
{
	/// <summary>
	/// <para>AttachItem is one attachment cut out of an article: a uuencoded block (BINARY_INLINED, the whole
	/// file) or a yEnc part (BINARY_ENCODED), with the encoded lines it carries in Data.</para>
	/// <para>A single-part yEnc file leaves Sections_Count and total_size at 0; a part of a multipart one
	/// takes part, total and size of its =ybegin line and begin-1 of its =ypart line as offset.
	/// size is the count of decoded bytes the item holds.</para>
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
