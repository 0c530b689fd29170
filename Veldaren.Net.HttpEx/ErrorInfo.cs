/*
 * Pairs an HTTP status code with an error type defaulting to Succeed.
 */
using Veldaren.Net;

namespace Veldaren.Net.HttpEx
{
    public class ErrorInfo
    {
        public System.Net.HttpStatusCode httpCode;
        public ErrorType errorType = ErrorType.Succeed;
    }
}
