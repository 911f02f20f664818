/*
 * Handles item events for the complaint form bound by the EnableEvent attribute. The constructor
 * sets the form's size, the controls to validate and the resize setup. The pressed and
 * double-click handlers run before the application's own handling, and calling
 * SetBubbleEvent(false) stops the application from also processing the event. Attachment matrix
 * clicks and buttons go to shared attachment helpers tied to the complaint object type. Each link
 * button builds a complaint from the current form's values and opens the related item, employee or
 * source document form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Complaint;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    internal class ComplaintEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the state the base class works from: the default and current sizes both start at
        /// 750 by 490, and the resize list is created just before InitializeFormResizeInfo is
        /// called.
        /// </summary>
        public ComplaintEventHandler()
        {
            this.isInitResizing = true;
            this.defaultFormHeight = 490;
            this.defaultFormWidth = 750;

            this.currentFormHeight = 490;
            this.currentFormWidth = 750;

            this.dataSelectorType = "";
            this.validatingControls = new List<string>();

            // These item UIDs name the fields whose values are checked: two header text boxes, the
            // status combo, the item code box and all four matrices.
            this.validatingControls.Add("CplNoTbx");
            this.validatingControls.Add("BpCodTbx");
            this.validatingControls.Add("StatusCmb");
            this.validatingControls.Add("ItmCodTbx");
            this.validatingControls.Add("cplRsnMtx");
            this.validatingControls.Add("cplBnMtx");
            this.validatingControls.Add("cplSnMtx");
            this.validatingControls.Add("cplAttMtx");

            this.controlsToResize = new List<IItemResizeInfo>();
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Dispatches on the pressed item's UID. Every branch except the attachment matrix returns
        /// once handled, so at most one branch acts per event.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cplAttMtx")
            {
                // Clicks on either path column are cancelled so the application does not act on
                // that cell. Clicks on other columns bubble normally.
                if (Helpers.Attachments.AttachmentsMatrixPathColumnsClicked("cplAttMtx", new List<string> { "attPthCol", "fpathCol" }, itemEvent))
                {
                    base.SetBubbleEvent(false);
                }
            }

            // The three attachment buttons act on the fpathCol column of cplAttMtx and return
            // without cancelling bubbling, so the default button handling still runs.
            if (itemEvent.ItemUID == "attBrwBtn")
            {
                Helpers.Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm, "cplAttMtx", "fpathCol", ObjectTypes.DORBEFEN_TComplaint);
                return;
            }

            if (itemEvent.ItemUID == "attDspBtn")
            {
                Helpers.Attachments.DisplayAttachmentFile(itemEvent.CurrentForm, "cplAttMtx", "fpathCol", ObjectTypes.DORBEFEN_TComplaint);
                return;
            }

            if (itemEvent.ItemUID == "attDelBtn")
            {
                Helpers.Attachments.DeleteAttachmentFile(itemEvent.CurrentForm, "cplAttMtx", ObjectTypes.DORBEFEN_TComplaint);
                return;
            }

            if (itemEvent.ItemUID == "RevLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The complaint is filled from the form's current values, so the link follows
                    // what is on screen.
                    IComplaint complaint = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TComplaint);
                    (complaint as UIUDOBean).LoadFromForm(form);
                    // Bubbling is cancelled before the lookup, so the default link action is
                    // suppressed even when no item is found. If loading throws, bubbling stays on
                    // and the error is registered instead.
                    base.SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(complaint.U_ItemCode))
                    {
                        IItemDetails item = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TItem);
                        // This needs both a successful lookup and a non-empty Code. The form then
                        // opens by the item record's Code, not by the item code shown on the
                        // complaint.
                        if (item.GetByItemCode(complaint.U_ItemCode) && !string.IsNullOrEmpty(item.Code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_1", item.Code, ObjectTypes.DORBEFEN_TItem, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form COM reference is released on every path, including after a
                    // registered error.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
                return;
            }

            if (itemEvent.ItemUID == "OrgLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    IComplaint complaint = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TComplaint);
                    (complaint as UIUDOBean).LoadFromForm(form);
                    base.SetBubbleEvent(false);
                    // A value of zero or less opens nothing, yet bubbling has already been
                    // cancelled above.
                    if (complaint.U_Originator > 0)
                    {
                        // The employee number becomes the key string, e.g. 12 is passed as "12".
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_EmployeesInfo, "", complaint.U_Originator.ToString());
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
                return;
            }

            if (itemEvent.ItemUID == "OwnLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    IComplaint complaint = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TComplaint);
                    (complaint as UIUDOBean).LoadFromForm(form);
                    base.SetBubbleEvent(false);
                    // Same rule as the originator link: a positive owner number opens the employee
                    // form, and anything else opens nothing.
                    if (complaint.U_Owner > 0)
                    {
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_EmployeesInfo, "", complaint.U_Owner.ToString());
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
                return;
            }

            if (itemEvent.ItemUID == "DocNoLnk")
            {
                Form form = itemEvent.CurrentForm;
                LinkedButton item = form.Items.Item("DocNoLnk").Specific as LinkedButton;
                // Unlike the other links this branch has no catch, so an exception from loading or
                // from the number conversion reaches the caller after the finally block releases
                // both COM references.
                try
                {
                    IComplaint complaint = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TComplaint);
                    (complaint as UIUDOBean).LoadFromForm(form);

                    // Bubbling is cancelled only for a positive document number. For an empty
                    // value or "0", nothing opens and the event goes on to the default link
                    // action. The switch passes U_DocNo on unchanged as the key string.
                    if (!string.IsNullOrEmpty(complaint.U_DocNo) && Convert.ToInt32(complaint.U_DocNo) > 0)
                    {
                        // The transaction type selects which document form opens. "PR" opens the
                        // goods returns form, "SR" the returns form, and "MN" and "MO" both open the
                        // production order form. An unlisted code opens nothing, yet bubbling is
                        // still cancelled below.
                        switch (complaint.U_TransType)
                        {
                            case "PG":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_GoodsReceiptPO, "", complaint.U_DocNo);
                                break;
                            case "PP":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, "", complaint.U_DocNo);
                                break;
                            case "PI":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_PurchaseInvoice, "", complaint.U_DocNo);
                                break;
                            case "PR":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_GoodsReturns, "", complaint.U_DocNo);
                                break;
                            case "SS":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Order, "", complaint.U_DocNo);
                                break;
                            case "SD":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_DeliveryNotes, "", complaint.U_DocNo);
                                break;
                            case "SI":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Invoice, "", complaint.U_DocNo);
                                break;
                            case "SR":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_DeliveryNotesReturns, "", complaint.U_DocNo);
                                break;
                            case "MN":
                            case "MO":
                                // Production orders open through FormOpener with the custom
                                // production order object type rather than a built-in form enum.
                                FormOpener.OpenDocumentForm("DORBEFEN_6", complaint.U_DocNo, ObjectTypes.DORBEFEN_TProductionOrder);
                                break;
                            case "GR":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_GoodsReceipt, "", complaint.U_DocNo);
                                break;
                        }
                        base.SetBubbleEvent(false);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
                return;
            }
        }

        /// <summary>
        /// Passes double-clicks on the attachment matrix to the helper, along with the path column
        /// and the listed columns. The helper reports whether it showed a file dialog and whether
        /// the default change must be blocked.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cplAttMtx")
            {
                Helpers.Attachments.AttachmentsMatrixOnDoubleClickBefore("cplAttMtx", "fpathCol",
                    new List<string> { "attPthCol", "attFNmCol", "attADtCol" },
                    ObjectTypes.DORBEFEN_TComplaint, itemEvent, out bool isFileDialogDisplayed, out bool disableCLFLchange);

                // This overwrites the flag with the helper's latest answer on every double-click
                // on the matrix.
                ComplaintForm.IsFileDialogDisplayed = isFileDialogDisplayed;

                // When the helper asks to block the change, bubbling is cancelled so the
                // application does not run its own double-click handling for that cell.
                if (disableCLFLchange)
                {
                    base.SetBubbleEvent(false);
                }
            }
        }
    }
}
