/*
 * Reacts to item events on a bill-of-materials technology form. After a watched item's value
 * changes, it reloads the form through a bill-of-materials document object. After the two grids
 * load, it makes sure they are collapsed at least one level. After a resize, it readjusts the
 * layout.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;  

using CylaLia.ProcessForce.API.Documents.BillOfMaterials;  
using CylaLia.ProcessForce.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Edits to items outside ItemsToValidate, and events where nothing changed, do no
            // reload.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);
                    // The form is read into a new document, which is then written straight back to
                    // the same form.
                    IBillOfMaterial billOfMaterial = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.o_BillOfMaterial) as IBillOfMaterial;
                    (billOfMaterial as UIUDOBean).LoadFromForm(form);
                    (billOfMaterial as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Failures are shown on the status bar instead of escaping the event handler.
                    ConnectionHolder.Application.StatusBar
                    .SetText(e.Message
                     , BoMessageTime.bmt_Short
                     , BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // This runs even after an error, so the form is not left frozen.
                    form.Freeze(false);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string itemUID = itemEvent.ItemUID;
            if (itemUID.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase) ||
                itemUID.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase))
            {
                Grid grid = itemEvent.CurrentForm.Items.Item(itemUID).Specific as Grid;
                // Only a level of 0 is raised to 1, so any deeper level already set is kept.
                if (grid.CollapseLevel == 0)
                    grid.CollapseLevel = 1;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = application.Forms.Item(itemEvent.FormUID);
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            formresizer.Resize(ref form);
        }
    }
}
