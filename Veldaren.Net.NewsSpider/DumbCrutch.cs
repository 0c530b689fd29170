/*
 * Gives the whole program one shared place to keep a GroupsListCash instance, through the static
 * Cacher property.
 */
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

using Veldaren.Net.Nntp;
using Veldaren.VisualRegExp;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class DumbCrutch
	{
		internal static GroupsListCash		Cacher
		{
			get	{ return grpCache;	}
			set	{ grpCache = value; }
		}
		/// <summary>
		/// Null until something assigns Cacher.
		/// </summary>
		private static			GroupsListCash		grpCache		= null;
	}
}
