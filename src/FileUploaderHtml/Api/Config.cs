/*
 * Serves localization data to the client as JSON. On a GET, the "c" command selects either the
 * resource texts (a serialized Locale) or the current culture name and numeric UI culture. Errors
 * propagate to BaseHttpHandler, which reports them as JSON with status 500.
 */
using System;
using FileUploaderHtml.Configuration;
using FileUploaderHtml.Helpers;
using FileUploaderHtml.Model;
using System.Web;

namespace FileUploaderHtml.Api
{
    public class Config : BaseHttpHandler
    {
        protected override void ProcessRequestInternal(HttpContext context)
        {
            if (context.Request.HttpMethod == "POST") ProcessPost(context); else ProcessGet(context);
        }

        private void ProcessGet(HttpContext context)
        {
            // Lowercasing makes command matching case-insensitive; a missing value gives null.
            string command = string.IsNullOrEmpty(context.Request.QueryString["c"]) ? null : context.Request.QueryString["c"].ToLower();
            string result = string.Empty;
            // An unknown or missing command matches no case, so result stays empty and an empty
            // body is written with the JSON content type.
            switch (command)
            {
                case "getresourcestext":
                    result = SerializeHelper.Serialize(new Locale(), null);
                    break;
                case "getregionalsettings":
                    result = SerializeHelper.Serialize(new RegionalSetting()
                    {
                        CultureName = ResourceHelper.Culture.Name,
                        UICulture = ResourceHelper.CurrentUICulture()
                    }, null);
                    break;
            }

            //Важно: сообщения об ошибках будем отдавать без IIS-ошибок, с кодом 500, вместе с контентом. За обработку будет отвечать Angular
            //Иначе придется делать обертку на каждый обработчик, что является перебором. 

            ResponseJson(context, result);
        }

        private void ProcessPost(HttpContext context) { }

        /// <summary>
        /// Writes JSON that is already serialized; the status code stays at its default.
        /// </summary>
        public void ResponseJson(HttpContext context, string json)
        {
            context.Response.ContentType = "application/json";
            context.Response.Write(json);
        }

    }
}
