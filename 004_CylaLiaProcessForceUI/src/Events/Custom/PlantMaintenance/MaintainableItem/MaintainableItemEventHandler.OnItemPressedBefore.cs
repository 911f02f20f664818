/*
 * Handles the before-phase of item presses on the maintainable item form. Each link case reads the
 * form into a fresh maintainable item object and, when the linked field is filled, opens the
 * matching form: class, category, parent item, resource, equipment card or meter reading. The
 * attachment buttons browse, display or delete rows of the DORBEFEN_MIT2 matrix. Browse and
 * Display work by sending a double-click to that matrix, and the shared isDisplayAttachment flag
 * tells the DORBEFEN_MIT2 case whether the press it raises goes through or is cancelled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core.UI;
using CylaLia.ProcessForce.API.Menu;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.EquipmentCard;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using SAPbobsCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    partial class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The PostSharp Log aspect wraps this override with diagnostic logging, so entry, exit and
        /// exceptions are recorded without code in the body.
        /// </summary>
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is released in the outer finally, so no case may keep a reference to it
            // beyond this call.
            SAPbouiCOM.Form eventForm = itemEvent.CurrentForm;
            try
            {                                
                switch (itemEvent.ItemUID)
                {
                    case "MiClassLnk":
                        // The document is created as dynamic and then assigned to
                        // IMaintainableItem. Every case builds its own object and loads it from
                        // the form at press time, so it sees the values currently on screen,
                        // including unsaved edits.
                        dynamic dynamicMI = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        IMaintainableItem miMI = dynamicMI;
                        miMI.LoadFromForm(eventForm);   
                        // An empty class field opens nothing. The DORBEFEN_Class form is
                        // dispatched and loaded without any key being passed from here.
                        if (!string.IsNullOrEmpty(miMI.U_MIClass))
                        {
                            var formMI = FormDispatcher.Dispatch("DORBEFEN_Class");                           
                            formMI.LoadForm();
                        }
                                             
                        break;
                    case "MiCtgLnk":
                        dynamic dynamicMIC = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        IMaintainableItem miMIC = dynamicMIC;
                        miMIC.LoadFromForm(eventForm);
                        // The category link follows the same rule as the class link: the
                        // DORBEFEN_Category form opens only when U_MICategory holds a value.
                        if (!string.IsNullOrEmpty(miMIC.U_MICategory))
                        {
                            var formMIC = FormDispatcher.Dispatch("DORBEFEN_Category");
                            formMIC.LoadForm();
                        }
                        break;
                    case "PMiCodeLnk":
                        dynamic dynamicParentMI = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        IMaintainableItem miMIParent = dynamicParentMI;
                        miMIParent.LoadFromForm(eventForm);
                        // The parent code is passed directly as the master data key, unlike the
                        // resource link, which needs a lookup first.
                        if (!string.IsNullOrEmpty(miMIParent.U_ParentMICode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miMIParent.U_ParentMICode, ObjectTypes.MaintainableItem);                           
                        }
                        break;
                    case "RscCodeLnk":
                        dynamic dynamicMR = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        IMaintainableItem miMR = dynamicMR;
                        miMR.LoadFromForm(eventForm);
                        if (!string.IsNullOrEmpty(miMR.U_ResourceCode))
                        {
                            // The resource code shown on the form is looked up in the
                            // @DORBEFEN_ORSC table by U_RscCode. An empty result skips opening the
                            // form.
                            string DocEntryMR = MaintainableItemUITools.GetDatabaseCode("@DORBEFEN_ORSC", "U_RscCode", miMR.U_ResourceCode);
                            if (!string.IsNullOrEmpty(DocEntryMR))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_12", DocEntryMR, ObjectTypes.Resource);
                            }
                        }
                        break;
                    case "EquipNoLnk":
                        dynamic dynamicEC = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        IMaintainableItem miMIEC = dynamicEC;
                        miMIEC.LoadFromForm(eventForm);
                        // Both the item code and the equipment card number are needed, because the
                        // card id is looked up from the pair.
                        if (!string.IsNullOrEmpty(miMIEC.U_ItemCode) && !string.IsNullOrEmpty(miMIEC.U_EquipmentCard))
                        {
                            string DocEntry = MaintainableItemUITools.GetEquipmentCardId(miMIEC.U_ItemCode, miMIEC.U_EquipmentCard);
                            if (!string.IsNullOrEmpty(DocEntry))
                            {
                                // This opens the built-in equipment card (install base) form
                                // through the application object, not a dispatched form.
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_InstallBase, "", DocEntry);
                            }
                        }
                        break;
                    case "ReadDocLnk":
                        dynamic dynamicRD = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        IMaintainableItem miRD = dynamicRD;
                        miRD.LoadFromForm(eventForm);
                        // IsNullOrWhiteSpace means a value made only of spaces also opens nothing.
                        if (!string.IsNullOrWhiteSpace(miRD.U_ReadingDocNo))
                            FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", miRD.U_ReadingDocNo, ObjectTypes.MeterReading);
                        break;                    
                    case "AsgToMILnk":
                        // This case reads the textbox directly instead of loading the whole
                        // maintainable item, so only this one field is touched.
                        var sourceItems = eventForm.Items;
                        var itemSource = sourceItems.Item("AsgToMITbx");
                        var textboxSource = itemSource.Specific as EditText;
                        try
                        {
                            var itemSourceValue = textboxSource.Value;
                            if (string.IsNullOrWhiteSpace(itemSourceValue))
                                break;
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", itemSourceValue, ObjectTypes.MaintainableItem);
                        }
                        finally
                        {
                            // The objects are released in reverse order of acquisition: the
                            // textbox first, then the item, then the collection.
                            Memory.ReleaseComObject(textboxSource);
                            Memory.ReleaseComObject(itemSource);
                            Memory.ReleaseComObject(sourceItems);
                        }
                        break;
                    case "AsgToEMLnk":
                        var assignItems = eventForm.Items;
                        var itemForm = assignItems.Item("AsgToEMTbx");
                        var assignToEmTextbox = itemForm.Specific as EditText;
                        try
                        {
                            // The textbox value only gates the opening. It is not passed to the
                            // DORBEFEN_EMType form from here.
                            if (string.IsNullOrWhiteSpace(assignToEmTextbox.Value))
                                break;
                            var itemSourceForm = FormDispatcher.Dispatch("DORBEFEN_EMType");
                            itemSourceForm.LoadForm();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(assignToEmTextbox);
                            Memory.ReleaseComObject(itemForm);
                            Memory.ReleaseComObject(assignItems);
                        }
                        break;
                    case "BrowseBtn":                        
                        try
                        {
                            // Freeze is called inside the try, so the finally unfreezes the form
                            // even if loading or clicking throws.
                            eventForm.Freeze(true);
                            dynamic dynamicBB = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                            IMaintainableItem miRDBB = dynamicBB;
                            miRDBB.LoadFromForm(eventForm);
                            var items = eventForm.Items;
                            var item = items.Item("DORBEFEN_MIT2");
                            var matrix = item.Specific as Matrix;
                            var columns = matrix.Columns;
                            var column = columns.Item(2);
                            var cells = column.Cells;
                            // The row number equals the attachment count. For example, with 3
                            // attachment lines, the cell in row 3, column 2 is taken.
                            var selectedRow = cells.Item(miRDBB.Attachments.Count);
                            try
                            {
                                // Focus is moved to the same row and column before the
                                // double-click is sent to that cell.
                                matrix.SetCellFocus(miRDBB.Attachments.Count, 2);
                                // Cleared before the synthetic double-click so the matrix press it
                                // raises is cancelled in the DORBEFEN_MIT2 case.
                                isDisplayAttachment = false;
                                selectedRow.Click(BoCellClickType.ct_Double);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(selectedRow);
                                Memory.ReleaseComObject(cells);
                                Memory.ReleaseComObject(column);
                                Memory.ReleaseComObject(columns);
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(item);
                                Memory.ReleaseComObject(items);
                            }
                        }
                        finally
                        {
                            eventForm.Freeze(false);
                        }
                        break;
                    case "DisplayBtn":
                        try
                        {
                            eventForm.Freeze(true);
                            dynamic dynamicDisplay = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                            IMaintainableItem miDisplay = dynamicDisplay;
                            miDisplay.LoadFromForm(eventForm);
                            // GetSelectedRow returns -1 when no row of the matrix is selected, and
                            // then nothing happens.
                            int selectedRow = MaintainableItemUITools.GetSelectedRow(eventForm, "DORBEFEN_MIT2");
                            if (selectedRow != -1)
                            {
                                if (selectedRow-1 < miDisplay.Attachments.Count)
                                {
                                    miDisplay.Attachments.SetCurrentLine(selectedRow - 1);
                                    // A row without a stored path is not displayed, so no
                                    // double-click is sent for it.
                                    if (!string.IsNullOrEmpty(miDisplay.Attachments.U_Path))
                                    {
                                        var items = eventForm.Items;
                                        var item = items.Item("DORBEFEN_MIT2");
                                        var matrix = item.Specific as Matrix;
                                        var columns = matrix.Columns;
                                        var column = columns.Item(2);
                                        var cells = column.Cells;
                                        // The cell is taken from the selected row itself, so the
                                        // double-click targets the attachment the user picked.
                                        var control = cells.Item(selectedRow);
                                        try
                                        {
                                            // Set before the double-click so the DORBEFEN_MIT2 case
                                            // lets the matrix press through and the attachment in
                                            // this row is shown.
                                            isDisplayAttachment = true;
                                            control.Click(BoCellClickType.ct_Double);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(control);
                                            Memory.ReleaseComObject(cells);
                                            Memory.ReleaseComObject(column);
                                            Memory.ReleaseComObject(columns);
                                            Memory.ReleaseComObject(matrix);
                                            Memory.ReleaseComObject(item);
                                            Memory.ReleaseComObject(items);
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            eventForm.Freeze(false);
                        }
                        break;
                    case "DeleteBtn":
                        try
                        {
                            eventForm.Freeze(true);
                            dynamic dynamicDelete = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                            IMaintainableItem miDelete = dynamicDelete;
                            miDelete.LoadFromForm(eventForm);
                            // The selected-row check and the 1-based to 0-based mapping are the
                            // same as in the Display case.
                            int selectedRow = MaintainableItemUITools.GetSelectedRow(eventForm, "DORBEFEN_MIT2");
                            if (selectedRow != -1)
                            {
                                if (selectedRow - 1 < miDelete.Attachments.Count)
                                {
                                    miDelete.Attachments.SetCurrentLine(selectedRow - 1);
                                    if (!string.IsNullOrEmpty(miDelete.Attachments.U_Path))
                                    {
                                        // The line is removed from the object only. LoadToForm
                                        // then rewrites the form from the object so the matrix
                                        // shows the removal.
                                        miDelete.Attachments.DelRowAtPos(selectedRow - 1);
                                        miDelete.LoadToForm(eventForm);
                                    }
                                }
                            }
                            // The mode is set even if no row was removed. Add mode is kept so that
                            // a record not yet created stays in add mode.
                            if(eventForm.Mode != BoFormMode.fm_ADD_MODE)
                            eventForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            eventForm.Freeze(false);
                        }
                        break;
                    case "DORBEFEN_MIT2":
                        // SetBubbleEvent(false) cancels further processing of the matrix press
                        // whenever the flag is false.
                        if(isDisplayAttachment == false)
                            SetBubbleEvent(false);
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                // Releasing here covers every case, including any path that throws.
                Memory.ReleaseComObject(eventForm);
            }

        }     
    }
}
