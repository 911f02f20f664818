/*
 * Handles item events for the form registered under "DORBEFEN_OBOMTech". When a listed item's
 * value changes, it rebuilds a bill of materials document from the form and writes it back,
 * keeping the form frozen during the round trip and showing any failure on the status bar. It also
 * sets the collapse level of the input and output grids after they load, and re-lays out the form
 * after a resize unless the helper has disabled that.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed items found in ItemsToValidate trigger the reload; an unchanged value
            // skips the work.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    // The finally block unfreezes the form even when loading throws.
                    form.Freeze(true);
                    // The new document is first filled from the form, then written back to it, in
                    // that order.
                    var bomDoc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    (bomDoc as UIUDOBean).LoadFromForm(form);
                    (bomDoc as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Errors are reported as a short status bar message and are not rethrown.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally { form.Freeze(false); }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var itemUID = itemEvent.ItemUID;
            if (itemUID.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase) || itemUID.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase))
            {
                var grid = itemEvent.CurrentForm.Items.Item(itemUID).Specific as Grid;

                // Only a grid at collapse level 0 is set to 1; any other level is kept.
                if (grid.CollapseLevel == 0) grid.CollapseLevel = 1;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper's flag is set, the resize is ignored.
            if (formRestoreAdjHelper.DisableEventAfterResize == true) return;
            var sapForm = this.application.Forms.Item(itemEvent.FormUID);
            // The helper handles the resize before the resizer lays out the form.
            formRestoreAdjHelper.OnFormResize(sapForm, ref itemEvent);
            formresizer.Resize(ref sapForm);
        }
    }
}
