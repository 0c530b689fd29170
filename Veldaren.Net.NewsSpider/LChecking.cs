/*
 * Start-up checks of the control. The wizard opens by itself on a first start, when no news
 * server has been stored yet: the servers pane has already loaded its storage file by the time
 * NewsSpiderControl asks.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class LChecking
	{
		private LChecking()
		{
		}

		/// <summary>
		/// True while the servers pane holds no server.
		/// </summary>
		internal static bool IsWizardNeeded()
		{
			return ServerMControl.Servers.Count == 0;
		}
	}
}
