/*
 * Handles item events on the preferred vendors form and keeps the form in step with a
 * preferred-vendors document object. Each handler that changes data follows one pattern: freeze
 * the form, create a document through the factory, load it from the form, change it, write it back
 * to the form, then unfreeze and release COM objects in finally blocks. Clicking the IsDefault
 * column sets a default vendor, choosing from CflVendors appends vendor lines, and changing a
 * listed control rebuilds the form from the document. A "Load" user data source works as a counter
 * that cancels matrix load events.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ChooseFromList;
using CylaLia.Core.UI.Events.Matrix;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent(FormUID: "PreferredVendorsForm")]
    class PreferredVendorsEventHandler : ApplicationItemEvent
    {
        #region Public Methods

        public PreferredVendorsEventHandler() : base() 
        {
            // Item ids checked by OnValidateAfter; only a changed value in one of these three
            // controls starts the form round-trip.
            controlsToValidate = new List<string>(1);
            controlsToValidate.Add("CodeTbx");
            controlsToValidate.Add("ItemCodTbx");
            controlsToValidate.Add("VendorsMtx");
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Rows above zero are matrix lines, so a click on the IsDefault column title, or
                // on another item or column, does nothing.
                if (itemEvent.Row > 0 && itemEvent.ItemUID == "VendorsMtx" && itemEvent.ColUID == "IsDefault")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // In view mode the form is not editable, so the default vendor is left
                        // unchanged.
                        if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        {

                            var bean = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
                            (bean as UIUDOBean).LoadFromForm(form);
                            bean.SetDefaultVendor(itemEvent.Row - 1);
                            (bean as UIUDOBean).LoadToForm(form);


                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The form is unfrozen and released in finally, so a failing document call
                        // does not leave the form frozen.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                DataTable cflData = cflEvent.SelectedObjects;

                try
                {
                    // In find mode the form fields are search criteria, so no vendor lines are
                    // added.
                    if (cflEvent.SelectedObjects != null && form.Mode != BoFormMode.fm_FIND_MODE)
                    {
                        if (cflEvent.ChooseFromListUID == "CflVendors")
                        {
                            var bean = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
                            try
                            {
                                form.Freeze(true);
                                (bean as UIUDOBean).LoadFromForm(form);

                                DataRows rows = cflData.Rows;
                                int rCount = rows.Count;
                                DateTime defaultStartDate = ConnectionHolder.GetCompanyDate();
                                // The validity range runs from the company date to 31 December of
                                // that date's year.
                                DateTime defaultEndDate = new DateTime(defaultStartDate.Year, 12, 31);
                                try
                                {


                                    for (int r = 0; r < rCount; r++)

                                    {
                                        // The cursor moves to the last line and a new line is
                                        // added only when that line is filled, so an empty
                                        // trailing line is reused instead of leaving a blank row.
                                        bean.Rows.SetCurrentLine(bean.Rows.Count - 1);
                                        if ((bean.Rows as API.Documents.ItemDetails.PreferredVendors.PreferredVendorsRows).IsFilled)
                                            bean.Rows.Add();
                                        bean.Rows.U_ItemCode = bean.U_ItemCode;
                                        bean.Rows.U_VendorCode = cflData.GetValue("CardCode", r);
                                        bean.Rows.U_IsDefault = YesNoType.No;
                                        // Only the document's first line gets 100 percent:
                                        // choosing three vendors for an empty document gives 100,
                                        // 0 and 0.
                                        if (bean.Rows.Count == 1)
                                            bean.Rows.U_Percentage=100;
                                        else
                                            bean.Rows.U_Percentage=0;
                                        bean.Rows.U_StartDate = defaultStartDate;
                                        bean.Rows.U_EndDate = defaultEndDate;
                                        (bean.Rows as API.Documents.ItemDetails.PreferredVendors.PreferredVendorsRows).FillUserDataSources();

                                    }
                                }
                                finally
                                {
                                    // The rows collection is released even when filling a line
                                    // fails.
                                    Memory.ReleaseComObject(rows);
                                }
                                (bean as UIUDOBean).LoadToForm(form);
                                // The form is moved from OK to update mode so that the added lines
                                // can be saved.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            catch (Exception exc)
                            {
                                
                                // Errors are shown to the user and not passed on, and the finally
                                // block still unfreezes the form.
                                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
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
                    // The event objects and the form are released on every path, including when no
                    // vendors were chosen or the list was another one.
                    Memory.ReleaseComObject(cflData);
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                var dataSources = form.DataSources;
                var usersDataSourses = dataSources.UserDataSources;
                var loadData = usersDataSourses.Item("Load");
                try
                {
                    // "Load" counts matrix loads to cancel: a value of 2 blocks the next two
                    // loads, decreasing to 1 and then 0. A value that does not convert is ignored
                    // by the empty catch, and the load goes ahead.
                    int i = Convert.ToInt32(loadData.ValueEx);

                    if (i > 0)
                    {
                        // Setting the bubble flag to false cancels the matrix load that raised
                        // this event.
                        this.SetBubbleEvent(false);
                        loadData.ValueEx = (i - 1).ToString();
                    }
                }
                catch
                { }
                finally
                {
                    Memory.ReleaseComObject(loadData);
                    Memory.ReleaseComObject(usersDataSourses);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // The round-trip runs only when a listed control's value changed and the form is
                // not in find mode.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID) && itemEvent.FormMode != (int)BoFormMode.fm_FIND_MODE)
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // The document is loaded from the form and written straight back with no
                        // change in between, so the form is redrawn from the document's state.
                        var bean = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;

                        (bean as UIUDOBean).LoadFromForm(form);
                        (bean as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception exc)
                    {

                        // Errors are displayed instead of passed on, so the validate event
                        // finishes and the form is still unfrozen and released.
                        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }

                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Overrided Methods

       
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The handler accepts only events from forms whose type is PreferredVendorsForm.
                bool res = itemEvent.FormTypeEx == "PreferredVendorsForm";
                return res;
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }

}
