/*
 * Reacts to data events on CT_PC_OCCT forms: once a record has been added successfully, it clicks
 * item "4" on the same form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory {
    [EnableEvent("CT_PC_OCCT")]
    internal class CostCategoryDataEventHandler : ApplicationDataEvent {

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            // The click happens only when the add succeeded and GetBubbleEvent() returns true; the
            // form-type test repeats the filter in HandleEvent.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess && GetBubbleEvent()) {
                businessObjectInfo.CurrentForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }
}
