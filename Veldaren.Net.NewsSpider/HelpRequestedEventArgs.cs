/*
 * An EventArgs subclass with an empty constructor and no fields, so it carries nothing beyond its
 * type.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
	public class HelpRequestedEventArgs : System.EventArgs
	{
		public HelpRequestedEventArgs ()
		{
		}
	}
}
