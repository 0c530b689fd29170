/*
 * XmlTreezer compares the saved type attribute with the Logical name.
 */
namespace Veldaren.VisualRegExp
{
	internal enum TreeNodeType
	{
		Logical = 17527,
		Text = 17528,
	}
}
