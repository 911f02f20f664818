/*
 * Hides form type 672 before it loads unless a setting, read at three levels for the current
 * user's signature, enables standard production; the handler takes events of that form type only.
 */
using CylaLia.Core.DI.Queries;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Properties;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    class BillOfMaterialEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", CylaLia.Core.Connection.ConnectionHolder.GetCompany().UserSignature))
            {
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.VisibleEx = false;
                return;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type return false and are left unhandled.
            return itemEvent.FormTypeEx == "672";
        }
    }
}
