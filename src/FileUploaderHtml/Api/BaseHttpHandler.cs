/*
 * Base class for the JSON API handlers. Subclasses implement ProcessRequestInternal, and
 * ProcessRequest wraps it so that any exception is traced and returned as a serialized Fault with
 * status 500.
 */
using FileUploaderHtml.Helpers;
using System;
using System.Web;

namespace FileUploaderHtml.Api
{
    public abstract class BaseHttpHandler : IHttpHandler
    {
        protected abstract void ProcessRequestInternal(HttpContext context);

        public bool IsReusable
        {
            // Returning false makes ASP.NET create a new handler instance for each request.
            get { return false; }
        }
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                ProcessRequestInternal(context);
            }
            catch (Exception e)
            {
                PriradorTraceProvider.WriteTrace(e);

                // Stops IIS from replacing the JSON error body with its own error page.
                context.Response.TrySkipIisCustomErrors = true;
                string result = SerializeHelper.SerializeToJSON(new Fault(e));
                context.Response.ContentType = "application/json";
                context.Response.StatusCode = 500;
                context.Response.Write(result);
            }
        }
    }
}
