using System;
using System.Net;

namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for HttpTask.
	/// </summary>
	public abstract class HttpTask
	{
		protected Guid taskId;

		protected HttpEndPoint httpEndPt = null;

		protected int timeout = 30000;

		/// <summary>
		/// Each new task gets a fresh Guid, and that Guid is what the == and != operators compare.
		/// </summary>
		public HttpTask()
		{
			taskId = System.Guid.NewGuid();
		}

		/// <summary>
		/// Copies the source task's Id, so the new task compares == to it even when its type
		/// differs.
		/// </summary>
		internal HttpTask(HttpTask httpTask)
		{
			taskId = httpTask.taskId;
		}

		public Guid Id
		{
			get 
			{
				return taskId;
			}
		}

		public int Timeout
		{
			get
			{
				return timeout;
			}
			set
			{
				// Zero or a negative value resets the timeout to the default of 30000 ms rather
				// than being stored.
				int i = 30000;
				if(value > 0)
					i = value;
				timeout = i;
			}
		}

		public HttpEndPoint EndPoint
		{
			get 
			{
				return httpEndPt;
			}
			set 
			{
				httpEndPt = value;
			}
		}

		/// <summary>
		/// reload Equals
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj) 
		{
			HttpTask t = null;

			if(obj == null)
				return false;

			try
			{
				// A cast that fails lands in the catch and yields false, not an exception.
				t = (HttpTask)obj;
			}
			catch
			{
				return false;
			}

			// This uses the overloaded !=, so two different objects that share an Id count as
			// equal.
			if(t != this)
				return false;

			return true;
		}

		/// <summary>
		/// Hashes the Id, as == compares Ids, so a task and its copy find each other in a
		/// Hashtable.
		/// </summary>
		public override int GetHashCode()
		{
			return taskId.GetHashCode();
		}

		public static bool operator == (HttpTask t1, HttpTask t2)
		{
			// When either side is null, the result is true only when both are null.
			if(object.Equals(t1, null) || object.Equals(t2, null))
				return object.Equals(t1, t2);

			if(t1.taskId != t2.taskId)
				return false;

			return true;
		}

		public static bool operator != (HttpTask t1, HttpTask t2)
		{
			if(object.Equals(t1, null) || object.Equals(t2, null))
				return !object.Equals(t1, t2);

			if(t1.taskId == t2.taskId)
				return false;

			return true;
		}
	}
}
