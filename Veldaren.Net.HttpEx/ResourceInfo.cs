namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for ResourceInfo.
	/// </summary>
	public struct ResourceInfo
	{
		public string contentType;

		/// <summary>
		/// The field name is spelled this way, and callers must use that spelling.
		/// </summary>
		public int contenLength;
	}
}
