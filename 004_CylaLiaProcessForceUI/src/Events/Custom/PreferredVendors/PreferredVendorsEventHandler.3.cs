/*
 * Handles SAP Business One UI events for the preferred vendors form, routed here only when
 * HandleEvent matches the form type. The click, choose-from-list and validate handlers share one
 * pattern: freeze the form, build an IPreferredVendors document from the factory, read the form
 * into it, change it, and write it back. COM objects taken from each event are released in finally
 * blocks so they are freed even when a step throws. A "Load" user data source acts as a counter
 * that cancels a set number of matrix load events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Screens;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    class PreferredVendorsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Item UIDs whose changed value triggers the form-to-document-to-form round trip in
        /// OnValidateAfter.
        /// </summary>
        private List<string> controlsToValidate;

        public PreferredVendorsEventHandler()
        {
            // The capacity of 1 is only a starting size; the list grows to hold all three UIDs.
            controlsToValidate = new List<string>(1);
            controlsToValidate.Add("CodeTbx");
            controlsToValidate.Add("ItemCodTbx");
            controlsToValidate.Add("VendorsMtx");
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only rows numbered 1 and up are handled. Matrix rows start at 1 while document
                // rows start at 0, which is why Row - 1 is passed further down.
                if (itemEvent.Row > 0)
                    if (itemEvent.ItemUID == "VendorsMtx"
                        && itemEvent.ColUID == "IsDefault")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            // In view mode the click leaves the data unchanged.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                            {
                                IPreferredVendors doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPreferredVendors) as IPreferredVendors;
                                doc.LoadFromForm(form);
                                // Clicking the third matrix row (Row 3) marks document row index 2
                                // as the default vendor.
                                doc.SetDefaultVendor(itemEvent.Row - 1);
                                doc.LoadToForm(form);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(form);
                        }
                    }
            }
            catch {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent choose = itemEvent.CFL_Event;
                SAPbouiCOM.DataTable datatable = choose.SelectedObjects;
                try
                {
                    // Nothing happens when the list returned no selection or the form is searching
                    // records.
                    if (choose.SelectedObjects != null && (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE))
                    {
                        if (choose.ChooseFromListUID == "CflVendors")
                        {
                            var preferredVendors = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemPreferredVendors) as IPreferredVendors;                      
                            try
                            {
                                form.Freeze(true);
                                preferredVendors.LoadFromForm(form, true);

                                SAPbouiCOM.DataRows rows = datatable.Rows;
                                int rowCount = rows.Count;
                                // Each new row's start date is the value returned by
                                // GetCompanyDate. Its end date is 31 December of that same year.
                                DateTime beginOfthisYear = ConnectionHolder.GetCompanyDate("");
                                DateTime endOfthisYear = new DateTime(beginOfthisYear.Year, 12, 31);
                                try
                                {
                                    for (int i = 0; i < rowCount; i++)
                                    {
                                        // Moving to the last row and appending only when it is
                                        // filled lets an empty trailing row take the first chosen
                                        // vendor instead of leaving a blank row behind.
                                        preferredVendors.Rows.SetCurrentLine(preferredVendors.Rows.Count - 1);
                                        if ((preferredVendors.Rows as PreferredVendorsRows).IsFilled)
                                        {
                                            preferredVendors.Rows.Add();
                                        }
                                        preferredVendors.Rows.U_ItemCode = preferredVendors.U_ItemCode;
                                        preferredVendors.Rows.U_VendorCode = datatable.GetValue("CardCode", i);
                                        preferredVendors.Rows.U_IsDefault = YesNoType.No;
                                    // A row gets 100 percent only when it is the sole row after
                                    // the add step. For example, choosing three vendors when the
                                    // document holds one unfilled row gives 100 to the first and 0
                                    // to the two appended rows.
                                    if (preferredVendors.Rows.Count == 1)
                                        preferredVendors.Rows.U_Percentage = 100.0;
                                    else
                                        preferredVendors.Rows.U_Percentage = 0.0;
                                        preferredVendors.Rows.U_StartDate = beginOfthisYear;
                                        preferredVendors.Rows.U_EndDate = endOfthisYear;
                                        (preferredVendors.Rows as PreferredVendorsRows).FillUserDataSources();
                                    }
                                }
                                finally
                                {
                                    // The DataRows wrapper is freed here, while the data table it
                                    // came from is released in the outer finally.
                                    Memory.ReleaseComObject(rows);

                                }                             
                                preferredVendors.LoadToForm(form);                          
                                // Moving from OK to update mode marks the form as changed, so the
                                // added vendors need saving.
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            catch (Exception ex)
                            {
                                // Errors are shown to the user instead of propagated. The finally
                                // block still unfreezes the form.
                                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                    }
                }
                finally
                {
                    // Releases the table, event and form even when the list UID differs or nothing
                    // was selected.
                    Memory.ReleaseComObject(datatable);               
                    Memory.ReleaseComObject(choose);
                    Memory.ReleaseComObject(form);
                }
            }
            catch {
                throw;
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.DataSource formDataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = formDataSource.UserDataSources;
                SAPbouiCOM.UserDataSource loadrow = userDataSources.Item("Load");
                try
                {
                    // The "Load" value counts how many upcoming matrix loads to cancel. A value of
                    // 2 cancels the next two loads and leaves it at 0. If the value is not a
                    // number, the empty catch swallows the error and the load proceeds.
                    int val = Convert.ToInt32(loadrow.ValueEx);
                    if (val > 0)
                    {
                        // Stops the event from bubbling, so the matrix load is cancelled.
                        SetBubbleEvent(false);
                        loadrow.ValueEx = (val - 1).ToString();
                    }
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(loadrow);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(formDataSource);
                    Memory.ReleaseComObject(form);
                }
            }
            catch {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the user actually changed one of the listed items, and never in
                // find mode.
                if (itemEvent.ItemChanged && (controlsToValidate.Contains(itemEvent.ItemUID) && itemEvent.FormMode != (int)SAPbouiCOM.BoFormMode.fm_FIND_MODE))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IPreferredVendors preferredVendors = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemPreferredVendors) as IPreferredVendors;
                        // Reading the form into the document and writing it straight back
                        // refreshes the form with the document's view of its data after the edit.
                        preferredVendors.LoadFromForm(form, true);
                        preferredVendors.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for the preferred vendors form type, so the handlers above
                // never see other forms' events.
                return (itemEvent.FormTypeEx == "PreferredVendorsForm");
            }
            catch
            {
                throw;
            }
        }
    }
}
