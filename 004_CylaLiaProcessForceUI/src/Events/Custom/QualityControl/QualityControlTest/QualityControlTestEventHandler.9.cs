/*
 * Reacts to edits and resizes on a quality control test form. After a validate event on a changed
 * field, it reads the form into a test document bean, adjusts fields or line result colours, and
 * writes the bean back, with the form frozen while it works. A fixed set of inherited controls
 * gets default inventory move and transaction type values first. Then a switch on the item picks
 * the field-specific work. After a resize, the form's bottom buttons and the sample and quantity
 * fields are laid out again from the positions of other items.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    /// <summary>
    /// Binds this handler to the form type whose identifier is given in the attribute, so both
    /// overrides below run only for that form's events.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTest")]
    class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Nothing runs unless the inherited itemChanged flag is set, so a validate event on a
        /// field the user left untouched does no work. The default-value block and the switch are
        /// separate steps. A control in validatingControls first gets its defaults and then any
        /// case of its own. The default colouring branch runs only for such controls that match no
        /// case label.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemChanged)
                {
                    if (validatingControls.Contains(itemEvent.ItemUID))
                    {
                        // The bean is a scratch copy. LoadFromForm pulls the current screen values
                        // in, and LoadToForm pushes the changed ones back. Freezing in between
                        // avoids repaints for each field, and the finally block unfreezes the form
                        // even when loading fails.
                        IQualityControlTest2 qct = UdoFactoryClass.CreateDocument() as IQualityControlTest2;
                        try
                        {
                            form.Freeze(true);
                            (qct as UIUDOBean).LoadFromForm(form);
                            // Empty inventory move and transaction type are filled with the codes
                            // "PS" and "PG". Fields that already have a value are kept.
                            if (string.IsNullOrEmpty(qct.U_InvMove))
                                qct.U_InvMove = "PS";
                            if (string.IsNullOrEmpty(qct.U_TransType))
                                qct.U_TransType = "PG";
                            (qct as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            // A load failure is shown on the status bar and registered. It is not
                            // rethrown, so the switch below still runs for the same event.
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }


                    switch (itemEvent.ItemUID)
                    {
                        case "MnfDcNTbx":
                            {
                                // A non-empty value returns from the whole method, not just this
                                // case. Only clearing the field resets the linked order.
                                if (!string.IsNullOrEmpty((form.Items.Item(itemEvent.ItemUID).Specific as EditText).Value.Trim()))
                                    return;
                                IQualityControlTest2 item = UdoFactoryClass.CreateDocument();
                                ((UIUDOBean)item).LoadFromForm(form);
                                // Clearing the field sets the order number to 0 on the bean and,
                                // after LoadToForm, also writes "0" into the TrMfDNmDs user data
                                // source, which LoadToForm does not fill.
                                item.U_MnfOrder = 0;
                                ((UIUDOBean)item).LoadToForm(form);
                                form.DataSources.UserDataSources.Item("TrMfDNmDs").Value = item.U_MnfOrder.ToString();
                                break;
                            }
                        case "TstPrNTbx":
                            {
                                IQualityControlTest2 qct = UdoFactoryClass.CreateDocument() as IQualityControlTest2;
                                try
                                {
                                    form.Freeze(true);
                                    (qct as UIUDOBean).LoadFromForm(form);
                                    // The protocol number ends up as it was read. Assigning the
                                    // empty string first means the setter sees a change when the
                                    // original value is put back.
                                    var temp = qct.U_TestProtocolNo;
                                    qct.U_TestProtocolNo = "";
                                    qct.U_TestProtocolNo = temp;
                                    // The created date is stamped with the company date only while
                                    // the document status is New. Documents past that status keep
                                    // their stored date.
                                    if (qct.U_Status == QCDocumentStatus.QCDocumentStatus_New)
                                        qct.U_Created = ConnectionHolder.GetCompanyDate();
                                    if (string.IsNullOrEmpty(qct.U_InvMove))
                                        qct.U_InvMove = "PS";
                                    if (string.IsNullOrEmpty(qct.U_TransType))
                                        qct.U_TransType = "PG";
                                    (qct as UIUDOBean).LoadToForm(form);
                                    // Both the test-property matrix and the in-process matrix are
                                    // recoloured, because a new protocol can change the lines in
                                    // either one.
                                    FormTools.SetFontColorInMatrix(form, qct, FormTools.QCMatrixKind.qcTest);
                                    FormTools.SetFontColorInMatrix(form, qct, FormTools.QCMatrixKind.qcInprocess);
                                }
                                catch (Exception ex)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                                }
                                finally
                                {
                                    form.Freeze(false);
                                }
                                break;
                            }
                        case "WhsCodTbx":
                            {
                                // The bin field is enabled according to the result of
                                // ItemUtils.CkeckBinEbabledWarehouse for the warehouse read from
                                // the form. Unlike the other cases, a failure here is not caught
                                // and goes out to the caller.
                                IQualityControlTest2 qct = UdoFactoryClass.CreateDocument("") as IQualityControlTest2;
                                (qct as UIUDOBean).LoadFromForm(form);
                                try
                                {
                                    form.Freeze(true);
                                    form.Items.Item("BinCodTbx").Enabled = ItemUtils.CkeckBinEbabledWarehouse("", qct.U_WhsCode);
                                }
                                finally
                                {
                                    form.Freeze(false);
                                }
                                break;
                            }


                        case "QctTsRMtx":
                            {
                                // Only edits to value, reference code, expression and range
                                // columns change a line's pass or fail outcome, so only those
                                // recompute the status of the row in itemEvent.Row.
                                switch (itemEvent.ColUID)
                                {
                                    case "tstValCol":
                                    case "refCodCol":
                                    case "exprCol":
                                    case "valFrmCol":
                                    case "valToCol":
                                        QualityControlTestTools.SetTestPropertiesLineResultStatus(form, itemEvent.Row);
                                        break;

                                    default:
                                        break;
                                }
                                break;
                            }
                        case "QctIPrMtx":
                            {
                                // This is the item-property counterpart of the matrix above, with
                                // its own column identifiers. The shared tstValCol identifier
                                // appears in both lists.
                                switch (itemEvent.ColUID)
                                {
                                    case "tstValCol":
                                    case "iprRfCCol":
                                    case "iprExpCol":
                                    case "iprRVFCol":
                                    case "iprRVTCol":
                                        QualityControlTestTools.SetItemPropertiesLineResultStatus(form, itemEvent.Row);
                                        break;


                                    default:
                                        break;
                                }
                                break;
                            }
                        default:
                            // Validating controls with no case of their own only recolour both
                            // matrices. Their defaults were already written before the switch.
                            if (validatingControls.Contains(itemEvent.ItemUID))
                            {
                                IQualityControlTest2 qct = UdoFactoryClass.CreateDocument() as IQualityControlTest2;
                                try
                                {
                                    form.Freeze(true);
                                    (qct as UIUDOBean).LoadFromForm(form);
                                    FormTools.SetFontColorInMatrix(form, qct, FormTools.QCMatrixKind.qcTest);
                                    FormTools.SetFontColorInMatrix(form, qct, FormTools.QCMatrixKind.qcInprocess);
                                }
                                catch (Exception ex)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                                }
                                finally
                                {
                                    form.Freeze(false);
                                }
                            }
                            break;
                    }
                }


            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged, so errors that are not caught inside reach
                // the event framework.
                throw;
            }
        }

        /// <summary>
        /// Layout runs only when the inherited restore helper allows it and reports the form as
        /// loaded. The generic resizer is applied only to a visible form, and the fixed positions
        /// below are set afterwards so they override it.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (formRestoreAdjHelper.DisableEventAfterResize || !formRestoreAdjHelper.IsFormLoaded(FormUID))
                    return;

                Form Form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(Form, ref itemEvent);

               
                if (Form.Visible)
                    formresizer.Resize(ref Form);

                // Each COM Item handle fetched here is released explicitly at the end. The outer
                // handles are released in the finally block after the form is unfrozen.
                Items items = Form.Items;
                Item item1 = items.Item("1");
                Item item2 = items.Item("2");
                Item item3 = items.Item("YoCnAlBtn");
                Item item4 = items.Item("rectangle");
                Item item5 = Form.Items.Item("QctBnMtx");
                Item item6 = Form.Items.Item("QctSnMtx");


                try
                {
                    Form.Freeze(true);

                    // The OK, Cancel and YoCnAlBtn buttons sit 23 below the rectangle's bottom.
                    // YoCnAlBtn is right-aligned to the rectangle. For example, rectangle Top 300,
                    // Height 50, Left 10, Width 600 and a button Width 80 give button Top 373 and
                    // YoCnAlBtn Left 530.
                    int num = item4.Top + item4.Height + 23;
                    item1.Top = num;
                    item2.Top = num;
                    item3.Top = num;
                    item3.Left = item4.Left + item4.Width - item3.Width;

                    Item item7 = items.Item("SmpSizLbl");
                    Item item8 = items.Item("SmpSizTbx");
                    Item item9 = items.Item("UoMLbl");
                    Item item10 = items.Item("UoMTbx");
                    Item item11 = items.Item("QctDefMtx");
                    Item item12 = items.Item("PasQtyLbl");
                    Item item13 = items.Item("PasQtyTbx");
                    Item item14 = items.Item("DefQtyLbl");
                    Item item15 = items.Item("DefQtyTbx");

                    // QctDefMtx spans from the sample size label's left edge to the sample size
                    // box's right edge.
                    item11.Width = item8.Left + item8.Width - item7.Left;

                    // temp is the vertical gap between the sample size box and the UoM box, reused
                    // as the row spacing. For example, SmpSizTbx Top 100 and Height 15 with UoMTbx
                    // Top 120 give temp 5. With UoMLbl at Top 120 and Height 15, the passed
                    // quantity row lands at 140 and the defective row at 160.
                    int temp = item10.Top - item8.Top - item8.Height;
                     
                    // The passed and defective quantity labels and boxes copy the column position
                    // and width of the sample size label and box, so the three rows line up.
                    item12.Left = item7.Left;
                    item12.Width = item7.Width;
                    item12.Top = item9.Top + item9.Height + temp;

                    item13.Left = item8.Left;
                    item13.Width = item8.Width;
                    item13.Top = item9.Top + item9.Height + temp;

                    item14.Left = item12.Left;
                    item14.Width = item12.Width;
                    item14.Top = item12.Top + item9.Height + temp;

                    item15.Left = item13.Left;
                    item15.Width = item13.Width;
                    item15.Top = item13.Top + item9.Height + temp;


                    // The QctBnMtx and QctSnMtx matrices are capped at a width of 170. Narrower
                    // widths are left as they are.
                    if (item5.Width > 170)
                    {
                        item5.Width = 170;
                    }
                    if (item6.Width > 170)
                    {
                        item6.Width = 170;
                    }

                    Memory.ReleaseComObject(item12);
                    Memory.ReleaseComObject(item13);
                    Memory.ReleaseComObject(item14);
                    Memory.ReleaseComObject(item15);

                    Memory.ReleaseComObject(item7);
                    Memory.ReleaseComObject(item8);
                    Memory.ReleaseComObject(item11);
                    Memory.ReleaseComObject(item9);
                    Memory.ReleaseComObject(item10);


                    Memory.ReleaseComObject(item5);
                    Memory.ReleaseComObject(item6);
                }

                finally
                {
                    Form.Freeze(false);
                    Memory.ReleaseComObject(item4);
                    Memory.ReleaseComObject(item3);
                    Memory.ReleaseComObject(item2);
                    Memory.ReleaseComObject(item1);
                    Memory.ReleaseComObject(items);
                }


            }
            catch (Exception)
            {
                // Any failure in the resize logic is rethrown unchanged. The inner finally has
                // already unfrozen the form and released the outer item handles by then.
                throw;
            }

        }
    }
}
