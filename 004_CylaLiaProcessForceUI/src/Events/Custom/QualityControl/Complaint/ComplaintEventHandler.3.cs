/*
 * Prepares the choose-from-list lookups on the complaint form before they open. For each list id,
 * it either narrows the standard list with conditions built from the current form, or cancels the
 * standard list and opens the shared DataSelector form with its own query, title and column
 * captions. The checks and queries read the complaint document loaded fresh from the form each
 * time. When DataSelector is used, the field dataSelectorType is set to record which kind of
 * choice is pending. Any exception that escapes a branch is passed to
 * ExceptionHandler.RegisterError instead of reaching the UI.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.General;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.Custom.ControlsEvents;
    using CylaLia.Core.UI.Events.Custom.Tools;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Logistics.QCO;
    using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
    using SAPbouiCOM;
    using System;
    using System.Runtime.InteropServices;

    [EnableEvent("DORBEFEN_Complaint")]
    partial class ComplaintEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before a choose-from-list opens and branches on the list's UID; a UID matched by no
        /// branch leaves the event untouched.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;

                // Revision codes are not picked from the standard list but from DataSelector,
                // filtered by the item currently on the complaint.
                if (oCFLEvento.ChooseFromListUID == "CFL_TrsRevCode") // Revision Code
                {
                    Form form = itemEvent.CurrentForm;

                    // A new complaint document is filled from the form so the item code, document
                    // number and transaction type reflect what the user has typed, even if it is
                    // not yet saved.
                    IComplaint formUdo = (IComplaint)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OCPL);
                    ((formUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);

                    DataSelectorForm.FormUid = FormUID;
                    // Picks bracket quoting and N'' literals for SQL Server and double-quoted
                    // identifiers for the other database type. Both use {0} twice, so one escaped
                    // item code filters both the revision rows and the parent header codes.
                    DataSelectorForm.DataTable = string.Format((ConnectionHolder.DbType == DatabaseType.dt_MSSQL) ? "SELECT U_Code, U_Description, U_Status, U_ValidFrom, U_ValidTo FROM [@DORBEFEN_IDT1] WHERE U_ParentItemCode = N'{0}' AND Code IN (SELECT Code FROM [@DORBEFEN_OIDT] WHERE U_ItemCode = N'{0}')" : "SELECT \"U_Code\", \"U_Description\", \"U_Status\", \"U_ValidFrom\", \"U_ValidTo\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = n'{0}' AND \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = n'{0}')", EscapeSqlValue(formUdo.U_ItemCode));
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelectorTitle");
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_CodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_DescriptionColumn"), Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_StatusColumn"), Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidFromColumn"), Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidToColumn") };
                    // DataSelectorForm is configured through static members, so FormUid,
                    // DataTable, Title and GridCaptions must be assigned before LoadForm reads
                    // them.
                    FormDispatcher.Dispatch("DataSelector").LoadForm();

                    dataSelectorType = "revision";

                    // Cancels the standard list so only the DataSelector window appears.
                    SetBubbleEvent(false);
                }
                else if (oCFLEvento.ChooseFromListUID == "CFL_HdrBpCode") // Business partner list
                {
                    Form form = itemEvent.CurrentForm;
                    // The business partner and contact lists stay as standard lists, with
                    // conditions rebuilt from the form on every opening.
                    form.ChooseFromLists.Item("CFL_HdrBpCode").SetConditions(GetBpCodeConditions(form));
                }
                else if (oCFLEvento.ChooseFromListUID == "CFL_HdrBpContactCode")
                {
                    Form form = itemEvent.CurrentForm;
                    form.ChooseFromLists.Item("CFL_HdrBpContactCode").SetConditions(GetContactPersonConditions(form));
                }
                else if (oCFLEvento.ChooseFromListUID == "CFL_TrsBatch") // Batch number list
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IComplaint formUdo = (IComplaint)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OCPL);
                        ((formUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                        // Batches apply only to batch-managed items, so an item whose manage type
                        // is "S" or "N" is rejected here. This manage-type check runs before the
                        // empty item code check below.
                        if ((ItemUtils.GetItemManageType("", formUdo.U_ItemCode) == "S") || (ItemUtils.GetItemManageType("", formUdo.U_ItemCode) == "N"))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_NoBatchesForSerialNoManagedItem");
                            SetBubbleEvent(false);
                            return;
                        }
                        if (string.IsNullOrEmpty(formUdo.U_ItemCode))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCodeCannotBeEmpty");
                            SetBubbleEvent(false);
                            return;
                        }
                        // The document number must convert to a positive integer. A value of 0 or
                        // below, or one that cannot be converted and throws, shows the same
                        // message and cancels the list.
                        try
                        {
                            if (Convert.ToInt32(formUdo.U_DocNo) <= 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_Complaint_DocNoIsNotDefined");
                                SetBubbleEvent(false);
                                return;
                            }
                        }
                        catch (Exception) { StatusBarTools.DisplayMessage("DORBEFEN_Complaint_DocNoIsNotDefined"); SetBubbleEvent(false); return; }

                        if (string.IsNullOrEmpty(formUdo.U_TransType))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_TransTypeIsNotDefined");
                            SetBubbleEvent(false);
                            return;
                        }
                        // Transaction type "PP" is rejected for batch lookup, with its own
                        // message.
                        if (formUdo.U_TransType == "PP")
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_NoBatchesForPurchaseOrder");
                            SetBubbleEvent(false);
                            return;
                        }
                        ChooseFromList cfl = form.ChooseFromLists.Item(oCFLEvento.ChooseFromListUID);
                        // A newly created Conditions object, built from its COM class id, is set
                        // first, and then the conditions computed for this item, document and
                        // transaction type are set.
                        cfl.SetConditions((Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B"))));
                        cfl.SetConditions(GetBatchCflConditions(form, formUdo.U_ItemCode, Convert.ToInt32(formUdo.U_DocNo), formUdo.U_TransType));
                    }
                    catch (Exception exception) { ExceptionHandler.RegisterError(exception.Message, true, exception); }
                }
                else if (oCFLEvento.ChooseFromListUID == "CFL_TrsSerialNo" || oCFLEvento.ChooseFromListUID == "CFL_SerialBI" || oCFLEvento.ChooseFromListUID == "CFL_SerialIS" || oCFLEvento.ChooseFromListUID == "CFL_SerialSS")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IComplaint formUdo = (IComplaint)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OCPL);
                        ((formUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                        // The mirror of the batch checks: items with manage type "B" or "N" cannot
                        // take a serial number. The same rules then apply to item code, document
                        // number and transaction type "PP".
                        if ((ItemUtils.GetItemManageType("", formUdo.U_ItemCode) == "B") || (ItemUtils.GetItemManageType("", formUdo.U_ItemCode) == "N"))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_NoSerialsForBatchManagedItem");
                            SetBubbleEvent(false);
                            return;
                        }
                        if (string.IsNullOrEmpty(formUdo.U_ItemCode))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCodeCannotBeEmpty");
                            SetBubbleEvent(false);
                            return;
                        }
                        try
                        {
                            if (Convert.ToInt32(formUdo.U_DocNo) <= 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_Complaint_DocNoIsNotDefined");
                                SetBubbleEvent(false);
                                return;
                            }
                        }
                        catch (Exception) { StatusBarTools.DisplayMessage("DORBEFEN_Complaint_DocNoIsNotDefined"); SetBubbleEvent(false); return; }
                        if (string.IsNullOrEmpty(formUdo.U_TransType))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_TransTypeIsNotDefined");
                            SetBubbleEvent(false);
                            return;
                        }
                        if (formUdo.U_TransType == "PP")
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_NoSerialsForPurchaseOrder");
                            SetBubbleEvent(false);
                            return;
                        }
                        ChooseFromList cfl = form.ChooseFromLists.Item(oCFLEvento.ChooseFromListUID);
                        // Same two-step condition setup as the batch list, on whichever of the
                        // four serial lists raised the event.
                        cfl.SetConditions((Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B"))));
                        cfl.SetConditions(GetSerialNoCflConditions(form, formUdo.U_ItemCode, Convert.ToInt32(formUdo.U_DocNo), formUdo.U_TransType));

                    }
                    catch (Exception exception) { ExceptionHandler.RegisterError(exception.Message, true, exception); }
                }
                else if (oCFLEvento.ChooseFromListUID == "CFL_TrsDocNo" || oCFLEvento.ChooseFromListUID == "CFL_PurchasingGoodsReceiptPo" || oCFLEvento.ChooseFromListUID == "CFL_PurchasingPurchaseOrder"
                || oCFLEvento.ChooseFromListUID == "CFL_PurchasingApInvoice" || oCFLEvento.ChooseFromListUID == "CFL_PurchasingGoodsReturn" || oCFLEvento.ChooseFromListUID == "CFL_SalesSalesOrder"
                || oCFLEvento.ChooseFromListUID == "CFL_SalesDelivery" || oCFLEvento.ChooseFromListUID == "CFL_SalesArInvoice" || oCFLEvento.ChooseFromListUID == "CFL_SalesReturn"
                || oCFLEvento.ChooseFromListUID == "CFL_ManufacturingOrder" || oCFLEvento.ChooseFromListUID == "CFL_PurchasingGoodsReceipt")
                {
                    Form form = itemEvent.CurrentForm;

                    IComplaint formUdo = (IComplaint)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OCPL);
                    ((formUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);

                    // Types "MN" and "MO" need no business partner. For example, "SD" checks
                    // U_BpCode, U_ItemCode and U_TransType, while "MO" checks only the last two.
                    string[] requiredfields = ((formUdo.U_TransType == "MN" || formUdo.U_TransType == "MO") ? new string[2] { "U_ItemCode", "U_TransType" } : new string[3] { "U_BpCode", "U_ItemCode", "U_TransType" });
                    var result = UITools.GetDBDataSourcesValue(itemEvent.CurrentForm, "@DORBEFEN_OCPL", requiredfields);
                    // Any required value found empty in the data source stops the lookup with an
                    // error message.
                    if (result.Find(s => string.IsNullOrEmpty(s)) != null)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ComplaintCflReqFieldsMissing");
                        SetBubbleEvent(false);
                        return;
                    }

                    EditText documentTbx = form.Items.Item("DocNoTbx").Specific as EditText;

                    // Each transaction type rebinds the document box to its own list, keyed by
                    // DocEntry. A type not listed here leaves the box's current list binding as it
                    // is.
                    switch (formUdo.U_TransType)
                    {
                        case "PG":
                            documentTbx.ChooseFromListUID = "CFL_PurchasingGoodsReceiptPo";
                            documentTbx.ChooseFromListAlias = "DocEntry";
                            break;
                        case "PP":
                            documentTbx.ChooseFromListUID = "CFL_PurchasingPurchaseOrder";
                            documentTbx.ChooseFromListAlias = "DocEntry";
                            break;
                        case "PI":
                            documentTbx.ChooseFromListUID = "CFL_PurchasingApInvoice";
                            documentTbx.ChooseFromListAlias = "DocEntry";
                            break;
                        case "PR":
                            documentTbx.ChooseFromListUID = "CFL_PurchasingGoodsReturn";
                            documentTbx.ChooseFromListAlias = "DocEntry";
                            break;
                        case "SS":
                            documentTbx.ChooseFromListUID = "CFL_SalesSalesOrder";
                            documentTbx.ChooseFromListAlias = "DocEntry";
                            break;
                        case "SD":
                            documentTbx.ChooseFromListUID = "CFL_SalesDelivery";
                            documentTbx.ChooseFromListAlias = "DocEntry";
                            break;
                        case "SI":
                            documentTbx.ChooseFromListUID = "CFL_SalesArInvoice";
                            documentTbx.ChooseFromListAlias = "DocEntry";
                            break;
                        case "SR":
                            documentTbx.ChooseFromListUID = "CFL_SalesReturn";
                            documentTbx.ChooseFromListAlias = "DocEntry";
                            break;
                        case "MN":
                        case "MO":
                            documentTbx.ChooseFromListUID = "CFL_ManufacturingOrder";
                            documentTbx.ChooseFromListAlias = "DocEntry";
                            break;
                        // Goods receipts are listed through DataSelector, filtered by the
                        // complaint's item and revision. The item code and revision are escaped
                        // and placed inside single quotes.
                        case "GR":
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = "SELECT T1.\"DocEntry\", T1.\"DocNum\", T0.\"Dscription\", T0.\"U_Revision\" FROM \"IGN1\" T0 INNER JOIN \"OIGN\" T1 on T0.\"DocEntry\" = T1.\"DocEntry\" WHERE T0.\"ItemCode\" = '" + EscapeSqlValue(formUdo.U_ItemCode) + "' AND T0.\"U_Revision\" = '" + EscapeSqlValue(formUdo.U_RevCode) + "'";
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfGoodsReceipts");
                            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_DOC_ENTRY_FIELD"), Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_DOC_NO_FIELD"), Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ItemName"), Translation.GetTranslatedMessage("DORBEFEN_TranslRevision") };
                            // DocEntry is loaded but hidden, while DocNum, description and
                            // revision are shown.
                            DataSelectorForm.GridVisibles = new bool[] { false, true, true, true };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();

                            dataSelectorType = "CFL_PurchasingGoodsReceipt";

                            SetBubbleEvent(false);
                            // After this break, the code below still applies conditions to the
                            // list the document box is bound to.
                            break;
                    }

                    // The list is looked up by the UID now bound to the document box, which may
                    // differ from the UID that raised the event.
                    ChooseFromList cfl = form.ChooseFromLists.Item(documentTbx.ChooseFromListUID);
                    cfl.SetConditions((Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B"))));
                    cfl.SetConditions(GetDocumentNoCflConditions(form));
                }
                else if (oCFLEvento.ChooseFromListUID == "CFL_TrsRsnCode")
                {
                    Form form = itemEvent.CurrentForm;
                    // Reason codes use a standard list with conditions built from the form.
                    form.ChooseFromLists.Item("CFL_TrsRsnCode").SetConditions(GetReasonCodeConditions(form));
                }
                else if (oCFLEvento.ChooseFromListUID == "CFL_Originator" || oCFLEvento.ChooseFromListUID == "CFL_Owner")
                {
                    Form form = itemEvent.CurrentForm;

                    DataSelectorForm.FormUid = FormUID;
                    string query = string.Empty;
                    // HANA joins strings with || and SQL Server with +. The {0} in each LIKE
                    // pattern takes the text typed in the box, so typing "Sm" matches employees
                    // whose "first last" or "last first" name starts with "Sm".
                    if (ConnectionHolder.DbType == DatabaseType.dt_HANADB)
                    {
                        query = "SELECT \"firstName\",  \"lastName\", \"empID\"" +
                                "FROM \"OHEM\" WHERE (\"firstName\" || ' ' || \"lastName\") like '{0}%' OR (\"lastName\" || ' ' || \"firstName\") like '{0}%'";
                    }
                    else
                    {
                        query = "SELECT \"firstName\",  \"lastName\", \"empID\"" +
                               "FROM \"OHEM\" WHERE (\"firstName\" + ' ' + \"lastName\") like '{0}%' OR (\"lastName\" + ' ' + \"firstName\") like '{0}%'";
                    }
                    // Originator and owner share the query; only the source textbox differs,
                    // OrgTbx or OwnTbx.
                    if (oCFLEvento.ChooseFromListUID == "CFL_Originator")
                    {
                        string value = ((form.Items.Item("OrgTbx").Specific as EditText).Value);
                        // Both {0} placeholders receive the same escaped text. A null value gives
                        // an empty prefix, which turns each LIKE into a match on '%'.
                        query = string.Format(query, EscapeSqlValue(value));
                    }
                    else
                    {
                        string value = ((form.Items.Item("OwnTbx").Specific as EditText).Value);
                        query = string.Format(query, EscapeSqlValue(value));
                    }
                    DataSelectorForm.DataTable = query;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfEmployees");
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_FirstName"), Translation.GetTranslatedMessage("DORBEFEN_LastName"), Translation.GetTranslatedMessage("DORBEFEN_EmployeeNumber") };
                    // Only one employee may be picked.
                    DataSelectorForm.MultipleSelection = false;
                    FormDispatcher.Dispatch("DataSelector").LoadForm();
                    // The list UID itself is stored, so the pending choice tells originator apart
                    // from owner.
                    dataSelectorType = oCFLEvento.ChooseFromListUID;
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception) { ExceptionHandler.RegisterError(exception.Message, true, exception); }
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal, for example
        /// "O'Brien" becomes "O''Brien". Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }

}
