/*
 * Before a form of type "672" loads, this handler hides it when the standard-production setting
 * for the current user's signature is off. In that same case the data handler opens a replacement
 * form instead.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    [ExtremeDiagnostics(MinimalLevel = LogLevel.Debug)]
    class BillOfMaterialEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("",Core.Connection.ConnectionHolder.GetCompany("").UserSignature))
            {
                // Both Visible and VisibleEx are cleared.
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.VisibleEx = false;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "672";
        }
    }
}
