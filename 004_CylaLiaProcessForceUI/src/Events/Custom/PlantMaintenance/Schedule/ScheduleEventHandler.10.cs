/*
 * Validates edits on a plant-maintenance schedule form before the client accepts them. When a cell
 * in the DORBEFEN_PMS1 matrix or one of four header text boxes is validated, the handler builds a
 * schedule document from what the form currently shows. It then either writes a parsed duration
 * back into the form or runs a warning-constraint check. A failed parse or check, or any
 * exception, calls SetBubbleEvent(false) so the edit is rejected. Every branch freezes the form
 * while it works and unfreezes it in a finally block, so the form is not left frozen when
 * something throws.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Database.Sql;
using CylaLia.Core.DI.Database.Forms;
using CylaLia.Core.Common;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using Item = SAPbouiCOM.Item;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs in the before phase of validation, so calling SetBubbleEvent(false) here stops the
        /// new value from being accepted. Dispatch is first by item UID and then, for the matrix,
        /// by column UID; UIDs not listed fall through and leave the event untouched.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm;
            try
            {
                oForm = itemEvent.CurrentForm;
            switch (itemEvent.ItemUID)
            {
                case "DORBEFEN_PMS1":
                        
                // Matrix columns are split into two groups: the two duration columns parse and
                // write back a value, while the meter and frequency columns are only checked.
                switch (itemEvent.ColUID)
                {
                    case "MODuration":
                        // Freezing stops the form from repainting while LoadFromForm and
                        // LoadToForm read and rewrite many fields.
                        oForm.Freeze(true);

                        // Each object in the chain from items down to the cell's EditText is kept
                        // in its own variable so that all of them can be released in the finally
                        // block.
                        Items oItems = oForm.Items;
                        Item oItem = oItems.Item(itemEvent.ItemUID);
                        Matrix oMatrix = (Matrix)oItem.Specific;
                        Columns oColumns = oMatrix.Columns;
                        Column oColumn = oColumns.Item(itemEvent.ColUID);
                        Cells oCells = oColumn.Cells;
                        Cell oCell = oCells.Item(itemEvent.Row);
                        EditText oEditText = (EditText)oCell.Specific;
                        TimeSpan? timeSpan = null;

                        try
                        {
                            // ConvertStringAsTimeSpan reports success and fills timeSpan through
                            // the ref argument. The cast on the assignment below relies on it
                            // being non-null whenever this returns true.
                            if (oEditText.Value.ConvertStringAsTimeSpan(ref timeSpan))
                            {
                                // A new schedule with an empty key is filled from the form,
                                // changed in memory, and pushed back with LoadToForm. This keeps
                                // the form and the document model in step.
                                ISchedule vCSch = (ISchedule)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Schedule);
                                ((UIUDOBean)vCSch).LoadFromForm(oForm);
                                vCSch.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                vCSch.ServicedMIs.U_MODuration = (TimeSpan)timeSpan;
                                ((UIUDOBean)vCSch).LoadToForm(oForm);
                            }
                            else
                            {
                                // Text that does not parse is replaced with 0:00:00 and the event
                                // is cancelled.
                                oEditText.Value = "0:00:00";
                                SetBubbleEvent(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while loading or writing the document rejects the edit
                            // and shows the error in the status bar.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            oForm.Freeze(false);

                            // The objects are passed in the reverse order of acquisition, from the
                            // EditText back up to the Items collection.
                            Memory.ReleaseComObject(oEditText, oCell, oCells, oColumn, oColumns, oMatrix, oItem, oItems);
                        }

                        break;
                    case "HrsPerDay":
                        oForm.Freeze(true);

                        Items oItems2 = oForm.Items;
                        Item oItem2 = oItems2.Item(itemEvent.ItemUID);
                        Matrix oMatrix2 = (Matrix)oItem2.Specific;
                        Columns oColumns2 = oMatrix2.Columns;
                        Column oColumn2 = oColumns2.Item(itemEvent.ColUID);
                        Cells oCells2 = oColumn2.Cells;
                        Cell oCell2 = oCells2.Item(itemEvent.Row);
                        EditText oEditText2 = (EditText)oCell2.Specific;
                        TimeSpan? timeSpan2 = null;

                        try
                        {
                            // Because && short-circuits, CheckHoursPerDayValue runs only once the
                            // text has parsed. A value that parses but fails that check takes the
                            // same reject path as unparsable text.
                            if (oEditText2.Value.ConvertStringAsTimeSpan(ref timeSpan2) && timeSpan2.CheckHoursPerDayValue())
                            {
                                ISchedule vCSch = (ISchedule)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Schedule);
                                ((UIUDOBean)vCSch).LoadFromForm(oForm);
                                vCSch.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                vCSch.ServicedMIs.U_HoursPerDay = (TimeSpan)timeSpan2;
                                ((UIUDOBean)vCSch).LoadToForm(oForm);
                            }
                            else
                            {
                                // The cell is reset to 8:00:00, and the status bar shows the
                                // message stored under the restriction key before the edit is
                                // cancelled.
                                oEditText2.Value = "8:00:00";
                                StatusBarTools.DisplayMessage("DORBEFEN_MaintenanceOrderTemplate_HoursPerDayRestriction");
                                SetBubbleEvent(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            oForm.Freeze(false);

                            Memory.ReleaseComObject(oEditText2, oCell2, oCells2, oColumn2, oColumns2, oMatrix2, oItem2, oItems2);
                        }

                        break;
                    // Both meter columns run the same line-level check. The document is not loaded
                    // back to the form, so the typed value stays as entered unless the check
                    // throws, which the catch turns into a rejected edit.
                    case "MeterInter":
                    case "MeterWarn":
                        oForm.Freeze(true);

                        try
                        {
                            ISchedule vCSch = (ISchedule)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Schedule);
                            ((UIUDOBean)vCSch).LoadFromForm(oForm);
                            vCSch.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                            vCSch.ServicedMIs.CheckMeterWarningConstraints();
                        }
                        catch (Exception ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }

                        break;
                    // Both frequency columns are handled the same way, except that
                    // CheckFrequencyWarningConstraints is applied to the current line.
                    case "PerfEvery":
                    case "FreqWarn":
                        oForm.Freeze(true);

                        try
                        {
                            ISchedule vCSch = (ISchedule)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Schedule);
                            ((UIUDOBean)vCSch).LoadFromForm(oForm);
                            vCSch.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                            vCSch.ServicedMIs.CheckFrequencyWarningConstraints();
                        }
                        catch (Exception ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }

                        break;
                }

                // Ends the matrix case after the inner column switch.
                break;
                // These header text boxes run the frequency check on the whole document rather
                // than on one matrix line, so no current line is set.
                case "PEveryTbx":
                case "FWarnTbx":
                    oForm.Freeze(true);
                    try
                    {
                        ISchedule vCSch = (ISchedule)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Schedule);
                        ((UIUDOBean)vCSch).LoadFromForm(oForm);
                        vCSch.CheckFrequencyWarningConstraints();
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                    break;
                // These header text boxes run the meter check on the whole document, with the same
                // error handling as the other check-only branches.
                case "MetIntTbx":
                case "MetWrnTbx":
                    oForm.Freeze(true);
                    try
                    {
                        ISchedule vCSch = (ISchedule)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Schedule);
                        ((UIUDOBean)vCSch).LoadFromForm(oForm);
                        vCSch.CheckMeterWarningConstraints();
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                    break;
            }
            }
            catch (Exception)
            {
                // A bare throw rethrows to the caller with the original stack trace preserved.
                throw;
            }
        }
    }
}
