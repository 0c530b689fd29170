/*
 * Holds a username and password pair, stored exactly as given.
 */
using Veldaren;
using System.Net.Sockets;

namespace Veldaren.Net.Nntp
{
    public class AuthParams
    {
        public string Username, Password;

        public AuthParams(string Username, string Password)
        {
            this.Username = Username;
            this.Password = Password;
        }
    }
}
