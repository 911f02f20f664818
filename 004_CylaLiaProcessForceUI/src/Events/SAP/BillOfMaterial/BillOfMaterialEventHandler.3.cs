/*
 * Before a form of type "672" loads, it is hidden whenever the three-level settings query returns
 * false. This is the same condition under which the data event handler swaps the form out.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Queries;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    class BillOfMaterialEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormLoadBefore(
            string FormUID,
            ref PItemEvent itemEvent)
        {
            try
            {
                if (!Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
                {
                    // Both Visible and VisibleEx are cleared so the form never appears before it
                    // is replaced.
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.VisibleEx = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log]
        public override bool HandleEvent(
            ref PItemEvent itemEvent)
        {
            try
            {
                // Other form types return false and are not handled here.
                return itemEvent.FormTypeEx == "672";
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
