/*
 * Handles item events for the form type named in the attribute. When a watched field changes, the
 * form's contents are loaded into a bill-of-materials technology document and written straight
 * back, with any error shown on the status bar. When the input or output grid loads, grouping is
 * turned on. When the form is resized, a restore helper and a resizer adjust the layout unless the
 * helper has suspended resizing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Grid;
using CylaLia.ProcessForce.Models.Service;
using CylaLia.ProcessForce.UI.DestinationGrid;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the item's value actually changed and its ID is in the inherited
                // ItemsToValidate set.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing during the reload, and the
                        // finally block unfreezes it even if loading fails.
                        form.Freeze(true);
                        // The document is filled from the form and then written back to the same
                        // form, so the form shows whatever the document holds after loading.
                        var bOM = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterialsTechnology) as IBillOfMaterial;
                        (bOM as UIUDOBean).LoadFromForm(form);
                        (bOM as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Load errors are shown to the user instead of being thrown, so the event
                        // completes.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                string itemUID = itemEvent.ItemUID;
                // Only the two grids whose IDs match here, ignoring case, are affected.
                if (itemUID.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase)
                    || itemUID.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase))
                {
                    var grid = (itemEvent.CurrentForm.Items.Item(itemUID).Specific as Grid);
                    // Only a level of 0 is raised to 1, so a level already set, such as 2, is
                    // kept.
                    if (grid.CollapseLevel == 0)
                    {
                        grid.CollapseLevel = 1;
                    }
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
                // While the helper's flag is set, resize handling is skipped completely.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                Form form = application.Forms.Item(itemEvent.FormUID);
                // The restore helper runs before the resizer lays out the form.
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
