/*
 * Holds one server entry for a list view: its ServerSettings, the date it was added as text, and a
 * description. The strings start empty and the settings start null until they are assigned.
 */
namespace Veldaren.Net.NewsSpider
{
	using System;
	using Veldaren.Net.Nntp ;

	/// <summary>
	///	Specialized data structure that represents one list element within the news hierarchy list.
	/// </summary>
	internal sealed class ServerViewItem
	{
		/// <summary>
		/// Settings of the news server.
		/// </summary>
		private ServerSettings serverSets = null;
		/// <summary>
		/// Date when the server was added.
		/// </summary>
		private string dateAdded = string.Empty ;
		/// <summary>
		/// Description of the server.
		/// </summary>
		private string description = string.Empty ;

		/// <summary>
		/// Constructs new instance of the class.
		/// </summary>
		public ServerViewItem()
		{
		}

		/// <summary>
		/// Gets or sets the server sets.
		/// </summary>
		internal ServerSettings Settings
		{
			get{ return serverSets ; }
			set
			{
				// Null is rejected with ArgumentOutOfRangeException, so once set the settings
				// cannot go back to null, though a new item returns null until its first
				// assignment.
				if( value == null ) throw new ArgumentOutOfRangeException() ;
				serverSets = value ;
			}
		}

		/// <summary>
		/// Gets or sets the date when the server was added.
		/// </summary>
		internal string Date 
		{
			get{ return dateAdded ; }
			set{ dateAdded = value ; }
		}

		/// <summary>
		/// Gets or sets the description of the server.
		/// </summary>
		internal string Description
		{
			get{ return description ; }
			set{ description = value ; }
		}
	}
}
