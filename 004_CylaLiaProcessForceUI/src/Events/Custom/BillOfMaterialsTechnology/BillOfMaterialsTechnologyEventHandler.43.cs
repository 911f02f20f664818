/*
 * Responds to item events on the form type named in the attribute. After a watched field changes,
 * it reloads the bill of materials from the form and writes it back. After either of two grids
 * loads, it collapses them to one level. After a resize, it adjusts the layout unless a helper
 * flag says to skip that.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Global;
using CylaLia.ProcessForce.UI.FormResizer;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only when the value really changed and the item is one of ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen during the round trip; the finally block unfreezes it
                    // even when loading throws.
                    form.Freeze(true);
                    // LoadFromForm fills the new bean from the form, then LoadToForm writes the
                    // bean's state back onto the form.
                    var bom = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                    (bom as UIUDOBean).LoadFromForm(form);
                    (bom as UIUDOBean).LoadToForm(form);
                }
                catch (Exception x)
                {
                    // Failures are shown as a short status-bar error and not rethrown.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(x.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var itemId = itemEvent.ItemUID;
            if (itemId.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase)
                || itemId.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase))
            {
                var grid = (itemEvent.CurrentForm.Items.Item(itemId).Specific as Grid);
                // Only a level of zero is raised, so any other existing level is kept.
                if (grid.CollapseLevel == 0)
                {
                    grid.CollapseLevel = 1;
                }
            }
        }
        #region Resize
        FormResize formresizer = new FormResize();
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While this flag is set, resize handling is skipped entirely.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            var form = application.Forms.Item(itemEvent.FormUID);
            // The restore helper handles the event before formresizer lays out the items.
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            formresizer.Resize(ref form);
        }
        #endregion
    }
}
