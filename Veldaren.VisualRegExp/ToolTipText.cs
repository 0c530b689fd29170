/*
 * Holds the tooltip texts for the editor's buttons as compile-time constants.
 */
namespace Veldaren.VisualRegExp
{
	sealed class ToolTipText
	{

        internal const string btnAll = "Delete all entries in the RegEx tree.";
        internal const string btnBranch = "Delete term selected and all the child terms.";
        /// <summary>
        /// The \r\n sequences break a tooltip into separate lines.
        /// </summary>
        internal const string btnAnd = "Inserts logical term which sets their \r\nchilds sequentially one after another" +
                                                  "\r\nExample: firstChildTermsecondChildTerm and so on.";
        internal const string btnOr = "Inserts logical term which alternates their childs.";
        /// <summary>
        /// This describes the Near connector in Term, which puts any run of characters, newlines
        /// included, between children.
        /// </summary>
        internal const string btnNear = "Insert logical term similar to \"And\" term but \r\ndiffers in the method of concatenate their childs\r\nit permit any number of any characters between their\r\nchilds.";
        internal const string btnNot = "Insert logical term which negates appearance of \r\nthe child term in the text, you create RegEx for.";
        internal const string btnAdv = "Set some advanced settings.";
        internal const string btnExpr = "Insert text expression.";
        internal const string btnChange = "Change currently selected term.";
	}
}
