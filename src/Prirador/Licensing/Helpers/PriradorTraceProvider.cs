/*
 * Writes a message to the SharePoint trace log under a fixed category at Monitorable severity, and
 * does nothing when no local diagnostics service exists.
 */
namespace Prirador.Licensing.Helpers
{
    using Microsoft.SharePoint.Administration;

    public class PriradorTraceProvider
    {
        internal static void WriteTrace(string msg)
        {
            var diagnosticsService = SPDiagnosticsService.Local;
            if (diagnosticsService != null)
            {
                diagnosticsService.WriteTrace(1u, new SPDiagnosticsCategory("Prirador.Licesing", TraceSeverity.Monitorable, EventSeverity.Information), TraceSeverity.Monitorable, msg);
            }
        }
    }
}
