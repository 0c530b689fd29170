using System;
using System.Xml;

namespace Veldaren.VisualRegExp
{
	/// <summary>
	/// Turns the maker's tree document into the regular expression. Each term directly under the
	/// document element is evaluated by its own Term, and the results follow one another.
	/// </summary>
	internal sealed class RegExpGenerator
	{
		private static bool ignoreCase = false;

		/// <summary>
		/// Lets character lists and ranges also admit carriage return, tab and newline.
		/// </summary>
		internal static bool AdvChars
		{
			set { Term.AdvChars = value; }
		}

		/// <summary>
		/// When set, the pattern starts with the inline option "(?i)".
		/// </summary>
		internal static bool IgnoreCase
		{
			set { ignoreCase = value; }
		}

		internal static string GenerateRegExp(XmlDocument xmlDoc)
		{
			string reExp = String.Empty;
			foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
			{
				XmlElement elem = node as XmlElement;
				if (elem != null)
					reExp += new Term(elem).Evaluate();
			}
			if (ignoreCase && reExp.Length > 0)
				reExp = "(?i)" + reExp;
			return reExp;
		}
	}
}
