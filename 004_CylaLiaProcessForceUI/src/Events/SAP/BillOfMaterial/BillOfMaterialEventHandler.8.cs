/*
 * Before a form of type "672" loads, hides it when standard production is not enabled according to
 * the three-level setting check. When the setting is enabled, the form loads unchanged. The same
 * form type also has a data-load handler that, under this same setting condition, opens a
 * ProcessForce form and closes this one.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Catalog.BillOfMaterial;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    class BillOfMaterialEventHandler : ApplicationItemEvent
    {
        //Following delegate allows to override user defined logic of opening the form matching user authorization.
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                //YOUR CODE STARTS HERE
                if (CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", CylaLia.Core.Connection.ConnectionHolder.GetCompany("").UserSignature))
                {
                }
                else
                {
                    // Both visibility properties are set to false so the form stays hidden.
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.VisibleEx = false;
                }
                //YOUR CODE FINISHES HERE
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Restricts this handler to item events of form type "672".
                return itemEvent.FormTypeEx == "672";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
