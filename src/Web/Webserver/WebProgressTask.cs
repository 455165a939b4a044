/*
 * One request and its answer: the server fills in the request parts and the session, a WebService
 * sets the status, headers and body of the answer.
 */
using System.Collections.Generic;
using System.Net;
using UseFullFunctions.Web.Webserver.Session;

namespace UseFullFunctions.Web.Webserver
{
    public class WebProgressTask
    {
        public string Method { get; set; }
        /// <summary>
        /// The path of the request target without its query, e.g. "/index.html".
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// The part of the request target after '?', or an empty string.
        /// </summary>
        public string Query { get; set; }
        /// <summary>
        /// Header names are compared ignoring case.
        /// </summary>
        public Dictionary<string, string> RequestHeaders { get; private set; }
        /// <summary>
        /// The request body as sent (Content-Length bytes); empty when there is none.
        /// </summary>
        public byte[] RequestBody { get; set; }
        public SessionInformation Session { get; set; }

        /// <summary>
        /// Starts as OK; the server sets NotFound when no service takes the task.
        /// </summary>
        public HttpStatusCode ResponseStatus { get; set; }
        /// <summary>
        /// Written after the status line; the server adds Content-Length itself.
        /// </summary>
        public Dictionary<string, string> ResponseHeaders { get; private set; }
        /// <summary>
        /// Written with WriteToStream and disposed afterwards; null sends an empty body.
        /// </summary>
        public HttpDataSource ResponseBody { get; set; }

        public WebProgressTask()
        {
            this.RequestHeaders = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            this.RequestBody = new byte[0];
            this.ResponseStatus = HttpStatusCode.OK;
            this.ResponseHeaders = new Dictionary<string, string>();
        }
    }
}
