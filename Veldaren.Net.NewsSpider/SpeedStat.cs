/*
 * Adds byte counts under a lock and reports the bytes per second since the previous reading, then
 * resets the count and start time.
 */
namespace Veldaren.Net.NewsSpider 
{
	using System;
	using System.Net.Sockets;

	/// <summary>
	/// Counts downloaded bytes and computes the average download speed.
	/// </summary>
	public class SpeedStat
	{
		private int bytesDown = 0;	
		private DateTime lastClear = System.DateTime.Now;
		private object syncUpdate = new object();
		public SpeedStat()
		{		
		}

		public double GetAverage()
		{
			try 
			{
				lock(syncUpdate)
				{
					// Example: 50000 bytes over 2.0 seconds gives 25000.
					double d = bytesDown / (System.DateTime.Now - lastClear).TotalSeconds;
					// No time gone since the last reading: the bytes wait for the next one.
					if(double.IsNaN(d) || double.IsInfinity(d)) return 0;
					lastClear = System.DateTime.Now;
					bytesDown = 0;
					return d;
				}
			}
			catch
			{
				return 0;
			}
		}

		public void AddBytes(int btsSended)
		{
			lock(syncUpdate)
			{
				bytesDown	+= btsSended;
			}
		}
	}
}
