/*
 * Responds to a Choose From List selection on the quality control test pool form. Each recognised
 * list follows the same pattern: it builds an empty test pool document, copies the current form
 * values into it, overwrites the fields tied to the chosen row and clears any fields that depend
 * on them. It then writes the whole document back to the form. A form that is not in add mode is
 * switched to update mode so the change can be saved. Selections from lists this handler does not
 * recognise, and empty selections, leave the form untouched.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Generators;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool.QualityControlTestPoolCustomFormatting;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolEventHandler : ApplicationItemEvent
    {
        #region OnChooseFromListAfter

        /// <summary>
        /// Only the first selected row (index 0) is read, so extra rows from a multi-select list
        /// are ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent choose = itemEvent.CFL_Event;
                // Guards against a cancelled or empty list. Without the row count check,
                // GetValue(..., 0) would be asked for a row that does not exist.
                if (choose.SelectedObjects != null && choose.SelectedObjects.Rows.Count > 0)
                {
                    // List UIDs are matched by exact, case-sensitive string comparison. A UID that
                    // matches no branch falls through with no effect.
                    if (choose.ChooseFromListUID == "CFL_TestProtocolNo")
                    {
                        Form form = itemEvent.CurrentForm;
                        // A new document is created for every selection and holds no state between
                        // events. The form is the only place the values survive. If the factory
                        // result does not implement the interface, the `as` cast gives null and
                        // the next call throws into the catch below.
                        IQualityControlTestPool qualityControlTestPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        // The document is loaded from the form before any field is set, so that
                        // the later LoadToForm writes back every other value unchanged rather than
                        // blanking it.
                        qualityControlTestPool.LoadFromForm(form);

                        qualityControlTestPool.U_TestProtocolNo =
                            choose.SelectedObjects.GetValue("U_TestPrclCode", 0);
                        // Defaults are applied only to empty fields, so picking a protocol on an
                        // existing record never overwrites its status. The creation date is
                        // stamped only together with the first status, taken from the company date
                        // rather than the local clock.
                        if (string.IsNullOrEmpty(qualityControlTestPool.U_Status))
                        {
                            qualityControlTestPool.U_Status = "CR";
                            qualityControlTestPool.U_Created = ConnectionHolder.GetCompanyDate();
                        }
                        // Test status and transaction type each default on their own, so a record
                        // that already has one of them keeps it while the other is filled in.
                        if (string.IsNullOrEmpty(qualityControlTestPool.U_TestStatus))
                            qualityControlTestPool.U_TestStatus = "TD";
                        if (string.IsNullOrEmpty(qualityControlTestPool.U_TransType))
                            qualityControlTestPool.U_TransType = "PG";

                        // Writing back must come before the two calls below. They read the form,
                        // which has to hold the new protocol and the "PG" default first.
                        qualityControlTestPool.LoadToForm(form);

                        // Runs the same follow-up as a user change of the transaction type combo,
                        // here with true as the second argument. It is called after the defaults
                        // above have reached the form.
                        TransactionTypeComboBoxSelectedAfter(form, true);

                        // Receives the in-memory document as well as the form, so control states
                        // follow the values just written.
                        FormTools.SetControlsOnQCTestPoolForm(form, qualityControlTestPool);

                        // Add mode is kept so a new record stays unsaved. Any other mode becomes
                        // update mode, which lets the edited values be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_ItemCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        // Only the item code changes here. No dependent field is cleared for a new
                        // item.
                        qualityControlTestolPool.U_ItemCode = choose.SelectedObjects.GetValue("ItemCode", 0);
                        qualityControlTestolPool.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_WarehouseCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        qualityControlTestolPool.U_WhsCode = choose.SelectedObjects.GetValue("WhsCode", 0);
                        // A bin that does not exist in the newly chosen warehouse is cleared. This
                        // keeps a warehouse/bin pair from pointing at two different warehouses. A
                        // bin that does exist there is kept.
                        if (!ItemUtils.BinLocationExists(string.Empty, qualityControlTestolPool.U_WhsCode,
                            qualityControlTestolPool.U_BinCode))
                            qualityControlTestolPool.U_BinCode = string.Empty;
                        qualityControlTestolPool.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_BinCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        // The bin list supplies only the code. The warehouse is not changed or
                        // checked here.
                        qualityControlTestolPool.U_BinCode = choose.SelectedObjects.GetValue("BinCode", 0);
                        qualityControlTestolPool.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_ComplaintNo")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        // Four values are taken from the complaint row. DocEntry is the internal
                        // key, while DocNum and the series are for display. U_ComplaintNo is also
                        // copied into its display field as text.
                        qualityControlTestolPool.U_ComplaintNo = choose.SelectedObjects.GetValue("U_ComplaintNo", 0);
                        qualityControlTestolPool.DS_ComplaintDocEntry = choose.SelectedObjects.GetValue("DocEntry", 0);
                        qualityControlTestolPool.DS_ComplaintDocNo = choose.SelectedObjects.GetValue("DocNum", 0).ToString();

                        // The Series value from the row is turned into a series name with
                        // GetSeriesName, scoped to the "DORBEFEN_Complaint" object type.
                        qualityControlTestolPool.DS_ComplaintSeries = GetSeriesName(choose.SelectedObjects.GetValue("Series", 0), "DORBEFEN_Complaint");
                        qualityControlTestolPool.DS_ComplaintNo = qualityControlTestolPool.U_ComplaintNo.ToString();
                        qualityControlTestolPool.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_ProjectCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        qualityControlTestolPool.U_PrjCode = choose.SelectedObjects.GetValue("PrjCode", 0);
                        qualityControlTestolPool.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_InspectorCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        // The inspector is kept twice: U_InsCode from the row, and the row's table
                        // Code in a separate field.
                        qualityControlTestolPool.U_InsCode = choose.SelectedObjects.GetValue("U_InsCode", 0);
                        qualityControlTestolPool.DS_InspectorTableCode = choose.SelectedObjects.GetValue("Code", 0);
                        qualityControlTestolPool.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_BusinessPartnerCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        // Changing the business partner resets the manufacturing order number and
                        // operation fields to zero or empty. This stops the form from keeping an
                        // order picked for the previous partner.
                        qualityControlTestolPool.U_BpCode = choose.SelectedObjects.GetValue("CardCode", 0);
                        qualityControlTestolPool.U_MnfOrder = 0;
                        qualityControlTestolPool.U_MnfOprCode = string.Empty;
                        qualityControlTestolPool.DS_ManufacturingDocNum = string.Empty;
                        qualityControlTestolPool.DS_ManufacturingOperationName = string.Empty;
                        qualityControlTestolPool.DS_ManufacturingOperationStatus = string.Empty;
                        qualityControlTestolPool.DS_ManufacturingOperationTableCode = string.Empty;
                        qualityControlTestolPool.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_ManOrderDocNum")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        // The order's DocEntry is stored in U_MnfOrder as the key. DocNum and the
                        // series name, scoped to "DORBEFEN_ManufacOrd", go to display fields.
                        qualityControlTestolPool.U_MnfOrder = choose.SelectedObjects.GetValue("DocEntry", 0);
                        qualityControlTestolPool.DS_ManufacturingDocNum = choose.SelectedObjects.GetValue("DocNum", 0).ToString();
                        qualityControlTestolPool.DS_ManufacturingSeries =
                            GetSeriesName(choose.SelectedObjects.GetValue("Series", 0), "DORBEFEN_ManufacOrd");
                        // The operation is cleared only when the event reports the item as
                        // changed. Batch and lot are always cleared, since they belong to the
                        // previous order.
                        if (itemEvent.ItemChanged)
                            qualityControlTestolPool.U_MnfOprCode = string.Empty;
                        qualityControlTestolPool.U_BatchNumber = string.Empty;
                        qualityControlTestolPool.U_LotNumber = string.Empty;
                        qualityControlTestolPool.LoadToForm(form);

                        // The batch and lot combo boxes are rebuilt after LoadToForm, so they
                        // reflect the order now on the form.
                        QualityControlTestPoolTools.RefreshDocumentBatchLotComboBoxes(form);
                        // Control states are reapplied only when parameters come from the quality
                        // plan. Otherwise the current control layout is left as it is.
                        if (qualityControlTestolPool.U_ParamsFromQPlan == YesNoType.Yes)
                        {
                            FormTools.SetControlsOnQCTestPoolForm(form, qualityControlTestolPool);
                        }

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_GoodsReceiptPO" ||
                             choose.ChooseFromListUID == "CFL_GoodsReceipt" ||
                             choose.ChooseFromListUID == "CFL_PickReceipt" ||
                             choose.ChooseFromListUID == "CFL_PurchaseOrder" ||
                             choose.ChooseFromListUID == "CFL_APInvoice" ||
                             choose.ChooseFromListUID == "CFL_SalesOrder" ||
                             choose.ChooseFromListUID == "CFL_Delivery" ||
                             choose.ChooseFromListUID == "CFL_ARInvoice" || 
                             choose.ChooseFromListUID == "CFL_StockTransfer")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        qualityControlTestolPool.U_MnfOrder = choose.SelectedObjects.GetValue("DocEntry", 0);
                        qualityControlTestolPool.DS_ManufacturingDocNum = choose.SelectedObjects.GetValue("DocNum", 0).ToString();
                        // The series object type is not fixed here. It comes from the document
                        // properties linked to the record's current U_TransType. So the
                        // transaction type on the form has to correspond to the list the user
                        // picked from, or the series is resolved against a different object type.
                        qualityControlTestolPool.DS_ManufacturingSeries =
                            GetSeriesName(choose.SelectedObjects.GetValue("Series", 0), QCTestDocumentsGenerator.GetDocumentPropertiesByTransactionType(qualityControlTestolPool.U_TransType).DocumentType);
                        qualityControlTestolPool.U_MnfOprCode = string.Empty;
                        if (itemEvent.ItemChanged)
                            qualityControlTestolPool.U_MnfOprCode = string.Empty;
                        // Batch and lot are cleared for the same reason as for manufacturing
                        // orders: they were tied to the previously chosen document.
                        qualityControlTestolPool.U_BatchNumber = string.Empty;
                        qualityControlTestolPool.U_LotNumber = string.Empty;
                        qualityControlTestolPool.LoadToForm(form);
                        
                        // The combos are refreshed from the form, so this call must stay after
                        // LoadToForm.
                        QualityControlTestPoolTools.RefreshDocumentBatchLotComboBoxes(form);

                        if (qualityControlTestolPool.U_ParamsFromQPlan == YesNoType.Yes)
                        {
                            FormTools.SetControlsOnQCTestPoolForm(form, qualityControlTestolPool);
                        }

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (choose.ChooseFromListUID == "CFL_MnfOper")
                    {
                        Form form = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityControlTestolPool =
                            (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_QCPool) as
                                IQualityControlTestPool);
                        qualityControlTestolPool.LoadFromForm(form);

                        // The operation code is read from the row. The name shown is looked up
                        // separately by that code through Technology.GetOperationName, not taken
                        // from the list row.
                        qualityControlTestolPool.U_MnfOprCode = choose.SelectedObjects.GetValue("U_OprCode", 0);

                        qualityControlTestolPool.DS_ManufacturingOperationName = Technology.GetOperationName(string.Empty,
                            choose.SelectedObjects.GetValue("U_OprCode", 0));
                        qualityControlTestolPool.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the branches above, including a null document or a missing
                // column, is reported through ExceptionHandler.RegisterError and not rethrown. In
                // that case the form keeps whatever was written before the failure.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        #endregion
    }
}
