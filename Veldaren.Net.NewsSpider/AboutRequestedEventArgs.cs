/*
 * An EventArgs subclass with an empty constructor and no fields, so it carries nothing beyond its
 * type; the twin of HelpRequestedEventArgs for the About menu item.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
	public class AboutRequestedEventArgs : System.EventArgs
	{
		public AboutRequestedEventArgs ()
		{
		}
	}
}
