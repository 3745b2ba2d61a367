/*
 * Answers license queries: POST goes to ProcessPost, and any other method to ProcessGet, where
 * only "c=checklicense" builds a result. ProcessGet always sends a JSON content type; other
 * actions send an empty body.
 */
using System;
using System.Web;
using FileUploaderHtml.Helpers;

namespace FileUploaderHtml.Api
{
    public class Licenses : BaseHttpHandler
    {
        protected override void ProcessRequestInternal(HttpContext context)
        {
            if (context.Request.HttpMethod == "POST")
            {
                ProcessPost(context);
            }
            else
            {
                ProcessGet(context);
            }
        }

        private void ProcessGet(HttpContext context)
        {
            var action = string.IsNullOrEmpty(context.Request.QueryString["c"])
               ? null
               : context.Request.QueryString["c"].ToLower();

            string json = string.Empty;
            if (action == "checklicense")
            {
                VLicense vLc = new VLicense();
                var ci = vLc.CheckLicense();
                // The anonymous object serializes as an object with the properties Item1 and Item2
                // from the license check tuple.
                json = SerializeHelper.JSSerialize(new { ci.Item1, ci.Item2 });
            }
            ResponseJson(context, json);
        }

        private void ProcessPost(HttpContext context)
        {
            
       }
       public void ResponseJson(HttpContext context, string json)
       {
            context.Response.ContentType = "application/json";
            context.Response.Write(json);
       }
    }
}
