/*
 * Hides the form of type 672 before it loads whenever the three-level standard production setting
 * is off for the current user signature, the same check the data event handler runs before opening
 * its replacement form.
 */
using CylaLia.Core.Connection;
using Query = CylaLia.Core.DI.Queries.Query;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    class BillOfMaterialEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany().UserSignature) == false)
            {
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
