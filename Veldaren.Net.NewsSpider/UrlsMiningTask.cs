/*
 * Serializable MiningTask subtype with no members of its own; only its type tells it apart.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
	[Serializable]
	internal sealed class UrlsMiningTask : MiningTask
	{

	}
}
