/*
 * Hides form type "672" before it loads whenever the three-level standard production setting is
 * off. This is the same condition under which BillOfMaterialDataEventHandler opens another form
 * and closes this one. HandleEvent restricts the handler to that form type.
 */
using System;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Connection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Queries.Query;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Documents.Order;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using Resources = ProcessForce.Resources;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    internal class BillOfMaterialEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
                {
                    // Both Visible and VisibleEx are cleared so the form does not appear at any
                    // point.
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.VisibleEx = false;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Any other form type returns false.
                var result = (itemEvent.FormTypeEx == "672");

                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
