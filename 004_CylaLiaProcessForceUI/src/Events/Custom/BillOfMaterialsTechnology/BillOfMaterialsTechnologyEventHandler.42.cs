/*
 * Responds to item events on a form showing bill of materials technology data. After a changed
 * item listed in ItemsToValidate is validated, it freezes the form, builds a bill of materials
 * document from the form's values and loads it back onto the form. When the input or output grid
 * loads, it expands that grid to level 1 if it is fully collapsed. After a resize, it runs the
 * restore helper and then the resizer, unless the helper's flag disables this.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.BusinessLogic.Documents.Handlers.BillOfMaterials;
using CylaLia.ProcessForce.Forms.Documents.BillOfMaterials.TechnologyFormFolder;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {

                            // Freezing holds off redraws during the round trip, and the finally
                            // block unfreezes the form even when loading fails.
                            form.Freeze(true);
                            // The document is filled from the form and then written straight back
                            // to it, so the form is refreshed from the document's view of its
                            // data.
                            var document = UdoFactoryClass.CreateDocument(string.Empty, api.Core.ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                            (document as api.Core.UIUDOBean).LoadFromForm(form);
                            (document as api.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            // The error is shown as a short status bar message and is not
                            // rethrown, so a failed refresh does not end the validate event.
                            Framework.Application.SBO_Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally { form.Freeze(false); }
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var UID = itemEvent.ItemUID;
                // Case is ignored, so the item UID matches the input or output folder item in any
                // casing.
                if (UID.Equals(CylaLia.ProcessForce.Forms.Base1.BillOfMaterialsTechnologyFolder.Input.ItemUID(), StringComparison.InvariantCultureIgnoreCase)
                    || UID.Equals(CylaLia.ProcessForce.Forms.Base1.BillOfMaterialsTechnologyFolder.Output.ItemUID(), StringComparison.InvariantCultureIgnoreCase)
                    )
                {
                    var matrix = itemEvent.CurrentForm.Items.Item(UID).Specific as SAPbouiCOM.Grid;
                    // Only a collapse level of 0 is raised to 1. Any other level is left
                    // unchanged.
                    if (matrix.CollapseLevel == 0) matrix.CollapseLevel = 1;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While this flag is set, both the restore adjustment and the resize are skipped.
                if (formRestoreAdjHelper.DisableEventAfterResize) return;
                var form = application.Forms.Item(itemEvent.FormUID);
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                formresizer.Resize(ref form);
            }
            catch (Exception)
            {

                throw;
            }
        }

    }
}
