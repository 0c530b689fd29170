/*
 * Four expression element kinds, each given a fixed explicit integer value.
 */
namespace Veldaren.VisualRegExp
{
    internal enum ReType
	{
		Word = 30275,
		xSeqChars = 30276,
		xLstChars = 30277,
		Number = 30278,
	}
}
