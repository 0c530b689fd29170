/*
 * Holds one server's connection settings and is marked Serializable, so it can be stored as a
 * string inside the servers file. The name and port setters throw ArgumentOutOfRangeException on a
 * blank name or a port of zero or below. UserName and Password accept any value, and null means no
 * login.
 */
using System;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Класс храннит свойства сервера для дальнейшего сохранения
	/// </summary>
	[Serializable]
	internal sealed class ServerSettings
	{
		/// <summary>
		/// Имя сервера - undefined by default
		/// </summary>
		internal string ServerName
		{
			set 
			{ 
				// This throw is how the settings dialogs reject a blank name, since their callers
				// catch it and reopen the form.
				if ((value == null) || (value.Length <= 0))
					throw new ArgumentOutOfRangeException();

				this.serverName = value;
			}
			get { return this.serverName; }
		}

		/// <summary>
		/// Порт, по которому вести коммуникации 119 by default
		/// </summary>
		internal Int32 Port
		{
			set 
			{ 
				// The default 119 is the standard NNTP port. Any positive value is accepted, with
				// no upper bound.
				if (value <= 0)
					throw new ArgumentOutOfRangeException();

				this.port = value;
			}
			get { return this.port; }
		}

		/// <summary>
		/// Имя пользователя для подключения. По умолчанию null
		/// </summary>
		internal string UserName
		{
			set { this.userName = value; }
			get { return this.userName; }
		}

		/// <summary>
		/// Пароль для подключения. По умолчанию null
		/// </summary>
		internal string Password
		{
			set { this.password = value; }
			get { return this.password; }
		}

		#region Переменные:
		/// <summary>
		/// Имя сервера
		/// </summary>
		private string serverName = String.Empty;

		/// <summary>
		/// Порт, по которому вести коммуникации
		/// </summary>
		private Int32 port = 119;

		/// <summary>
		/// Имя пользователя для подключения
		/// </summary>
		private string userName = null;

		/// <summary>
		/// Пароль для подключения
		/// </summary>
		private string password = null;
		#endregion
	}
}
