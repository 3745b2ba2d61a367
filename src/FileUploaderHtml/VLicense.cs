/*
 * Validates the product license through the component-model LicenseManager, which the class-level
 * LicenseProvider attribute directs to SecureLicenseManager. The placeholder overload returns true
 * at once, with no notice, for an activated or unlocked license. Otherwise it writes a warning box
 * into the placeholder, with expiry text or a trial countdown, and returns false only when no
 * license came back. The parameterless overload runs the same validation silently and reports
 * whether a license object was obtained, along with any exception message.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Prirador.Licensing.Helpers;
using DeployLX.Licensing.v3;
using FileUploaderHtml.Helpers;

namespace FileUploaderHtml
{
    /// <summary>
    /// Encapsulation of licensing functionality
    /// </summary>
    [LicenseProvider(typeof(SecureLicenseManager))]
    public class VLicense
    {
        /// <summary>
        /// The product name comes from the localized resources when the object is built and fills
        /// {0} in both message templates.
        /// </summary>
        private readonly string ProductName = ResourceHelper.GetLocalizedString("Prirador.FileUploader.Upload.ToolTipTitle");
        private readonly string AttentionIcoPath = "~/_layouts/15/images/FileUploaderHtml/attention.gif";
        private readonly string TrialMessage = "You are using Trial Version of {0}. It's valid within {1}. For more information please refer to <a style='color:red;font-weight:bold;' target='_blank' href='http://www.vendor.example'>http://www.vendor.example</a>.";
        private readonly string ExpiredMessage = "Your License of {0} is expired.<br />Please visit <a href='http://www.vendor.example/' target='_blank' style='color:red;font-weight:bold;'>http://www.vendor.example/</a>for product support and purchasing information.If you have a valid license and your system configuration has changed,please refer to the support section at <a href='http://www.vendor.example/blogs/support/pages/default.aspx' target='_blank' style='color:red;font-weight:bold;'>http://www.vendor.example/blogs/support/pages/default.aspx</a>.<br />For the latest news and updates please go to <a href='http://www.vendor.example/blogs/updates/default.aspx' target='_blank' style='color:red;font-weight:bold;'>http://www.vendor.example/blogs/updates/default.aspx</a>.";

        #region Methods

        public bool CheckLicense(PlaceHolder ph)
        {
            SecureLicense commonLicense = null;
            var isLicensed = true;
            var warningMessage = string.Empty;
            try
            {
                // Validate throws when no license is granted, and the catch only traces the
                // message. A refusal therefore leaves commonLicense null and takes the expired
                // branch, as does a returned license that is not a SecureLicense.
                commonLicense = LicenseManager.Validate(typeof(VLicense), this) as SecureLicense;
            }
            catch (Exception ex)
            {
                Prirador.Licensing.Helpers.PriradorTraceProvider.WriteTrace(ex.Message);
            }
            if (commonLicense == null)
            {
                warningMessage = string.Format(ExpiredMessage, ProductName);
                isLicensed = false;
            }
            else
            {
                if (commonLicense.IsActivated || commonLicense.IsUnlocked)
                {
                    return true;
                }
                else if (commonLicense.IsTrial)
                {
                    var span = commonLicense.GetTimeMonitor().TimeRemaining;
                    // The remaining trial time is shown in days, or in hours on the last day: 2
                    // days 5 hours shows "2 days", and 0 days 7 hours shows "7 hours". isLicensed
                    // stays true, so a trial still builds the uploader under the notice.
                    string visibleTime = span.Days == 0 ? span.Hours + " hours" : span.Days + " days";
                    warningMessage = string.Format(TrialMessage, ProductName, visibleTime);
                }
            }
            // A license that is neither activated, unlocked nor trial keeps an empty message and
            // isLicensed true, so an empty box is rendered and the call returns true.
            if (ph != null)
            {
                HtmlGenericControl licenseControl;
                // An existing divLicense is reused, so repeated calls on one placeholder overwrite
                // the notice rather than adding another. A new one is inserted at index 0, ahead
                // of the placeholder's other children.
                if (ph.FindControl("divLicense") == null)
                {
                    licenseControl = new HtmlGenericControl("div");
                    licenseControl.ID = "divLicense";
                    ph.Controls.AddAt(0,licenseControl);
                }
                else
                {
                    licenseControl = ph.FindControl("divLicense") as HtmlGenericControl;
                }
                
                // {0} is the warning text and {1} the icon path resolved against the page, which
                // turns the ~ prefix into an application-relative URL.
                licenseControl.InnerHtml = string.Format("<div id='spanPriradorLicense'><div style='background-color:#ffffe1;padding:5px;'><blockquote style='border-left:solid 2px #CE3431; padding-left:10px; margin:5px; margin-left:15px; padding-top:3px; padding-bottom:3px'>"
                        + "<table width='90%' style='background-color:#ffffe1;'><tr>"
                        + "<td style='padding:3px;'><img alt='' border='0' src='{1}' /></td>"
                        + "<td style='padding:5px;color:red;font-size:11px;font-names:Arial;'>{0}</td>"
                        + "</tr></table></blockquote></div></div>", warningMessage,ph.Page.ResolveUrl(this.AttentionIcoPath));
            }

            return isLicensed;
        }

        /// <summary>
        /// Same validation without any notice; Item1 is true whenever a SecureLicense is returned,
        /// whatever its state, and Item2 carries the refusal's message otherwise.
        /// </summary>
        public Tuple<bool, string> CheckLicense()
        {
            SecureLicense commonLicense = null;
            var message = string.Empty;
            try
            {
                commonLicense = LicenseManager.Validate(typeof(VLicense), this) as SecureLicense;
            }
            catch (Exception ex)
            {
                // The message is only ever set from an exception; a non-SecureLicense result gives
                // false with an empty message.
                message = ex.Message;
                Prirador.Licensing.Helpers.PriradorTraceProvider.WriteTrace(ex.Message);
            }

            return Tuple.Create(commonLicense != null, message);
        }

        #endregion
    }
}
