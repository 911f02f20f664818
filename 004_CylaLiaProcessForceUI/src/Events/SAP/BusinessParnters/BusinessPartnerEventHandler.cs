/*
 * Adds a QC qualification code field and custom lead-time and priority items to the SAP Business
 * One form of type 134. Before the form loads, its layout is merged from an XML file and the
 * custom items are placed relative to standard items, with the QC code label, link arrow and text
 * box set under the price list row. A choose-from-list writes the picked code into the text box.
 * The link arrow opens a separate form when the box holds a value. Validation checks lead-time
 * text in header fields and matrix cells and blocks the event on bad input, while handlers release
 * the COM wrappers they obtain.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BusinessParnters
{
    /// <summary>
    /// The attribute registers form type "134" for events, and HandleEvent applies the same filter
    /// as a number.
    /// </summary>
    [EnableEvent("134")]
    internal class BusinessPartnerEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Copies the Code of the chosen record into QcQualTbx, but only for the CFL_QCQualCode
        /// list. The form is frozen before any early return, so the outer finally always pairs it
        /// with Freeze(false).
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
            var dataTable = cflEvent.SelectedObjects;

            try
            {
                form.Freeze(true);
                // A null selection returns here, and the finally block still unfreezes the form
                // and releases the event objects.
                if (dataTable == null) return;
                var rows = dataTable.Rows;
                try
                {
                    // An empty selection also returns early; both finally blocks still run.
                    if (rows.Count == 0) return;
                    if (cflEvent.ChooseFromListUID == "CFL_QCQualCode")
                    {
                        var items = form.Items;
                        var item = items.Item("QcQualTbx");
                        var qcqualitem = item.Specific as EditText;
                        try
                        {
                            // Outside add mode the form is moved to update mode so the new value
                            // counts as a change. Add mode is left as is so a new record keeps its
                            // add state.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            // Only row 0 is read; if several rows were selected, the rest are
                            // ignored.
                            qcqualitem.Value = dataTable.GetValue("Code", 0).ToString();
                        }
                        catch (System.Exception ex)
                        {
                            // The error is reported and not rethrown, so the release calls below
                            // and the outer unfreeze still run.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            // Wrappers are released in reverse order of how they were obtained:
                            // the EditText, then the item, then the collection.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcqualitem);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        }
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles a press on the link arrow. When QcQualTbx has text, it opens the DORBEFEN_OQCQ
        /// form and cancels the standard handling of the press. When the box is empty, the press
        /// goes on unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "QcQualLnk")
                {
                    var items = form.Items;
                    var item = items.Item("QcQualTbx");
                    var textItem = item.Specific as EditText;
                    try
                    {
                        if (!string.IsNullOrEmpty(textItem.Value))
                        {
                            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_OQCQ").LoadForm(null);
                            // Stops the press from bubbling further once the custom form has been
                            // opened.
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(textItem);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs before the form is shown, so all layout changes are in place when it first appears.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Merges items from the XML layout file into the form. The positioning calls below
                // need the items it adds, so it must run first.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\BusinessParnters\\DORBEFEN_BusinessPartnersForm.xml", "Business  Partners");
                // Each call places the first item under the second. The later calls chain:
                // DelTimeL goes under 2013, iLeadTimL under DelTimeL, and rLeadTimL under
                // iLeadTimL. Each anchor must be placed before the item stacked under it, so the
                // order matters.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DfltPrtyT", "1470002109", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DelTimeL", "2013", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "DelTimeL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
                // The C and E items repeat the column of the T and L items beside them, one column
                // per anchor.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DfltPrtyC", "1470002110", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DelTimeE", "2014", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "DelTimeE", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);

                (form.Items.Item("DfltPrtyC").Specific as ComboBox).ExpandType = BoExpandType.et_ValueOnly;

                var items = form.Items;
                var priceListsLabelItem = items.Item("59");
                var priceListsIteme = items.Item("77");
                var textBoxItem = items.Item("52");
                var item = items.Item("QcQualLbl");
                var stItem = item.Specific as StaticText;
                var item1 = items.Item("QcQualLnk");
                var item2 = items.Item("QcQualTbx");

                try
                {
                    form.Freeze(true);
                    // The label sits one pixel under price list label 59 and is as wide as 59
                    // minus the link arrow 77. For example, if 59 has Top 100, Height 14 and Width
                    // 80, and 77 is 12 wide, the label goes to Top 115 with Width 68.
                    item.Left = priceListsLabelItem.Left;
                    item.Top = priceListsLabelItem.Top + priceListsLabelItem.Height + 1;
                    item.Width = priceListsLabelItem.Width - priceListsIteme.Width;
                    item.Height = priceListsLabelItem.Height;
                    // The QC text box copies text box 52's left edge and size and sits one pixel
                    // under it.
                    item2.Left = textBoxItem.Left;
                    item2.Top = textBoxItem.Top + textBoxItem.Height + 1;
                    item2.Width = textBoxItem.Width;
                    item2.Height = textBoxItem.Height;

                    // The link arrow goes 17 pixels left of the text box and one pixel higher,
                    // sized like arrow 77. With the box at Left 200, the arrow lands at Left 183.
                    item1.Left = item2.Left - 17;
                    item1.Top = item2.Top - 1;
                    item1.Width = priceListsIteme.Width;
                    item1.Height = priceListsIteme.Height;

                    // The label caption comes from the translation table, not from the XML layout.
                    stItem.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BusinessPartners_QCQualificationCode_LabelCaption");
                }
                catch (System.Exception ex)
                {
                    // A layout error is reported and the form still loads; the finally block
                    // unfreezes it.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item2);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item1);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(stItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(textBoxItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(priceListsIteme);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(priceListsLabelItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Checks lead-time text before a value is accepted: header fields iLeadTimE and rLeadTimE,
        /// and columns U_ILeadTime and U_RLeadTime of matrix 178. A failed check shows an error on
        /// the status bar and cancels the validation. The form and its item collection are fetched
        /// for every validate event, even when no branch matches.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;

            if (itemEvent.ItemUID == "iLeadTimE")
            {
                var item = items.Item("iLeadTimE");
                var tbx = item.Specific as EditText;
                try
                {
                    // The displayed String of the field is what gets checked against the internal
                    // lead-time format.
                    if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(tbx.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // This overload releases several wrappers in one call.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, tbx);
                }
            }
            else if (itemEvent.ItemUID == "rLeadTimE")
            {
                var item = items.Item("rLeadTimE");
                var tbx = item.Specific as EditText;
                try
                {
                    // Receive lead time has its own validator and message, separate from internal
                    // lead time.
                    if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(tbx.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, tbx);
                }
            }
            else if (itemEvent.ItemUID == "178" && itemEvent.ColUID == "U_ILeadTime")
            {
                var item = items.Item("178");
                var tbx = item.Specific as Matrix;
                var col = tbx.Columns.Item("U_ILeadTime");
                // The value is read from the row being edited.
                var text = col.Cells.Item(itemEvent.Row).Specific as EditText;
                try
                {
                    if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(text.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, tbx, col, text);
                }
            }
            else if (itemEvent.ItemUID == "178" && itemEvent.ColUID == "U_RLeadTime")
            {
                var item = items.Item("178");
                var tbx = item.Specific as Matrix;
                var col = tbx.Columns.Item("U_RLeadTime");
                var text = col.Cells.Item(itemEvent.Row).Specific as EditText;
                try
                {
                    if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(text.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, tbx, col, text);
                }
            }
            // Releases the shared collection and form after whichever branch ran, or when no
            // branch matched.
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items, form);
        }

        /// <summary>
        /// Returns true only for form type 134, which limits this handler to that form.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormType == 134;
        }
    }
}
