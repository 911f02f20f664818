/*
 * Handles presses on the maintenance Task form before they are processed, choosing what to do by
 * item ID. Each button branch builds an ITask from the form's current values with LoadFromForm. It
 * then opens a linked form, simulates a double-click on the attachment matrix's path column, or
 * removes an attachment and writes the task back with LoadToForm. The isDisplayAttachment field is
 * shared between branches: Browse clears it and Display sets it just before their double-clicks,
 * and the matrix branch reads it to decide whether that press may bubble. Form freezes and COM
 * releases sit in finally blocks, so they happen even when a step throws.
 */
using System;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Collections;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Scheduling.Common.UIHelpers;
using CylaLia.ProcessForce.API.Core.Tools;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Task")]
    partial class TaskEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// This runs before the press is processed, so SetBubbleEvent(false) stops it. Branches
        /// that need no veto just break.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "DORBEFEN_TSK4":
                        // Any press while the flag is false has its bubbling stopped here,
                        // including the press that Browse simulates and a direct user click. The
                        // flag is not reset in this branch, so after a Display it stays true until
                        // the next Browse.
                        if (isDisplayAttachment)
                        {
                            break;
                        }
                        else
                        {
                            this.SetBubbleEvent(false);
                        }
                        break;


                    case "ClassLnk":

                        {
                            // A new task bean filled from the form gives the class value as
                            // currently entered. The link is followed only when that value is
                            // non-empty.
                            ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.pfUDO_Task);
                            (oTask as UIUDOBean).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(oTask.U_Class))
                                FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();

                        }
                        break;

                    case "TradeLnk":
                        {
                            ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.pfUDO_Task);
                            (oTask as UIUDOBean).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(oTask.U_Trade))
                                FormOpener.OpenMasterDataForm("DORBEFEN_Trade", oTask.U_Trade, ObjectTypes.pfUDO_Trade, false);

                        }
                        break;

                    case "BrowseBtn":
                        try
                        {
                            // Freezing hides intermediate redraws while the matrix is driven. The
                            // outer finally unfreezes the form.
                            form.Freeze(true);

                            ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.pfUDO_Task);
                            (oTask as UIUDOBean).LoadFromForm(form);
                            Items oItems = form.Items;
                            Item oAttachmentItem = oItems.Item("DORBEFEN_TSK4");
                            Matrix oAttachmentMatrix = oAttachmentItem.Specific as Matrix;
                            Columns oColumns = oAttachmentMatrix.Columns;
                            Column oPathColumn = oColumns.Item(2);
                            Cells oCells = oPathColumn.Cells;
                            // Cells are addressed by 1-based row, so the row used is the one
                            // numbered Attachments.Count. With two attachment lines, that is row 2
                            // of the path column.
                            Cell oPathCell = oCells.Item(oTask.Attachments.Count);

                            try
                            {
                                //then trigger the update to add new row and upload the file the we selected 
                                oAttachmentMatrix.SetCellFocus(oTask.Attachments.Count, 2);

                                // Cleared so that the press raised by the double-click below is
                                // stopped in the matrix branch instead of bubbling.
                                isDisplayAttachment = false;
                                oPathCell.Click(BoCellClickType.ct_Double);
                            }
                            finally
                            {
                                // Released in reverse order of acquisition, from the cell back to
                                // the Items collection.
                                Memory.ReleaseComObject(oPathCell);
                                Memory.ReleaseComObject(oCells);
                                Memory.ReleaseComObject(oPathColumn);
                                Memory.ReleaseComObject(oColumns);
                                Memory.ReleaseComObject(oAttachmentMatrix);
                                Memory.ReleaseComObject(oAttachmentItem);
                                Memory.ReleaseComObject(oItems);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    case "DisplayBtn":
                        try
                        {
                            form.Freeze(true);
                            ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.pfUDO_Task);
                            (oTask as UIUDOBean).LoadFromForm(form);
                            // GetSelectedRow gives a 1-based matrix row, or -1 when none is
                            // selected. The check converts it to a 0-based attachment index. For
                            // example, with 3 attachments, row 3 maps to index 2, and row 4 is
                            // rejected because 3 is not below 3.
                            int clickedRow = MaintainableItemUITools.GetSelectedRow(form, "DORBEFEN_TSK4");
                            if (clickedRow != -1 && clickedRow - 1 < oTask.Attachments.Count)
                            {
                                oTask.Attachments.SetCurrentLine(clickedRow - 1);

                                // A line without a path has nothing to open, so no click is
                                // simulated.
                                if (!string.IsNullOrEmpty(oTask.Attachments.U_Path))
                                {
                                    Items oItems = form.Items;
                                    Item oAttachmentItem = oItems.Item("DORBEFEN_TSK4");
                                    Matrix oAttachmentMatrix = oAttachmentItem.Specific as Matrix;
                                    Columns oColumns = oAttachmentMatrix.Columns;
                                    Column oPathColumn = oColumns.Item(2);//Path column
                                    Cells oCells = oPathColumn.Cells;
                                    // The cell uses the 1-based clickedRow, while the bean line
                                    // above used clickedRow - 1.
                                    Cell pathCell = oCells.Item(clickedRow);

                                    try
                                    {

                                        // Setting the flag before the double-click lets the press
                                        // on DORBEFEN_TSK4 bubble, so the attachment at this path is
                                        // opened rather than a new one browsed for.
                                        isDisplayAttachment = true;
                                        pathCell.Click(BoCellClickType.ct_Double);
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(pathCell);
                                        Memory.ReleaseComObject(oCells);
                                        Memory.ReleaseComObject(oPathColumn);
                                        Memory.ReleaseComObject(oColumns);
                                        Memory.ReleaseComObject(oAttachmentMatrix);
                                        Memory.ReleaseComObject(oAttachmentItem);
                                        Memory.ReleaseComObject(oItems);
                                    }
                                }
                            }
                            // Breaking inside the try still runs the finally below, so the form is
                            // unfrozen before the switch is left. This break also ends the case
                            // section, as C# forbids fall-through.
                            break;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    case "DeleteBtn":
                        try
                        {
                            form.Freeze(true);
                            ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.pfUDO_Task);
                            (oTask as UIUDOBean).LoadFromForm(form);
                            int clickedRow = MaintainableItemUITools.GetSelectedRow(form, "DORBEFEN_TSK4");
                            if (clickedRow != -1 && clickedRow - 1 < oTask.Attachments.Count)
                            {
                                oTask.Attachments.SetCurrentLine(clickedRow - 1);

                                // Only a line that holds a path is deleted. An empty line is left
                                // in place.
                                if (!string.IsNullOrEmpty(oTask.Attachments.U_Path))
                                {
                                    // The line is removed from the bean, then LoadToForm rewrites
                                    // the form so the matrix shows the remaining attachments.
                                    oTask.Attachments.DelRowAtPos(clickedRow - 1);
                                    (oTask as UIUDOBean).LoadToForm(form);
                                }
                            }

                            // Runs whether or not a line was removed. A form in Add mode stays in
                            // Add mode; any other form is switched to Update mode so the change
                            // can be saved.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;

                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;


                    default:
                        break;
                }
            }
            finally
            {
                // The form taken from the event is released when the handler ends, whichever
                // branch ran or threw.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
