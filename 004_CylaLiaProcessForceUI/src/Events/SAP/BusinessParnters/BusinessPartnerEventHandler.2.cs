/*
 * Extends the Business Partner form, type 134, with a QC qualification code field and lead-time
 * fields, and checks those lead times. Before the form loads, it is updated from an XML definition
 * and the added label, text box and link are laid out relative to existing items 59, 77 and 52.
 * Picking from the QC choose-from-list writes the chosen Code into the text box; pressing the link
 * opens another form when the box holds a value. Before validation, internal and receive lead
 * times in the header or in matrix 178 are checked, and a failing value cancels the event. Each
 * handler releases the COM objects it obtained in finally blocks.
 */
using System;
using System.Data;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using CylaLia.Core.Menu;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Actions;
using CylaLia.Core.DI.Actions.Base;
using CylaLia.Core.DI.Database.DatabaseFunctions.Base;
using CylaLia.Core.DI.Database.DatabaseFunctions.Engines;
using CylaLia.Core.DI.Database.DatabaseFunctions.Hana;
using CylaLia.Core.DI.Database.DatabaseFunctions.MsSql;
using CylaLia.Core.DI.Database.DatabaseQueries;
using CylaLia.Core.DI.Database.DatabaseScripts;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.DI.Database.Queries.Base;
using CylaLia.Core.DI.Database.Searches;
using CylaLia.Core.DI.Exceptions;
using CylaLia.Core.DI.Menu;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Tools.EventProvider;
using CylaLia.Core.DI.XML;
using CylaLia.Core.Documents;
using CylaLia.Core.Exceptions;
using CylaLia.Core.SystemCheck;
using CylaLia.Core.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SAP;
using CylaLia.Core.UI.ExtendedMenu;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Versions;
using CylaLia.Core.UI.Wizard;
using CylaLia.Core.UI.Wizard.Base;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.ProcessForce144.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.Traveller.Engines.Base;
using CylaLia.ProcessForce.Traveller.Helpers;
using CylaLia.ProcessForce.Traveller.Helpers.Base;

namespace CylaLia.ProcessForce.UI.Events.SAP.BusinessParnters
{
    /// <summary>
    /// HandleEvent at the end of the class also accepts only form type 134, the same value given
    /// here.
    /// </summary>
    [EnableEvent("134")]
    class BusinessPartnerEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Acts only on the CFL_QCQualCode list and takes the Code of the first selected row; any
        /// other list, a null selection or zero rows leaves the form unchanged.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The event, its table and its rows are released in the reverse order they were
                // obtained, through nested finally blocks.
                var cflEvent = itemEvent.CFL_Event;
                var oDataTable = cflEvent.SelectedObjects;
                try
                {
                    form.Freeze(true);
                    // Returning here still runs the outer finally, which unfreezes the form and
                    // releases the table, the event and the form.
                    if (oDataTable == null) return;
                    var oRows = oDataTable.Rows;
                    try
                    {
                        // Zero rows returns at once; only the rows collection is released by this
                        // level's finally.
                        if (oRows.Count == 0) return;
                        if (cflEvent.ChooseFromListUID == "CFL_QCQualCode")
                        {
                            var oItems = form.Items;
                            var oItem = oItems.Item("QcQualTbx");
                            var oEditText = oItem.Specific as EditText;
                            try
                            {
                                // Moving from OK mode to update mode marks the record as changed
                                // so the new value can be saved; add and find modes are left as
                                // they are.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                // Only row 0 is read, so when several rows are selected all but
                                // the first are ignored.
                                oEditText.Value = oDataTable.GetValue("Code", 0).ToString();
                                return;
                            } catch
                            {
                                // A failure while switching mode or setting the value is
                                // swallowed, and the selection is dropped without a message; the
                                // finally still releases the item objects.
                                return;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(oEditText);
                                Memory.ReleaseComObject(oItem);
                                Memory.ReleaseComObject(oItems);
                            }
                        }
                    }
                    finally { Memory.ReleaseComObject(oRows); }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(oDataTable);
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Pressing the QC link opens the DORBEFEN_OQCQ form only when the text box holds a value;
        /// with an empty box the press continues to the standard handling.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "QcQualLnk")
                {
                    var oItems = form.Items;
                    var oItem = oItems.Item("QcQualTbx");
                    var oEditText = oItem.Specific as EditText;

                    try
                    {
                        if (!string.IsNullOrEmpty(oEditText.Value))
                        {
                            FormDispatcher.Dispatch("DORBEFEN_OQCQ").LoadForm();
                            // Cancelling the bubble stops the standard processing of the press, so
                            // only the dispatched form is opened.
                            SetBubbleEvent(false);
                        }
                        return;

                    }
                    finally {
                        Memory.ReleaseComObject(oEditText);
                        Memory.ReleaseComObject(oItem);
                        Memory.ReleaseComObject(oItems);
                    }
                }
            }
            catch { throw; }
            finally
            {
                // The form is released on every path, including the early return inside the link
                // branch.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Runs before the positioning calls so the form is already updated when items such
                // as DfltPrtyT and QcQualTbx are looked up.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\BusinessParnters\\DORBEFEN_BusinessPartnersForm.xml", "Business  Partners");
                // Each column is a chain: DelTimeL goes under 2013, iLeadTimL under DelTimeL, and
                // rLeadTimL under iLeadTimL, with the same pattern for the E items under 2014. The
                // order matters because each call reads the position of the item placed just
                // before it.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DfltPrtyT", "1470002109", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DelTimeL", "2013", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "DelTimeL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DfltPrtyC", "1470002110", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DelTimeE", "2014", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "DelTimeE", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
                
                (form.Items.Item("DfltPrtyC").Specific as ComboBox).ExpandType = BoExpandType.et_ValueOnly;

                // The QC label is placed under item 59, the text box under item 52, and the link
                // beside the text box with the size of item 77.
                var oItems = form.Items;
                var market_data = oItems.Item("59");
                var cbLink = oItems.Item("77");
                var cbText = oItems.Item("52");
                var lbl = oItems.Item("QcQualLbl");
                var oStaticText = lbl.Specific as StaticText;
                var link = oItems.Item("QcQualLnk");
                var txt = oItems.Item("QcQualTbx");
                try
                {
                    form.Freeze(true);
                    // Example: if item 59 has top 100, height 14 and width 120, and item 77 has
                    // width 20, the label gets top 115 and width 100, leaving room for the link.
                    lbl.Left = market_data.Left;
                    lbl.Top = market_data.Top + market_data.Height + 1;
                    lbl.Width = market_data.Width - cbLink.Width;
                    lbl.Height = market_data.Height;

                    // The text box copies the size of item 52 and sits one pixel below it, so it
                    // lines up with the existing field in the same column.
                    txt.Left = cbText.Left;
                    txt.Top = cbText.Top + cbText.Height + 1;
                    txt.Width = cbText.Width;
                    txt.Height = cbText.Height;

                    // Example: a text box at left 200 and top 115 puts the link at left 183 and
                    // top 114, just to its left.
                    link.Left = txt.Left - 17;
                    link.Top = txt.Top - 1;
                    link.Width = cbLink.Width;
                    link.Height = cbLink.Height;

                    // The caption comes from the translation key, so it follows the language the
                    // translation lookup returns.
                    oStaticText.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BusinessPartners_QCQualificationCode_LabelCaption");
                    return;
                }
                catch { return; }
                finally
                {
                    // The layout catch swallows errors and returns, and this finally unfreezes the
                    // form and releases every item object, whether the layout succeeded or not.
                    form.Freeze(false);
                    Memory.ReleaseComObject(txt);
                    Memory.ReleaseComObject(link);
                    Memory.ReleaseComObject(oStaticText);
                    Memory.ReleaseComObject(lbl);
                    Memory.ReleaseComObject(cbText);
                    Memory.ReleaseComObject(cbLink);
                    Memory.ReleaseComObject(market_data);
                    Memory.ReleaseComObject(oItems);
                }
            }
            catch { throw; }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Four cases are checked in turn, and each ends with a return. The header fields iLeadTimE
        /// and rLeadTimE, and columns U_ILeadTime and U_RLeadTime of matrix 178, are each passed to
        /// the internal or receive lead-time validator. A failing value shows a short error on the
        /// status bar and cancels the event.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if(itemEvent.ItemUID == "iLeadTimE")
                {
                    var item = form.Items.Item("iLeadTimE");
                    var edittext = item.Specific as EditText;
                    try
                    {
                        // The String property gives the text as shown in the field, which is what
                        // the validator parses.
                        if(!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(edittext.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here is shown through the exception handler and not
                        // rethrown; if it occurs before SetBubbleEvent, the event continues
                        // without being cancelled.
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Each branch releases only the COM objects it created. The form itself is
                        // released at the end of the method.
                        Memory.ReleaseComObject(item, edittext);
                    }
                    // Returning skips the other cases; the outer finally then releases the form.
                    return;
                }

                // Same steps as the internal case, but with the receive lead-time validator and
                // its own message.
                if (itemEvent.ItemUID == "rLeadTimE")
                {
                    var item = form.Items.Item("rLeadTimE");
                    var edittext = item.Specific as EditText;
                    try
                    {
                        if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(edittext.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item, edittext);
                    }
                    return;
                }

                // The column validation reads the cell in the row that was edited in matrix 178.
                if (itemEvent.ItemUID == "178" && itemEvent.ColUID == "U_ILeadTime")
                {
                    // Matrix, columns, column, cells and cell are fetched one step at a time so
                    // that each COM object can be released in the finally.
                    var item = form.Items.Item("178");
                    var matrix = item.Specific as Matrix;
                    var columns = matrix.Columns;
                    var column = columns.Item("U_ILeadTime");
                    // Row indexes in matrix cells start at 1, as does itemEvent.Row.
                    var cells = column.Cells;
                    var cellItem = cells.Item(itemEvent.Row);
                    var cell = cellItem.Specific as EditText;
                    try
                    {
                        if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(cell.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // All seven objects from this branch are released together; the form is
                        // released later by the outer finally.
                        Memory.ReleaseComObject(item, matrix, columns, column, cells, cellItem, cell);
                    }
                    return;
                }

                // Same steps as the U_ILeadTime case, for the receive lead-time column with the
                // receive validator.
                if (itemEvent.ItemUID == "178" && itemEvent.ColUID == "U_RLeadTime")
                {
                    var item = form.Items.Item("178");
                    var matrix = item.Specific as Matrix;
                    var columns = matrix.Columns;
                    var column = columns.Item("U_RLeadTime");
                    var cells = column.Cells;
                    var cellItem = cells.Item(itemEvent.Row);
                    var cell = cellItem.Specific as EditText;
                    try
                    {
                        if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(cell.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item, matrix, columns, column, cells, cellItem, cell);
                    }
                    return;
                }
            }
            catch { throw; }
            finally
            {
                // Reached after every branch and also when no case matched, so the form is
                // released exactly once.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only for form type 134, so events from any other form are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 134;
        }
    }
}
