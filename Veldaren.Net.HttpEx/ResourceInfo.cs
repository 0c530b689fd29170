namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for ResourceInfo.
	/// </summary>
	public struct ResourceInfo
	{
		public string contentType;

		/// <summary>
		/// The content length, or -1 when the response gives none.
		/// </summary>
		public int contenLength;
	}
}
