/*
 * Handles item events for a bill-of-materials technology form in the SAP Business One UI. After a
 * listed item is validated with a changed value, it builds a fresh bill-of-materials object from
 * the form and loads it back, keeping the form frozen meanwhile. After the input or output grid
 * loads, a collapse level of 0 is raised to 1. After a resize, it runs the restore adjustment and
 * then the resizer, unless the helper has disabled this.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using SAPbouiCOM;
using System;
using System.Linq;
using Fact = CylaLia.ProcessForce.API.Core.Factory;
using BoStatusBarMessageType = SAPbouiCOM.BoStatusBarMessageType;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only fires when the value actually changed and the item is one of ItemsToValidate;
            // other validations pass through untouched.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // An empty key creates a new object; filling it from the form and writing it
                    // straight back pushes the entered values through the object onto the form.
                    var bom = Fact.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;
                    (bom as UIUDOBean).LoadFromForm(form);
                    (bom as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Failures show as a short status-bar error instead of propagating out of the
                    // event.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when loading
                    // throws.
                    form.Freeze(false);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string itemUID = itemEvent.ItemUID;
            if ((itemUID.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase) || itemUID.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase)))
            {
                Grid grid = (itemEvent.CurrentForm.Items.Item(itemUID).Specific as Grid);
                // Only a level of 0 is raised to 1; a level already set is kept.
                if (grid.CollapseLevel == 0)
                {
                    grid.CollapseLevel = 1;
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When this flag is set, both the restore adjustment and the resize are skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            SAPbouiCOM.Form form = application.Forms.Item(itemEvent.FormUID);
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            this.formresizer.Resize(ref form);
        }
    }
}
