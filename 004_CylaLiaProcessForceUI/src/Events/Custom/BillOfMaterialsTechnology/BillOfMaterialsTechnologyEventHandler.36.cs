/*
 * Handles item events for a bill of materials technology form. After a listed item changes, it
 * passes the form's data through a bill of material document and back; after either input or
 * output grid loads, it sets a collapse level; after a resize, it adjusts the form unless a helper
 * flag says to skip.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.UI.FormResizer;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    [ExtremeLoggingAspect]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only for changed items in ItemsToValidate; other validations do nothing.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing hides redraws during the load round trip, and the finally block
                    // unfreezes the form even when loading fails.
                    form.Freeze(true);
                    IBillOfMaterial doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    (doc as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Errors are shown as a short status bar message instead of being thrown.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
        }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var ItemUID = itemEvent.ItemUID;
            if (ItemUID.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase) || ItemUID.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase))
            {
                var grid = itemEvent.CurrentForm.Items.Item(ItemUID).Specific as SAPbouiCOM.Grid;
                // The level is raised only from 0, so any nonzero level already set stays.
                if (grid.CollapseLevel == 0)
                    grid.CollapseLevel = 1;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Skips all resize work while the helper's flag is set.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            SAPbouiCOM.Form form = base.application.Forms.Item(itemEvent.FormUID);
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            formresizer.Resize(ref form);
        }
    }
}
