/*
 * Reacts to item events on the DORBEFEN_MainItem forms by rebuilding a maintainable-item bean from
 * the form, adjusting it with MaintainableItemUITools, and writing it back. Combo and checkbox
 * changes refresh meter-characteristic or assigned-object controls, and a button opens a new
 * maintenance order form pre-filled from the current item. Double-clicks on the attachments matrix
 * go to the shared attachments helper. Each handler releases the COM form objects it takes from
 * the event in a finally block, so nothing is leaked when a step throws.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using SAPbouiCOM.Framework;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Tools.Queries;
using SAPHelper = CylaLia.ProcessForce.UI.Tools.Helpers.SAPHelper;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using static CylaLia.ProcessForce.UI.Events.Helpers.Attachments;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// Binds this handler to the forms of the DORBEFEN_MainItem table.
    /// </summary>
    [EnableEvent(TableName: "DORBEFEN_MainItem")]
    partial class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a combo selection has been committed; only the item type combo triggers work.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;

            try
            {
                // Returning inside the try still reaches the finally, so the form and items are
                // released even when nothing changed.
                if (!itemEvent.ItemChanged) return;

                switch (itemEvent.ItemUID)
                {
                    case "ItmTypeCmb":

                        // The item type decides which meter-characteristic controls apply, so the
                        // bean is read from the form, adjusted, and loaded back in that order;
                        // skipping LoadToForm would leave the form showing the old values.
                        IMaintainableItem maintainableItem = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.udoMaintainableItem);
                        (maintainableItem as UIUDOBean).LoadFromForm(form);

                        MaintainableItemUITools.SetMeterCharacteristicControls(form, maintainableItem);

                        (maintainableItem as UIUDOBean).LoadToForm(form);

                        break;

                    default:
                        break;
                }

            }
            finally
            {
                // Items is released before its parent form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Dispatches on the pressed item; any item not listed falls to the default branch.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "CrMtOrdBtn":
                        IMaintainableItem maintainableItem = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.udoMaintainableItem);
                        (maintainableItem as UIUDOBean).LoadFromForm(form);

                        // LoadForm(null) opens a fresh maintenance order form with no existing
                        // record, which is then filled from the current item.
                        Form mainOrderForm = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm(null);
                        try
                        {
                            // Freezing keeps the new form from redrawing while it is read, changed
                            // and written back; the finally always unfreezes it, even if a step
                            // fails.
                            mainOrderForm.Freeze(true);
                            API.Documents.PlantMaintenance.MaintenanceOrder.IMaintenanceOrder mainOrder = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.udoMaintenanceOrder);
                            (mainOrder as UIUDOBean).LoadFromForm(mainOrderForm);

                            // Only these six fields link the order to the item; every other field
                            // keeps whatever the new form already holds.
                            mainOrder.U_MICode = maintainableItem.Code;
                            mainOrder.U_MIName = maintainableItem.U_Description;
                            mainOrder.U_MIClassCode = maintainableItem.U_MIClass;
                            mainOrder.U_MICategoryCode = maintainableItem.U_MICategory;
                            mainOrder.U_AssignedBy = maintainableItem.U_AssignedBy;
                            mainOrder.U_AssignedTo = maintainableItem.U_AssignedTo;

                            (mainOrder as UIUDOBean).LoadToForm(mainOrderForm);
                        }
                        finally
                        {
                            mainOrderForm.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mainOrderForm);
                        }

                        break;

                    case "AssgndOCbx":   
                        IMaintainableItem mi = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.udoMaintainableItem);
                        (mi as UIUDOBean).LoadFromForm(form);
                        // Stored assigned-object values are wiped only when the checkbox reads No,
                        // so unchecking clears them while checking keeps them.
                        if(mi.U_AssignedObjects == API.Enumerators.YesNoType.ytNo)
                        {
                            MaintainableItemUITools.ClearAssignedObjectsFields(mi);
                            (mi as UIUDOBean).LoadToForm(form);
                        }

                        // Control access is reset in both cases, after any clearing, so enabled
                        // fields match the checkbox state.
                        MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, mi);
                        break;

                    // Toggling this checkbox goes through the same meter-characteristic refresh as
                    // the item type combo.
                    case "ParFzdCbx":
                        IMaintainableItem maintItem = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.udoMaintainableItem);
                        (maintItem as UIUDOBean).LoadFromForm(form);

                        MaintainableItemUITools.SetMeterCharacteristicControls(form, maintItem);

                        (maintItem as UIUDOBean).LoadToForm(form);
                        break;
                    default:
                        // Any other pressed item is passed to ChangeFolder.
                        ChangeFolder(form, itemEvent.ItemUID);
                        break;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs before the double-click is processed, so the event can still be cancelled here.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "DORBEFEN_MIT2")
            {
                bool isDisplayed;
                bool doBubbleEvent;
                // The attachments matrix is read using the FullPath column together with the Path,
                // FileName and AttDate columns listed here.
                AttachmentsMatrixOnDoubleClickBefore(
                    itemEvent.ItemUID,
                    "FullPath",
                    new List<string>() { "Path", "FileName", "AttDate" },
                    ObjectTypes.udoMaintainableItem,
                    itemEvent,
                    out isDisplayed,
                    out doBubbleEvent);
                // The form-level flag records whether the helper showed a file dialog.
                MaintainableItemForm.IsFileDialogDisplayed = isDisplayed;
                if (doBubbleEvent)
                    SetBubbleEvent(false);
            }
        }
    }
}
