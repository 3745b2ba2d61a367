/*
 * A feature receiver that, on install and on upgrade, edits farm-wide web.config settings through
 * the content service's SPWebConfigModification list, running with elevated privileges. It first
 * removes every modification owned by "Kanban.Owner" and applies that removal. It then adds
 * EnsureAttribute entries for httpRuntime's maxRequestLength and executionTimeout under the same
 * owner, and applies them to the servers. Because the removal comes first, running it again
 * replaces the entries rather than duplicating them. Exceptions are written to the trace provider
 * and not rethrown, so a failure here does not stop the feature operation.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FileUploaderHtml.Helpers;
using System;

namespace FileUploaderHtml.Features.Prirador.FUHtml
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>

    [Guid("33ba3846-2f09-4190-a2ea-af91b9dfc3c2")]
    public class PriradorEventReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Install and upgrade share one routine, so an upgrade re-applies the current settings.
        /// </summary>
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
            MakeWebConfigChanges();
        }

        public override void FeatureUpgrading(SPFeatureReceiverProperties properties, string upgradeActionName, IDictionary<string, string> parameters)
        {
            MakeWebConfigChanges();
        }

        private void MakeWebConfigChanges()
        {
            try
            {
                SPWebService svc = SPWebService.ContentService;
                SPSecurity.RunWithElevatedPrivileges(() =>
                                                         {
                                                             // Matches are collected first and removed in a
                                                             // second loop, because changing the collection while
                                                             // enumerating it throws.
                                                             List<SPWebConfigModification> toRemove = new List<SPWebConfigModification>();
                                                             foreach (SPWebConfigModification mod in svc.WebConfigModifications)
                                                             {
                                                                 if (mod.Owner == "Kanban.Owner")
                                                                     toRemove.Add(mod);
                                                             }
                                                             foreach (SPWebConfigModification mod in toRemove)
                                                                 svc.WebConfigModifications.Remove(mod);

                                                             // The update and apply run only when something was
                                                             // removed, so the old entries are gone from
                                                             // web.config before the new ones are added.
                                                             if (toRemove.Count > 0)
                                                             {

                                                                 svc.Update();
                                                                 svc.ApplyWebConfigModifications();
                                                             }

                                                             // EnsureAttribute sets the attribute on the existing
                                                             // httpRuntime element. maxRequestLength is in
                                                             // kilobytes, so 1048576 KB allows requests of about
                                                             // 1 GB.
                                                             SPWebConfigModification requestLengthModification = new SPWebConfigModification("maxRequestLength", "configuration/system.web/httpRuntime")
                                                                                                                     {
                                                                                                                         Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute,
                                                                                                                         Sequence = 0,
                                                                                                                         Owner = "Kanban.Owner",
                                                                                                                         Value = "1048576"
                                                                                                                     };
                                                             svc.WebConfigModifications.Add(requestLengthModification);

                                                             // executionTimeout is in seconds, so 3600 allows
                                                             // requests to run for up to an hour.
                                                             SPWebConfigModification executionTimeoutModification = new SPWebConfigModification("executionTimeout", "configuration/system.web/httpRuntime")
                                                                                                                         {
                                                                                                                             Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute,
                                                                                                                             Sequence = 0,
                                                                                                                             Owner = "Kanban.Owner",
                                                                                                                             Value = "3600"
                                                                                                                         };
                                                             svc.WebConfigModifications.Add(executionTimeoutModification);
                                                             // Update persists the modification list, and
                                                             // ApplyWebConfigModifications writes it to the
                                                             // web.config files; without the apply, the new
                                                             // entries would not reach the files.
                                                             svc.Update();
                                                             svc.ApplyWebConfigModifications();

                                                         });
            }
            catch (Exception ex)
            {
                // Errors, including ones from the elevated block, are only logged, so the caller
                // sees the feature event succeed.
                PriradorTraceProvider.WriteTrace(ex);
            }
        }
    }
}
