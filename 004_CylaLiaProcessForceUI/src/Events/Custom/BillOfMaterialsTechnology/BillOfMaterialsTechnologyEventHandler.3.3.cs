/*
 * Handles item events for the form registered under "DORBEFEN_OBOMTech", covering double-click,
 * validation, grid loading and resizing. Double-clicking item "14" opens the bill of materials
 * master data form. Validating a listed, changed item reads the form into a bill of materials
 * document and writes it back. After a resize, the restore helper and the resizer run in turn.
 */
#region

using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Resources;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form to open is keyed by the Code at row 0 of the "@DORBEFEN_OBOM" data source,
            // i.e. the record currently on the form.
            if (itemEvent.ItemUID == "14")
            {
                var bodDataSource = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_81", bodDataSource.GetValue("Code", 0), API.Core.ObjectTypes.BillOfMaterials, false);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Redraw stays frozen while the document is read from the form and written
                    // back; the finally block unfreezes it even if loading throws.
                    form.Freeze(true);
                    IBillOfMaterial bom = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterials)) as IBillOfMaterial;
                    (bom as API.Core.UIUDOBean).LoadFromForm(form);
                    (bom as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // Any failure shows as a short status bar error instead of leaving the event
                    // handler.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                        ex.Message,
                        SAPbouiCOM.BoMessageTime.bmt_Short,
                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var itemUid = itemEvent.ItemUID;
            if (itemUid.Equals("OBInptGrd", System.StringComparison.InvariantCultureIgnoreCase)
                || itemUid.Equals("OBOutGrd", System.StringComparison.InvariantCultureIgnoreCase))
            {
                var matrix = itemEvent.CurrentForm.Items.Item(itemUid).Specific as Grid;
                // Only a grid still at collapse level 0 is set to 1; a level already set is kept.
                if (matrix.CollapseLevel == 0)
                    matrix.CollapseLevel = 1;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While this flag is set the resize event is ignored entirely.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            var activeForm = base.application.Forms.Item(itemEvent.FormUID);
            // The restore helper handles the event before the resizer lays out the form.
            formRestoreAdjHelper.OnFormResize(activeForm, ref itemEvent);
            formresizer.Resize(ref activeForm);
        }
    }
}
