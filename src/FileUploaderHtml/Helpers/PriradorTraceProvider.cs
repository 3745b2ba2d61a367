using System;
using Microsoft.SharePoint.Administration;

namespace FileUploaderHtml.Helpers
{
    /// <summary>
    /// The PriradorTraceProvider class
    /// </summary>
    public class PriradorTraceProvider
    {
        /// <summary>
        /// Writes to SharePoint log
        /// </summary>
        /// <param name="msg">Trace message</param>
        internal static void WriteTrace(string msg)
        {
            // Any failure while tracing is swallowed, so logging can never turn a handled error
            // into a new one for the caller.
            try
            {
                SPDiagnosticsService diagSvc = SPDiagnosticsService.Local;
                // With no local diagnostics service the message is dropped rather than raising.
                if (diagSvc != null)
                    diagSvc.WriteTrace(
                    1,
                    new SPDiagnosticsCategory("Prirador.HTMLBulkUpload", TraceSeverity.Monitorable, EventSeverity.Information),
                    TraceSeverity.Monitorable, msg, new object[0]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes exception to SharePoint log
        /// </summary>
        /// <param name="ex">Exception object</param>
        internal static void WriteTrace(Exception ex)
        {
            // A null exception writes nothing; otherwise the full text, including stack and inner
            // exceptions, is logged.
            if (ex != null)
                WriteTrace(ex.ToString());
        }
    }
}
