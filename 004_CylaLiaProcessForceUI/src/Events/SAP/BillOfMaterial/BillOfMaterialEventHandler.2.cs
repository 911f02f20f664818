/*
 * Hides a form of type "672" before it loads when the standard production setting is off for the
 * current user, which is the same check the data event handler uses before it redirects.
 * HandleEvent limits the handler to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    internal class BillOfMaterialEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels(string.Empty, Core.Connection.ConnectionHolder.GetCompany(string.Empty).UserSignature))
                {
                    // Both Visible and VisibleEx are cleared so that the form stays hidden.
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.VisibleEx = false;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Item events from any other form type are not handled.
                var accept = itemEvent.FormTypeEx == "672";
                return accept;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
