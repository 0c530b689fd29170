namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for EndPointReachedEventHandler.
	/// </summary>
	public delegate void EndPointReachedEventHandler(object sender, 
		EndPointReachedEventArg evArg);
}
