/*
 * Hides forms with FormTypeEx "672" as they start loading whenever standard production is switched
 * off. This works alongside BillOfMaterialDataEventHandler, which later closes the same form type
 * after its data loads.
 */
using System;
using CylaLia.Core.Licencing;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [CylaLia.Core.UI.Attributes.EnableEvent("672")]
    class BillOfMaterialEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", CylaLia.Core.Connection.ConnectionHolder.GetCompany("").UserSignature))
                { 
                    { 
                         //Hide Form
                        itemEvent.CurrentForm.Visible = false;
                        // Both Visible and VisibleEx are cleared, so the form stays open but is
                        // only hidden.
                        itemEvent.CurrentForm.VisibleEx = false;
                    }
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Uses the same form-type filter as the data handler.
                return itemEvent.FormTypeEx == "672";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
