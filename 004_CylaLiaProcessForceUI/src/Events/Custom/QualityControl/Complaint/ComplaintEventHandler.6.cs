/*
 * Handles the moment after a user confirms a choice-from-list selection on the complaint form,
 * copying the chosen values into the complaint document and back onto the form. Each branch,
 * picked by the list's UID, runs the same round trip: the factory makes a blank complaint bean,
 * LoadFromForm fills it from the current form, the selected values are set on it, and LoadToForm
 * writes it back. Outside add mode the form is then put into update mode so the change counts as
 * an edit. Any exception in the handler goes to ExceptionHandler.RegisterError instead of reaching
 * the caller.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using NLog;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    /// <summary>
    /// The EnableEvent attribute carries the string key this handler is registered under. The
    /// handler does its work in the override of the ApplicationItemEvent method below.
    /// </summary>
    [EnableEvent("DORBEFEN_Complaint")]
    class ComplaintEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the list closes with a selection. It compares ChooseFromListUID against fixed
        /// names, and a UID that matches none of the branches leaves the form untouched.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // A cancelled or empty selection leaves SelectedObjects null or with zero rows, so
                // nothing is read or changed.
                if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_HdrBpCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        // The as cast gives null if the factory returns some other type. The
                        // following cast to UIUDOBean would then throw a NullReferenceException,
                        // which the catch below handles.
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        // Header fields read only row 0 of the selection, so if several rows come
                        // back, only the first is used.
                        myDocument.U_BpCode = oCFLEvento.SelectedObjects.GetValue("CardCode", 0);
                        myDocument.DS_BpName = oCFLEvento.SelectedObjects.GetValue("CardName", 0);
                        // Series defaults are reapplied after the partner change and before the
                        // bean is written back. The item, reason, batch, serial, document and
                        // action branches don't make this call.
                        myDocument.SetDefaultSeries();
                        (myDocument as UIUDOBean).LoadToForm(form);
                        // A form already in add mode stays there. A form showing a saved
                        // complaint, for example in OK mode, becomes update mode, so the edited
                        // values can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_HdrBpContactCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        // The contact code comes from the CntctCode column and the contact's name
                        // from the Name column.
                        myDocument.U_BpContactCode = oCFLEvento.SelectedObjects.GetValue("CntctCode", 0);
                        myDocument.U_ConPerNam = oCFLEvento.SelectedObjects.GetValue("Name", 0);
                        myDocument.SetDefaultSeries();
                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_HdrWhsCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        // This header warehouse is separate from the action warehouse that
                        // CFL_ActWhsCode sets further down.
                        myDocument.U_WhsCode = oCFLEvento.SelectedObjects.GetValue("WhsCode", 0);
                        myDocument.SetDefaultSeries();
                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_HdrPrjCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        // Only the project code is copied; unlike the partner branch, no display
                        // name is set.
                        myDocument.U_PrjCode = oCFLEvento.SelectedObjects.GetValue("PrjCode", 0);
                        myDocument.SetDefaultSeries();
                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_TrsItemCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        // Sets the item code and its display name. The displayed and stored source
                        // document numbers are then both blanked, because they may refer to the
                        // previous item.
                        myDocument.U_ItemCode = oCFLEvento.SelectedObjects.GetValue("ItemCode", 0);
                        myDocument.DS_ItemName = oCFLEvento.SelectedObjects.GetValue("ItemName", 0);
                        // Picking a new item clears the displayed source document number. U_DocNo
                        // itself is reset here as well.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("DocNumDs").Value = "";
                        myDocument.U_DocNo = "";
                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_TrsRsnCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);

                        myDocument.Reasons.SetCurrentLine(itemEvent.Row - 1);
                        myDocument.Reasons.U_RsnCode = oCFLEvento.SelectedObjects.GetValue("U_RsnCode", 0);
                        // Two codes are kept for a reason line: U_RsnCode from the selection, and
                        // the reason table's own Code in DS_ReasonTableCode.
                        myDocument.Reasons.DS_ReasonTableCode = oCFLEvento.SelectedObjects.GetValue("Code", 0);
                        myDocument.Reasons.DS_RsnName = oCFLEvento.SelectedObjects.GetValue("U_RsnName", 0);

                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_TrsBatch")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        // The batch collection is positioned at the clicked row, minus one as in
                        // the reason branch, before any value is written.
                        myDocument.Batches.SetCurrentLine(itemEvent.Row - 1);
                        // The loop covers every selected row, unlike the header branches. Each
                        // row's U_Batch is set and Add is called after it, so picking three
                        // batches makes three writes and three Add calls.
                        for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; i++)
                        {
                            myDocument.Batches.U_Batch = oCFLEvento.SelectedObjects.GetValue("DistNumber", i);
                            myDocument.Batches.Add();
                        }
                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_TrsSerialNo" || oCFLEvento.ChooseFromListUID == "CFL_SerialIS" || oCFLEvento.ChooseFromListUID == "CFL_SerialBI" || oCFLEvento.ChooseFromListUID == "CFL_SerialSS")
                    {
                        // Four lists share this branch and fill serial lines in the same way,
                        // starting at the clicked row.
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        myDocument.SerialNumbers.SetCurrentLine(itemEvent.Row - 1);
                        for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; i++)
                        {
                            // Each selected row supplies the system serial number, the batch id,
                            // the internal serial and the manufacturer serial (SuppSerial),
                            // followed by one Add call per row.
                            myDocument.SerialNumbers.U_SysNumber = oCFLEvento.SelectedObjects.GetValue("SysSerial", i);
                            myDocument.SerialNumbers.DS_BatchNumber = oCFLEvento.SelectedObjects.GetValue("BatchId", i);
                            myDocument.SerialNumbers.DS_InternalSerialNumber = oCFLEvento.SelectedObjects.GetValue("IntrSerial", i);
                            myDocument.SerialNumbers.DS_ManufacturerSerialNumber = oCFLEvento.SelectedObjects.GetValue("SuppSerial", i);
                            myDocument.SerialNumbers.Add();
                        }
                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_PurchasingGoodsReceiptPo" || oCFLEvento.ChooseFromListUID == "CFL_PurchasingPurchaseOrder" || oCFLEvento.ChooseFromListUID == "CFL_PurchasingApInvoice" || oCFLEvento.ChooseFromListUID == "CFL_PurchasingGoodsReturn" || oCFLEvento.ChooseFromListUID == "CFL_SalesSalesOrder" || oCFLEvento.ChooseFromListUID == "CFL_SalesDelivery" || oCFLEvento.ChooseFromListUID == "CFL_SalesArInvoice" || oCFLEvento.ChooseFromListUID == "CFL_SalesReturn" || oCFLEvento.ChooseFromListUID == "CFL_ManufacturingOrder" || oCFLEvento.ChooseFromListUID == "CFL_PurchasingGoodsReceipt")
                    {
                        // Ten purchasing, sales and manufacturing document lists share this
                        // branch, because each stores its pick in the same U_DocNo field.
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        // DocNum, the number the user sees, goes into the DocNumDs user data
                        // source. U_DocNo on the bean gets DocEntry instead, and the two values
                        // are generally different numbers. The ToString calls turn the selected
                        // values into the strings these fields take.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("DocNumDs").Value = oCFLEvento.SelectedObjects.GetValue("DocNum", 0).ToString();
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        // U_DocNo is set after LoadFromForm, so the value just read from the form
                        // is replaced by the selected DocEntry.
                        myDocument.U_DocNo = oCFLEvento.SelectedObjects.GetValue("DocEntry", 0).ToString();
                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_ActWhsCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        // The action warehouse is stored in U_ActionWhsCode, leaving the header
                        // U_WhsCode unchanged.
                        myDocument.U_ActionWhsCode = oCFLEvento.SelectedObjects.GetValue("WhsCode", 0);
                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }

                    else if (oCFLEvento.ChooseFromListUID == "CFL_ActQcTest")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.Complaint.IComplaint myDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfuoComplaint) as API.Documents.QualityControl.Complaint.IComplaint;
                        (myDocument as UIUDOBean).LoadFromForm(form);
                        // The chosen QC test is stored by its DocEntry, converted to a string.
                        myDocument.U_QcTest = oCFLEvento.SelectedObjects.GetValue("DocEntry", 0).ToString();
                        (myDocument as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception's message and the exception itself are both passed on, together
                // with a true flag. The handler then returns normally, leaving the form as far as
                // the failed branch had changed it.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
