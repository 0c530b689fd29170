/*
 * Holds one timestamped, coloured line of text together with an id for the thread that created it.
 */
using System;


using System.Drawing;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class Note
	{
		private DateTime timeStamp = new DateTime();
		private string text = string.Empty;
		private Color color = Color.Black;
		private string tid = string.Empty;

		internal Note( string text, Color color )
		{
			this.text		= text;
			this.color		= color;
			this.timeStamp	= DateTime.Now;
			// The id is the creating thread's hash code as a string, taken at construction, so a
			// note made on a worker thread keeps that thread's id.
			this.tid		= System.Threading.Thread.CurrentThread.GetHashCode().ToString();
		}


		internal string Tid
		{
			get{ return this.tid; }
		}
		internal string Text
		{
			get{ return this.text; }
			set{ this.text = value; }
		}
		internal Color NoteColor
		{
			get{ return this.color; }
			set{ this.color = value; }
		}
		internal DateTime TimeStamp
		{
			get{ return this.timeStamp; }
			set{ this.timeStamp = value; }
		}
	}
}
