/*
 * Adds a quality-control qualification code field to form type 134 and checks lead-time entries on
 * that form. Before the form loads, extra items are merged in from an XML layout and stacked under
 * standard items, and the code's label, edit box and link are placed beneath the email and phone
 * rows. A choose-from-list pick writes the chosen code into the edit box. Pressing the link opens
 * the qualification form, but only when a code is present. Validation rejects invalid internal and
 * receive lead times, both in header fields and in two columns of matrix "178". Each handler
 * releases the COM objects it fetched inside finally blocks.
 */
using CylaLia.Core.DI.Database.SpecialFunctions;
using CylaLia.Core.Forms.Arguments;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Mapping;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.BusinessParnters
{
    [EnableEvent("134")]
    class BusinessPartnerEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Writes the code picked from the "CFL_QCQualCode" list into "QcQualTbx"; other lists are
        /// ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable dataTable = cflEvent.SelectedObjects;
            try
            {
                // The form is frozen so the edit repaints once. The outer finally unfreezes it
                // even on the early returns below.
                form.Freeze(true);
                // No selection means the list was closed without a choice, so there is nothing to
                // write.
                if (dataTable == null) return;
                SAPbouiCOM.DataRows dataRows = dataTable.Rows;
                try
                {
                    if (dataRows.Count == 0) return;

                    // Only this list is handled; for any other list the method falls through to
                    // the cleanup blocks.
                    if (cflEvent.ChooseFromListUID == "CFL_QCQualCode")
                    {
                        SAPbouiCOM.Items items = form.Items;
                        SAPbouiCOM.Item item = items.Item("QcQualTbx");
                        SAPbouiCOM.EditText etControl = item.Specific as SAPbouiCOM.EditText;

                        try
                        {
                            // Setting the value programmatically may not flag the record as
                            // changed, so update mode is forced from OK mode; add and find mode are
                            // kept so a new partner is still added and a search still searches.
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            // Only the "Code" column of the first selected row is used. If several
                            // rows are selected, the others are ignored.
                            etControl.Value = dataTable.GetValue("Code", 0).ToString();
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(etControl);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        }

                        return;
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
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
        /// Runs before the press is processed, so the default link behaviour can still be
        /// cancelled.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "QcQualLnk")
                {
                    SAPbouiCOM.Items items = form.Items;
                    SAPbouiCOM.Item item = items.Item("QcQualTbx");
                    SAPbouiCOM.EditText etControl = item.Specific as SAPbouiCOM.EditText;

                    try
                    {
                        // An empty code lets the press bubble on unchanged. A filled code opens
                        // the qualification form, and SetBubbleEvent(false) stops the default
                        // handling.
                        if (!String.IsNullOrEmpty(etControl.Value))
                        {
                            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_OQCQ").LoadForm();
                            base.SetBubbleEvent(false);
                        }
                        return;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(etControl);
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
        /// Runs before the form is shown, so item additions and layout changes appear on first
        /// display.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // The positioning calls that follow look items up by UID, so the merge from the
                // XML layout comes first.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\BusinessParnters\\DORBEFEN_BusinessPartnersForm.xml", "Business  Partners");
                // Each call places its first item under its second. The chains
                // DelTimeL→iLeadTimL→rLeadTimL and DelTimeE→iLeadTimE→rLeadTimE build stacks, so
                // each call relies on the one before it having run.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DfltPrtyT", "1470002109", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DelTimeL", "2013", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "DelTimeL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DfltPrtyC", "1470002110", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "DelTimeE", "2014", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "DelTimeE", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);

                SAPbouiCOM.ComboBox cBox = form.Items.Item("DfltPrtyC").Specific as SAPbouiCOM.ComboBox;
                // The combo box shows only the value of the selected entry, not its description.
                cBox.ExpandType = BoExpandType.et_ValueOnly;

                SAPbouiCOM.Items items = form.Items;

                SAPbouiCOM.Item emailLabel = items.Item("59");
                SAPbouiCOM.Item emailEditBox = items.Item("77");
                SAPbouiCOM.Item phoneEditBox = items.Item("52");

                SAPbouiCOM.Item qcQualLabel = items.Item("QcQualLbl");
                SAPbouiCOM.StaticText qcQualStaticText = qcQualLabel.Specific as SAPbouiCOM.StaticText;
                SAPbouiCOM.Item qcQualLink = items.Item("QcQualLnk");
                SAPbouiCOM.Item qcQualCodeEditBox = items.Item("QcQualTbx");

                try
                {
                    // Freezing lets all the position and size changes below repaint together once.
                    form.Freeze(true);

                    qcQualLabel.Left = emailLabel.Left;
                    // The label sits one pixel below the email label and takes that label's left
                    // edge and height.
                    qcQualLabel.Top = emailLabel.Top + emailLabel.Height + 1;
                    // The width is the email label's width minus the email edit box's width. For
                    // example, 80 and 20 give a label width of 60.
                    qcQualLabel.Width = emailLabel.Width - emailEditBox.Width;
                    qcQualLabel.Height = emailLabel.Height;

                    // The edit box lines up with the phone edit box column, one pixel below it and
                    // with the same size.
                    qcQualCodeEditBox.Left = phoneEditBox.Left;
                    qcQualCodeEditBox.Top = phoneEditBox.Top + phoneEditBox.Height + 1;
                    qcQualCodeEditBox.Width = phoneEditBox.Width;
                    qcQualCodeEditBox.Height = phoneEditBox.Height;


                    // The link sits 17 pixels left of the edit box and one pixel higher, sized
                    // like the email edit box. For example, an edit box at left 200 and top 150
                    // puts the link at 183 and 149.
                    qcQualLink.Left = qcQualCodeEditBox.Left - 17;
                    qcQualLink.Top = qcQualCodeEditBox.Top - 1;
                    qcQualLink.Width = emailEditBox.Width;
                    qcQualLink.Height = emailEditBox.Height;

                    qcQualStaticText.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BusinessPartners_QCQualificationCode_LabelCaption");
                    // Returning inside try still runs the finally block, so the form is unfrozen
                    // and every item is released.
                    return;
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcQualCodeEditBox);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcQualLink);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcQualStaticText);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcQualLabel);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(phoneEditBox);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(emailEditBox);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(emailLabel);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The four UID checks are separate ifs. Each one validates only its own field, and the
        /// form is released after all of them.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                SAPbouiCOM.Item item = form.Items.Item("iLeadTimE");
                SAPbouiCOM.EditText etControl = item.Specific as SAPbouiCOM.EditText;
                try
                {
                    // The check reads the displayed text, String, not Value, so it works on the
                    // same format the user typed.
                    if (!Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(etControl.String))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Cancelling the before-validate event keeps the invalid entry from being
                        // accepted, and the status bar explains why.
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(etControl);
                }
            }
            if (itemEvent.ItemUID == "rLeadTimE")
            {
                SAPbouiCOM.Item item = form.Items.Item("rLeadTimE");
                SAPbouiCOM.EditText etControl = item.Specific as SAPbouiCOM.EditText;
                try
                {
                    if (!Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(etControl.String))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(etControl);
                }
            }
            // In matrix "178", only the cell in the event's row of column U_ILeadTime is checked.
            // The rule is the same as for the header field "iLeadTimE".
            if (itemEvent.ItemUID == "178" && itemEvent.ColUID == "U_ILeadTime")
            {
                SAPbouiCOM.Item item = form.Items.Item("178");
                SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Column column = mtx.Columns.Item("U_ILeadTime");
                // Only the cell in the row that triggered the event is read.
                SAPbouiCOM.EditText etControl = column.Cells.Item(itemEvent.Row).Specific as SAPbouiCOM.EditText;
                try
                {
                    if (!Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(etControl.String))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtx);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(etControl);
                }
            }
            // The same pattern applies to column U_RLeadTime, using the receive lead-time rule.
            if (itemEvent.ItemUID == "178" && itemEvent.ColUID == "U_RLeadTime")
            {
                SAPbouiCOM.Item item = form.Items.Item("178");
                SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Column column = mtx.Columns.Item("U_RLeadTime");
                SAPbouiCOM.EditText etControl = column.Cells.Item(itemEvent.Row).Specific as SAPbouiCOM.EditText;
                try
                {
                    if (!Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(etControl.String))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtx);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(etControl);
                }
            }
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any form type other than 134 are filtered out before the handlers above
            // run.
            return itemEvent.FormType == 134;
        }
    }
}
