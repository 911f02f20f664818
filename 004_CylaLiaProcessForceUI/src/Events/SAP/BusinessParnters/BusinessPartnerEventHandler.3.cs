/*
 * Adds a QC qualification code field and lead-time fields to SAP Business One form type 134 and
 * checks the values users enter there. When the form loads, the handler applies an XML form
 * definition. It then stacks the lead-time items below existing items and places a label, link
 * button and text box one row under the customer code field. A choose-from-list selection writes
 * the chosen Code into that text box, and pressing the link opens another form when the box has a
 * value. Before validation, lead-time edit boxes and two columns of matrix "178" are checked, and
 * invalid entries are stopped. Each handler fetches COM objects from the form and releases them in
 * finally blocks, children before their parents.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BusinessParnters
{
    [EnableEvent("134")]
    internal class BusinessPartnerEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Freezing the form batches the redraw, and the outer finally always unfreezes it and
        /// releases the event objects, even when no row was selected or an exception escapes.
        /// </summary>
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            DataTable dataTable = oCFLEvento.SelectedObjects;

            try
            {
                oForm.Freeze(true);
                if (dataTable != null)
                {
                    DataRows rowsList = dataTable.Rows;
                    try
                    {
                        // Only row 0 is read further down, so if several objects come back only
                        // the first one's Code is used.
                        if (rowsList.Count > 0)
                        {
                            // Other choose-from-list sources on this form fall through untouched,
                            // apart from the freeze and the cleanup.
                            if (oCFLEvento.ChooseFromListUID == "CFL_QCQualCode")
                            {
                                Items items = oForm.Items;
                                Item glItem = items.Item("QcQualTbx");
                                EditText glItemTextBox = glItem.Specific as EditText;
                                try
                                {
                                    // In add mode the form is left in add mode. In any other mode
                                    // it is switched to update mode, so writing the value counts
                                    // as a change to the existing record.
                                    if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    // An exception from the mode change or the assignment is
                                    // discarded here, and the three COM objects are still
                                    // released.
                                    glItemTextBox.Value = dataTable.GetValue("Code", 0).ToString();
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    // The text box, then its item, then the Items collection are
                                    // released, innermost first.
                                    Memory.ReleaseComObject(glItemTextBox);
                                    Memory.ReleaseComObject(glItem);
                                    Memory.ReleaseComObject(items);
                                }
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rowsList);
                    }
                }
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(oCFLEvento);
                Memory.ReleaseComObject(oForm);
            }
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;

            try
            {
                // Presses on any other item are passed on without action.
                if (itemEvent.ItemUID == "QcQualLnk")
                {
                    Items items = oForm.Items;
                    Item glItem = items.Item("QcQualTbx");
                    EditText glItemTextBox = glItem.Specific as EditText;
                    try
                    {
                        // With an empty box nothing is opened and the press continues normally.
                        if (!string.IsNullOrEmpty(glItemTextBox.Value))
                        {
                            // After the other form is loaded, clearing the bubble flag stops the
                            // press from getting its default handling.
                            FormDispatcher.Dispatch("DORBEFEN_OQCQ").LoadForm();
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(glItemTextBox);
                        Memory.ReleaseComObject(glItem);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;

            try
            {
                // This runs before any custom item ID below is looked up, so the form definition
                // is in place before those items are read or moved.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\BusinessParnters\\DORBEFEN_BusinessPartnersForm.xml", "Business  Partners");

                // Each call places the first item under the second, forming a chain: DfltPrtyT
                // under 1470002109, DelTimeL under 2013, iLeadTimL under DelTimeL, rLeadTimL under
                // iLeadTimL. The order matters, because each link uses the position set by the
                // previous call.
                ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "DfltPrtyT", "1470002109", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "DelTimeL", "2013", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "iLeadTimL", "DelTimeL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "rLeadTimL", "iLeadTimL", true, true);

                // This is the same chain for the partner items of the labels above: DfltPrtyC,
                // DelTimeE, iLeadTimE and rLeadTimE.
                ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "DfltPrtyC", "1470002110", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "DelTimeE", "2014", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "iLeadTimE", "DelTimeE", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "rLeadTimE", "iLeadTimE", true, true);

                var comboBox = oForm.Items.Item("DfltPrtyC").Specific as ComboBox;
                // The combo box shows only the value part of each entry.
                comboBox.ExpandType = BoExpandType.et_ValueOnly;

                Items items = oForm.Items;
                Item custCodeLblItem = items.Item("59");
                Item arrowBtnItem = items.Item("77");
                Item custCodeItem = items.Item("52");
                Item qcQualLblItem = items.Item("QcQualLbl");
                StaticText qcQualLblSpecific = qcQualLblItem.Specific as StaticText;
                Item qcQualLinkItem = items.Item("QcQualLnk");
                Item qcQualTxtItem = items.Item("QcQualTbx");
                try
                {
                    oForm.Freeze(true);
                    // The label copies the left edge of label "59" and sits 1 pixel below it. With
                    // a top of 20 and a height of 14, the new top is 35. Its width is shortened by
                    // the width of arrow button "77", for example 80 minus 12 gives 68.
                    qcQualLblItem.Left = custCodeLblItem.Left;
                    qcQualLblItem.Top = custCodeLblItem.Top + custCodeLblItem.Height + 1;
                    qcQualLblItem.Width = custCodeLblItem.Width - arrowBtnItem.Width;
                    qcQualLblItem.Height = custCodeLblItem.Height;

                    // The text box takes the size and left edge of field "52" and is placed one
                    // row and 1 pixel beneath it.
                    qcQualTxtItem.Left = custCodeItem.Left;
                    qcQualTxtItem.Top = custCodeItem.Top + custCodeItem.Height + 1;
                    qcQualTxtItem.Width = custCodeItem.Width;
                    qcQualTxtItem.Height = custCodeItem.Height;

                    // The link button sits 17 pixels left of the text box and 1 pixel higher,
                    // sized like arrow "77". A text box at left 150, top 35 puts the link at 133,
                    // 34.
                    qcQualLinkItem.Left = qcQualTxtItem.Left - 17;
                    qcQualLinkItem.Top = qcQualTxtItem.Top - 1;
                    qcQualLinkItem.Width = arrowBtnItem.Width;
                    qcQualLinkItem.Height = arrowBtnItem.Height;

                    // The caption comes from a translation key, so the shown text depends on the
                    // active language.
                    qcQualLblSpecific.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BusinessPartners_QCQualificationCode_LabelCaption");
                }
                catch
                {
                }
                finally
                {
                    // The form is unfrozen even if a layout step threw an exception and the empty
                    // catch absorbed it.
                    oForm.Freeze(false);

                    Memory.ReleaseComObject(qcQualTxtItem);
                    Memory.ReleaseComObject(qcQualLinkItem);

                    Memory.ReleaseComObject(qcQualLblSpecific);
                    Memory.ReleaseComObject(qcQualLblItem);

                    Memory.ReleaseComObject(custCodeItem);
                    Memory.ReleaseComObject(arrowBtnItem);
                    Memory.ReleaseComObject(custCodeLblItem);

                    Memory.ReleaseComObject(items);
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        [Log]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;

            // The four checks compare different item or column IDs, so at most one of them runs
            // per event.
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                var item = oForm.Items.Item("iLeadTimE");
                var textBox = item.Specific as EditText;
                try
                {
                    // If the internal lead-time check fails, a short error appears on the status
                    // bar and the bubble flag is cleared, which keeps the validation from passing.
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(textBox.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    // An exception is recorded and shown, but the bubble flag stays unchanged, so
                    // the event continues.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    Memory.ReleaseComObject(item, textBox);
                }
            }

            if (itemEvent.ItemUID == "rLeadTimE")
            {
                var item = oForm.Items.Item("rLeadTimE");
                var textBox = item.Specific as EditText;
                try
                {
                    // This is the same pattern as above, but the text goes to the receive
                    // lead-time check, with its own error message.
                    if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(textBox.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    Memory.ReleaseComObject(item, textBox);
                }
            }


            // Matrix "178" is handled per column. Only the U_ILeadTime and U_RLeadTime columns are
            // checked, and edits in other columns are ignored.
            if (itemEvent.ItemUID == "178" && itemEvent.ColUID == "U_ILeadTime")
            {
                var item = oForm.Items.Item("178");
                var matrix = item.Specific as Matrix;
                var matrixColumn = matrix.Columns.Item("U_ILeadTime");
                // The cell read is the one in the row that fired the validate event.
                var cell = matrixColumn.Cells.Item(itemEvent.Row).Specific as EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(cell.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // The item, matrix, column and cell are passed to a single call that releases
                    // all four.
                    Memory.ReleaseComObject(item, matrix, matrixColumn, cell);
                }
            }

            // This applies the receive lead-time rule to the matrix column, in the same way as the
            // rLeadTimE edit box.
            if (itemEvent.ItemUID == "178" && itemEvent.ColUID == "U_RLeadTime")
            {
                var item = oForm.Items.Item("178");
                var matrix = item.Specific as Matrix;
                var matrixColumn = matrix.Columns.Item("U_RLeadTime");
                var cell = matrixColumn.Cells.Item(itemEvent.Row).Specific as EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(cell.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    Memory.ReleaseComObject(item, matrix, matrixColumn, cell);
                }
            }

            // The form is released after whichever branch ran, or directly if none matched.
            Memory.ReleaseComObject(oForm);
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This returns true only for form type 134, the same number that the EnableEvent
            // attribute on the class takes as a string.
            return itemEvent.FormType == 134;
        }
    }
}
