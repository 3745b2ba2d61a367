/*
 * Serves the uploader's configuration and receives uploaded files. GET "c=config" returns the
 * web-level configuration when no "list" parameter is given, and the list configuration with its
 * disable flag otherwise; other actions get 404. POST stores the first posted file in the folder
 * named in the form, after stripping the list's forbidden characters from the name. Video content
 * goes through the Video Set upload when the list has a visible Video Set content type. An
 * SPException on the first add triggers a check-out and re-add, and the response body is the new
 * item's ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using FileUploaderHtml.Configuration;
using FileUploaderHtml.Helpers;
using Microsoft.Office.DocumentManagement.VideoSets;
using Microsoft.SharePoint;
using System.Text.RegularExpressions;

namespace FileUploaderHtml.Api
{
    public class Upload : BaseHttpHandler
    {
        protected override void ProcessRequestInternal(HttpContext context)
        {
            switch (context.Request.HttpMethod)
            {
                case "GET":
                    ProcessGet(context);
                    break;
                case "POST":
                    ProcessPost(context);
                    break;
                default:
                    throw new NotImplementedException(context.Request.HttpMethod);
            }

        }

        protected void ProcessGet(HttpContext context)
        {
            var action = string.IsNullOrEmpty(context.Request.QueryString["c"])
                ? null
                : context.Request.QueryString["c"].ToLower();

            string listIDs = context.Request.QueryString["list"]?.ToLower();
            // A "list" value that is not a Guid makes the Guid constructor throw.
            Guid listID = string.IsNullOrEmpty(listIDs) ? Guid.Empty : new Guid(listIDs);

            if (action == "config")
            {
                var mp = new ConfigMapper(listID.ToString(), SPContext.Current.Web.Site, SPContext.Current.Web.ID.ToString());
                var result = string.IsNullOrEmpty(listIDs)
                               ? mp.GetWebLevelConfig()
                               : mp.GetListConfig();

                // IsDisable is computed only for list configuration; the web-level result keeps
                // the value the mapper set.
                if (!string.IsNullOrEmpty(listIDs))
                {
                    result.IsDisable = HideAction.IsDisabled(result);
                }
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.Write(result.ToJson());
                context.Response.Flush();
            }
            else
            {
                // Unknown or missing actions get 404 with no body.
                context.Response.StatusCode = 404;
            }
            
        }

        private void ProcessPost(HttpContext context)
        {      
            var request = context.Request;

            // With no file, or an empty file, nothing is written and the response keeps its
            // default status.
            if (request.Files.Count > 0)
            {
                HttpPostedFile postedFile = request.Files[0];
                if (postedFile.ContentLength > 0)
                {
                    string folder = request.Form["folder"];
                    string filename = request.Form["fileName"];
                    // Only the exact text "true" enables overwriting; any other value, or none,
                    // means false.
                    bool overwrite = request.Form["overwrite"] == "true";

                    var spFolder = SPContext.Current.Web.GetFolder(folder); //folder can be virtual
                    var spList = SPContext.Current.Web.Lists[spFolder.ParentListId];
                    var fldMapper = new ConfigMapper(spFolder.ParentListId.ToString(), SPContext.Current.Web.Site, SPContext.Current.Web.ID.ToString());
                    // The list configuration supplies ForbiddenSymbols for the name and
                    // CheckinFiles for the final check-in.
                    var listConfig = fldMapper.GetListConfig();

                    filename = filename.RemoveForbiddenSymbols(listConfig.ForbiddenSymbols);

                    SPFile spf = null;
                    try
                    {
                        // The MIME type test is a case-sensitive substring match, so "video/mp4"
                        // qualifies.
                        if (postedFile.ContentType.Contains("video") && spList.HasVideoSet())
                        {
                            var videoUrl = VideoSet.UploadVideo(spList, filename, postedFile.InputStream, overwrite, folder);
                            spf = SPContext.Current.Web.GetFile(videoUrl);
                        }
                        else
                        {
                            spf = spFolder.Files.Add(filename, postedFile.InputStream, overwrite);
                        }
                        //Files.Add does update folder metadata. but Video.Add does not -- update row count
                        spFolder.Update();
                    }
                    catch (SPException ex)
                    {
                        //we need to do this because `Files.Add` performn's checks only on `Check** metadata, CheckedOutStatus and Rights`
                        //Files.Add on existing file will result in exception if filed has metadata
                        //`Update` method also doesn't update modified metadata without checkout
                        try
                        {
                            // Retry path: the existing file must be found by the cleaned name; if
                            // it is not found, the original SPException is rethrown instead of the
                            // lookup error.
                            spf = spFolder.Files[filename];
                        }
                        catch
                        {
                            throw ex;
                        }
                        // A file checked out by someone is first checked in as a minor version,
                        // then checked out by the current user so the re-add can replace it.
                        if (spf.CheckedOutByUser != null)
                        {
                            spf.CheckIn("Prirador.Uploader", SPCheckinType.MinorCheckIn);
                            spf.Update();
                        }
                        spf.CheckOut();
                        spf.Update();
                        // The first attempt may have read the posted stream already.
                        postedFile.InputStream.Position = 0;
                        if (postedFile.ContentType.Contains("video") && spList.HasVideoSet())
                        {
                            var videoUrl = VideoSet.UploadVideo(spList, filename, postedFile.InputStream, overwrite, folder);
                            spf = SPContext.Current.Web.GetFile(videoUrl);
                        }
                        else
                        {
                            spf = spFolder.Files.Add(filename, postedFile.InputStream, overwrite);
                        }
                        spFolder.Update();
                        // The replaced file is checked in as a major version.
                        spf.CheckIn("Prirador.Uploader", SPCheckinType.MajorCheckIn);
                        spf.Update();
                    }

                    // When the configuration asks for check-in, a file still checked out is
                    // checked in as a major version.
                    if (listConfig.CheckinFiles && spf.CheckedOutByUser != null)
                    {
                        spf.CheckIn("Prirador.Uploader", SPCheckinType.MajorCheckIn);
                        spf.Update();
                    }
                    if (spf.CheckedOutByUser != null)
                    {
                        //back compat 
                        spf.Update();
                    }

                    // Writes the item ID as a bare number, for example 42, which is valid JSON.
                    var result = spf.Item.ID.ToString();

                    context.Response.ContentType = "application/json";
                    context.Response.StatusCode = 200;
                    context.Response.Write(result);
                }
            }
        }
    }
}
