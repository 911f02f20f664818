/*
 * Handles item events for forms of type "PreferredVendorsForm": marking a vendor row as default,
 * adding vendors picked from a choose-from-list, holding back matrix loads with a "Load" counter,
 * and refreshing after validation. Each editing handler gets an IPreferredVendors document from
 * the UDO factory. It copies the form into that document with LoadFromForm, changes the document,
 * and writes it back with LoadToForm, with the form frozen while this happens. COM objects taken
 * from the event are released in finally blocks, so they are freed even when a step throws.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.InterVersionSupport;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.Item;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.AddOn;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// The form type in this attribute matches the check in HandleEvent.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    class PreferredVendorsEventHandler : ApplicationItemEvent
    {
        public PreferredVendorsEventHandler()
            : base()
        {
            // OnValidateAfter reads this list: only a changed value in one of these three items
            // starts the form-to-document-to-form refresh.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("CodeTbx");
            controlsToValidate.Add("ItemCodTbx");
            controlsToValidate.Add("VendorsMtx");
        }

        public override void OnClickAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // A row above zero skips clicks on the matrix header. The clicked row number is
            // reduced by one before it is passed on, so clicking row 3 passes index 2 to
            // SetDefaultVendor.
            if (itemEvent.Row > 0)
            {
                if (itemEvent.ItemUID == "VendorsMtx")
                {
                    if (itemEvent.ColUID == "IsDefault")
                    {
                        Form oForm = itemEvent.CurrentForm;
                        try
                        {
                            oForm.Freeze(true);
                            // In view mode the form is read-only, so the click changes nothing.
                            // The form is still unfrozen and released in finally.
                            if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                            {

                                // The document has to be loaded from the form first, so that
                                // SetDefaultVendor works on the rows currently shown.
                                IPreferredVendors oCommonDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(AddOnInfo.PrefixUDO) as IPreferredVendors;
                                (oCommonDocument as API.Core.UIUDOBean).LoadFromForm(oForm);
                                oCommonDocument.SetDefaultVendor(itemEvent.Row - 1);
                                (oCommonDocument as API.Core.UIUDOBean).LoadToForm(oForm);
                            }
                        }
                        finally
                        {
                            oForm.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                        }
                    }
                }
            }
        }

        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {

            Form Form = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            DataTable oSelectedTable = oCFLEvento.SelectedObjects;
            try
            {
                // Selections made while the form is in find mode are ignored, because there is no
                // document to add rows to.
                if (oCFLEvento.SelectedObjects != null && Form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    if (oCFLEvento.ChooseFromListUID == "CflVendors")
                    {
                        IPreferredVendors oCommonDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(AddOnInfo.PrefixUDO) as IPreferredVendors;

                        try
                        {
                            Form.Freeze(true);
                            (oCommonDocument as API.Core.UIUDOBean).LoadFromForm(Form);
                            var oRows = oSelectedTable.Rows;
                            int iCount = oRows.Count;
                            var date = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                            // Each new row runs from the company date to 31 December of that
                            // date's year.
                            DateTime dateEnd = new DateTime(date.Year, 12, 31);
                            try
                            {

                                for (int i = 0; i < iCount; i++)
                                {
                                    // Each pass moves to the last row and appends a row only if
                                    // that row is filled. A trailing empty row is therefore reused
                                    // instead of leaving a blank gap, and each selected vendor
                                    // ends up in exactly one row.
                                    oCommonDocument.Rows.SetCurrentLine(oCommonDocument.Rows.Count - 1);
                                    if ((oCommonDocument.Rows as API.Documents.ItemDetails.PreferredVendors.PreferredVendorsRows).IsFilled)
                                        oCommonDocument.Rows.Add();
                                    oCommonDocument.Rows.U_ItemCode = oCommonDocument.U_ItemCode;
                                    oCommonDocument.Rows.U_VendorCode = oSelectedTable.GetValue("CardCode", i);
                                    oCommonDocument.Rows.U_IsDefault = API.Enumerators.YesNoType.No;
                                    // Only a row that is alone in the document gets 100 percent.
                                    // Example: picking three vendors on a document with one empty
                                    // row gives 100, 0 and 0. Picking one vendor when one filled
                                    // row already exists gives the new row 0.
                                    if (oCommonDocument.Rows.Count == 1)
                                    {
                                        oCommonDocument.Rows.U_Percentage = 100;
                                    }
                                    else
                                    {
                                        oCommonDocument.Rows.U_Percentage = 0;
                                    }

                                    oCommonDocument.Rows.U_StartDate = date;
                                    oCommonDocument.Rows.U_EndDate = dateEnd;
                                    ((oCommonDocument.Rows as API.Documents.ItemDetails.PreferredVendors.PreferredVendorsRows).FillUserDataSources());
                                }
                            }
                            finally
                            {
                                // The rows collection is released here, in its own finally, before
                                // the document is written back to the form.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oRows);
                            }
                            (oCommonDocument as API.Core.UIUDOBean).LoadToForm(Form);
                            // Changes made in OK mode would not be flagged for saving, so OK mode
                            // is switched to update mode. Other modes are left as they are.
                            if (Form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                Form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is recorded and shown to the user, and the outer finally
                            // still releases the event objects.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            Form.Freeze(false);

                        }

                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oSelectedTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oCFLEvento);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override void OnMatrixLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {

            Form Form = itemEvent.CurrentForm;
            DataSource oDataSource = Form.DataSources;
            UserDataSources oUDS = oDataSource.UserDataSources;
            UserDataSource oUDSLoad = oUDS.Item("Load");
            try
            {
                // A positive "Load" value cancels this matrix load and counts down by one, so a
                // value of 2 stops the next two loads. A value that Convert cannot parse throws,
                // the empty catch swallows it, and the load goes ahead.
                int loadCount = Convert.ToInt32(oUDSLoad.ValueEx);
                if (loadCount > 0)
                {
                    base.SetBubbleEvent(false);
                    oUDSLoad.ValueEx = (loadCount -1).ToString();
                }
            }
            catch { }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oUDSLoad);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oUDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override void OnValidateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // The refresh runs only when one of the listed controls actually changed, and never in
            // find mode.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID)
                && itemEvent.FormMode != (int)BoFormMode.fm_FIND_MODE)
            {
                Form Form = itemEvent.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    // LoadFromForm followed straight away by LoadToForm writes the document's view
                    // of the form data back onto the form.
                    IPreferredVendors oCommonDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(AddOnInfo.PrefixUDO) as IPreferredVendors;
                    (oCommonDocument as API.Core.UIUDOBean).LoadFromForm(Form);
                    (oCommonDocument as API.Core.UIUDOBean).LoadToForm(Form);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
                }
            }
        }

        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the preferred vendors form type, so events from other forms
            // are not handled here.
            Boolean bubbleEvent = itemEvent.FormTypeEx == "PreferredVendorsForm";
            return bubbleEvent;
        }
    }
}
