/*
 * Handles item events for forms whose FormTypeEx is "720": after such a form loads, it applies an
 * XML form definition through FormUpdater.UpdateFormEx, passing the solution name. The validate
 * and choose-from-list handlers do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Utils;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler() { }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form type, resource path and solution name are passed as given.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", ApplicationHelper.SolutionName);
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace, so the caller sees the
                // FormUpdater failure unchanged.
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact, case-sensitive match on the form type string.
            return itemEvent.FormTypeEx == "720";

        }
    }
}
