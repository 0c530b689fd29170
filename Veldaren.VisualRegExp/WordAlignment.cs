/*
 * Begin has an explicit value, and End, Complete and NonAligned take the next three.
 */
namespace Veldaren.VisualRegExp
{
		internal enum WordAlignment 
	{
		Begin = 38947 ,
		End ,
		Complete ,
		NonAligned,
	}
}
