// @event [OBOM]::[DORBEFEN_OBOM]::[DORBEFEN_OBOMTech]::[Double-click]
// @event [OBOM]::[DORBEFEN_OBOM]::[DORBEFEN_OBOMTech]::[Validate]
// @event [OBOM]::[DORBEFEN_OBOM]::[DORBEFEN_OBOMTech]::[Matrix Load]
// @event [OBOM]::[DORBEFEN_OBOM]::[DORBEFEN_OBOMTech]::[Form Resize]
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.MatrixHelpers;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.API.Documents.InventoryMovement;
using CylaLia.ProcessForce.API.ListManagers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.Callbacks;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    ///<summary>@event [OBOM]::[DORBEFEN_OBOM]::[DORBEFEN_OBOMTech]::[Double-click,Validate,Matrix Load,Form Resize]</summary>
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "14")
                {
                    // The form's UID is taken from the event. Column "Code" is read at offset 0,
                    // which is the first record of the @DORBEFEN_OBOM data source.
                    var ds = ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
                    // The code read above is passed to FormOpener, which opens form "DORBEFEN_81"
                    // as a bill-of-material master data form.
                    FormOpener.OpenMasterDataForm("DORBEFEN_81", ds.GetValue("Code", 0), ObjectTypes.BillOfMaterial, false);
                }

            }
            catch (Exception)
            {
                // The exception is passed up unchanged, so the caller receives it with its
                // original stack trace.
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The document rebuild runs only when the value actually changed and the item is
                // in ItemsToValidate. Tabbing through a field without editing it does nothing.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing while it is reloaded. The finally
                        // block always unfreezes it, even if loading throws.
                        form.Freeze(true);
                        // A bill-of-material document is created through the factory. It is then
                        // filled from the current form and written back into that same form.
                        var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;
                        (document as UIUDOBean).LoadFromForm(form);
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // Any failure during the reload is shown briefly as an error on the status
                        // bar instead of being thrown. The validate event itself therefore does
                        // not fail.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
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
                string itemId = itemEvent.ItemUID;

                // Only the two grids "OBInptGrd" and "OBOutGrd" are handled, matched
                // case-insensitively.
                if (itemId.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase) || itemId.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase))
                {
                    Grid grid = itemEvent.CurrentForm.Items.Item(itemId).Specific as Grid;

                    // The collapse level is raised only from 0 to 1. Any nonzero level already set
                    // is left as it is.
                    if (grid.CollapseLevel == 0)
                        grid.CollapseLevel = 1;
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
                // While the helper's DisableEventAfterResize flag is set, both the restore
                // adjustment and the resizer are skipped.
                if (!formRestoreAdjHelper.DisableEventAfterResize)
                {

                    Form form = application.Forms.Item(itemEvent.FormUID);
                    // The restore helper runs first, then the resizer works on the same form
                    // object.
                    formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
