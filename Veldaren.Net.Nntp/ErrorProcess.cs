namespace Veldaren.Net.Nntp
{
    /// <summary>
    /// Reads NNTP status lines ("NNN text"). 1xx-3xx are answers that let the exchange go on;
    /// 4xx and 5xx are the server's errors, and 6xx-9xx are the library's own failures.
    /// A line with no code (null, or a data line) is no error.
    /// </summary>
    public class ErrorProcess
    {
        public int GetCode(string reply)
        {
            // A status line is three digits, then a space or the end of the line
            if (reply == null || reply.Length < 3 || (reply.Length > 3 && reply[3] != ' '))
                return 0;
            for (int i = 0; i < 3; i++)
                if (reply[i] < '0' || reply[i] > '9')
                    return 0;
            return int.Parse(reply.Substring(0, 3));
        }

        public bool IsOk(int code)
        {
            return code < 400;
        }

        public bool IsOk(string reply)
        {
            return IsOk(GetCode(reply));
        }

        public ErrorInfo GetErrorInfo(string reply)
        {
            ErrorInfo ei = new ErrorInfo();
            ei.ErrorCode = GetCode(reply);
            ei.ErrorMessage = reply == null ? string.Empty : (reply.Length > 4 ? reply.Substring(4) : string.Empty);
            return ei;
        }
    }
}
