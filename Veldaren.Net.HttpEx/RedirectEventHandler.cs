namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for RedirectEventHandler.
	/// </summary>
	public delegate void RedirectEventHandler(object sender, 
		RedirectEventArg evArg);
}
