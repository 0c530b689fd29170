/*
 * Serializable settings record for one filter: a display name, an include flag that defaults to
 * true, and an untyped object, all exposed through plain get/set properties.
 */
using System;
using System.Windows.Forms;

using Veldaren.VisualRegExp;

namespace Veldaren.Net.NewsSpider
{
	[Serializable]
	internal sealed class Filter
	{
		internal	string				ScreenName
		{
			get	{ return screenName; }
			set { screenName = value; }
		}

		internal	bool				Include
		{
			get	{ return include; }
			set { include = value; }
		}

		internal	object				BinObj
		{
			get	{ return binObj; }
			set	{ binObj = value; }
		}
		private		string				screenName			= String.Empty;
		private		bool				include				= true;
		/// <summary>
		/// Null until assigned; no type is enforced on what is stored here.
		/// </summary>
		private		object				binObj				= null;
	}
}
