/*
 * Operator kinds for logical tree nodes, each with a fixed value.
 */
namespace Veldaren.VisualRegExp
{ 
    internal enum LogicalNodeType 
	{
		And = 12291,
		Not = 12292,
		Or = 12293,
		Near = 12294,
	}
}
