/*
 * Sends GET and POST requests through HttpWebRequest, which also handles https URLs, and keeps the
 * reply in webResp for the IsRedirected and IsSucceed checks. Automatic redirects are off, so a
 * 3xx reply is returned to the caller rather than followed. Each request is registered in the task
 * context's workers before it is sent, and failures are reported as false rather than thrown.
 */
using System;
using System.IO;
using System.Net;

namespace Veldaren.Net.HttpEx
{
    /// <summary>
    /// Summary description for RawHttpsDriver.
    /// </summary>
    class RawHttpsDriver
    {
        /// <summary>
        /// Holds the last response obtained; a failed call leaves the previous value, null at
        /// first.
        /// </summary>
        public HttpWebResponse webResp = null;

        #region Ctor Dtor
        public RawHttpsDriver()
        {}
        #endregion

        #region public
        /// <summary>
        /// Posts the bytes from getBytesPOST to the address from getServerModuleName, both taken
        /// from the current task's URL, while headers come from the real task's endpoint.
        /// </summary>
        public bool MakePostRequest(TaskContext taskCtx) 
        {
            HttpWebRequest request = null;

            try
            {
                request = (HttpWebRequest)WebRequest.Create(
                    taskCtx.currentTask.EndPoint.Url.getServerModuleName());

                request.AllowAutoRedirect = false;
                taskCtx.workers.wRequest = request;
            }
            catch
            {
                return false;
            }
            
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-shockwave-flash, */*";

            //Added some HTTP Heaer Informatioins
            WebHeaderCollection headerColl = 
                taskCtx.realTask.EndPoint.Headers;

            // Only User-Agent and Referer are copied from the endpoint's headers, and only when
            // non-empty; any other entries aren't sent.
            if(headerColl != null)
            {
                String headers;

                headers = headerColl["User-Agent"];
                if(headers != null && headers.Length > 0)
                    request.UserAgent = headers;

                headers = headerColl["Referer"];
                if(headers != null && headers.Length > 0)
                    request.Referer = headers;
            }

            Stream reqStream;
            byte[] postData;
            try
            {
                postData = 
                    taskCtx.currentTask.EndPoint.Url.getBytesPOST();

                // ContentLength has to be set before GetRequestStream, as HttpWebRequest rejects
                // changes once the stream is opened.
                request.ContentLength = postData.Length;

                reqStream = request.GetRequestStream();

                reqStream.Write(postData, 0, postData.Length);
                reqStream.Close();

                // GetResponse throws for error statuses such as 404 or 500, so those end in the
                // catch and return false.
                webResp = (HttpWebResponse)
                    request.GetResponse();

                request = null;
            }
            catch
            {
                // Aborting the request closes a request stream left open and its connection.
                request.Abort();
                return false;
            }
			return true;
        }

        /// <summary>
        /// Requests the current task's absolute URI with the same redirect, registration and header
        /// handling as the POST path.
        /// </summary>
        public bool MakeGetRequest(TaskContext taskCtx) 
        {
            HttpWebRequest request = null;

            try
            {
                request = (HttpWebRequest)WebRequest.Create(
                    taskCtx.currentTask.EndPoint.Url.Uri.AbsoluteUri);
                request.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-shockwave-flash, */*";

                request.AllowAutoRedirect = false;
                taskCtx.workers.wRequest = request;                
            }
            catch
            {
                return false;
            }

            //Added some HTTP Heaer Informatioins
            WebHeaderCollection headerColl = 
                taskCtx.realTask.EndPoint.Headers;

            if(headerColl != null)
            {
                String headers;

                headers = headerColl["User-Agent"];
                if(headers != null && headers.Length > 0)
                    request.UserAgent = headers;

                headers = headerColl["Referer"];
                if(headers != null && headers.Length > 0)
                    request.Referer = headers;
            }

            try
            {
                webResp = (HttpWebResponse)request.GetResponse();
                request = null;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Treats 300, 301 and 302 as redirects; with no response yet, the exception from reading
        /// webResp is caught and false returned.
        /// </summary>
        public bool IsRedirected()
        {
            try
            {
                if(webResp.StatusCode == HttpStatusCode.Found || 
                    webResp.StatusCode == HttpStatusCode.MultipleChoices || 
                    webResp.StatusCode == HttpStatusCode.MovedPermanently)
                    return true;
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// True only for 200; a null webResp also gives false.
        /// </summary>
        public bool IsSucceed()
        {
            try
            {
                if(webResp.StatusCode == HttpStatusCode.OK)
                    return true;
            }
            catch
            {
                return false;
            }
            return false;
        }
        #endregion
    }
}
