/*
 * Handles item events of forms whose type is "PreferredVendorsForm" for clicks on the IsDefault
 * column, vendor choose-from-list selections, matrix loads and validation of some controls. Each
 * editing handler creates a preferred-vendors document from the factory, reads the form into it
 * with LoadFromForm, changes it, and writes it back with LoadToForm, with the form frozen
 * meanwhile. COM objects taken from the event are released in finally blocks. A "Load" user data
 * source acts as a counter of matrix loads to cancel.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    internal class PreferredVendorsEventHandler : ApplicationItemEvent
    {
        public PreferredVendorsEventHandler()
        {
            // These UIDs are the controls whose changed values make OnValidateAfter refresh the
            // form through the document.
            controlsToValidate = new System.Collections.Generic.List<string>(1);
            controlsToValidate.Add("CodeTbx");
            controlsToValidate.Add("ItemCodTbx");
            controlsToValidate.Add("VendorsMtx");
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only clicks on a matrix data row (Row above zero) in the IsDefault column are
            // handled.
            if (itemEvent.Row > 0 && itemEvent.ItemUID == "VendorsMtx" && itemEvent.ColUID == "IsDefault")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // In view mode the form is not edited, so the document is not touched.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        IPreferredVendors IPreferredVendors = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;

                        ((UIUDOBean)IPreferredVendors).LoadFromForm(form);

                        // The event's matrix row is passed minus one, so a click on row 3 passes
                        // 2.
                        IPreferredVendors.SetDefaultVendor(itemEvent.Row - 1);

                        ((UIUDOBean)IPreferredVendors).LoadToForm(form);
                    }
                }
                finally
                {
                    // The form is unfrozen and released even if loading or setting the default
                    // throws.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cFLEvent = itemEvent.CFL_Event;
            DataTable dataTable = cFLEvent.SelectedObjects;
            try
            {
                // Nothing selected or a form in find mode means no vendor lines are added; the
                // outer finally still releases the COM objects.
                if (cFLEvent.SelectedObjects == null || form.Mode == BoFormMode.fm_FIND_MODE)
                {
                    return;
                }

                if (cFLEvent.ChooseFromListUID == "CflVendors")
                {
                    IPreferredVendors IPreferredVendors = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;

                    try
                    {
                        form.Freeze(true);

                        ((UIUDOBean)IPreferredVendors).LoadFromForm(form);

                        SAPbouiCOM.DataRows rows = dataTable.Rows;
                        int rowsCount = rows.Count;
                        // New lines run from the company date to 31 December of that date's year.
                        DateTime dt = ConnectionHolder.GetCompanyDate("");
                        DateTime dt2 = new DateTime(dt.Year, 12, 31);

                        try
                        {
                            // Each selected business partner becomes one vendor line in the
                            // document.
                            for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
                            {
                                ((IUDOChildBean)IPreferredVendors.Rows).SetCurrentLine(((IUDOChildBean)IPreferredVendors.Rows).Count - 1);
                                // The cursor is on the last line; a filled line gets a new one
                                // added after it, while an empty trailing line is reused.
                                if (((PreferredVendorsRows)IPreferredVendors.Rows).IsFilled)
                                {
                                    ((IUDOChildBean)IPreferredVendors.Rows).Add();
                                }
                                IPreferredVendors.Rows.U_ItemCode = IPreferredVendors.U_ItemCode;
                                IPreferredVendors.Rows.U_VendorCode = dataTable.GetValue("CardCode", rowIndex);
                                // Only the line that is the sole line of the document becomes
                                // default with 100 percent; with two vendors chosen on an empty
                                // matrix, the first gets Yes and 100, the second No and 0.
                                IPreferredVendors.Rows.U_IsDefault = ((IUDOChildBean)IPreferredVendors.Rows).Count == 1 ? YesNoType.Yes : YesNoType.No;

                                if (((IUDOChildBean)IPreferredVendors.Rows).Count == 1)
                                {
                                    IPreferredVendors.Rows.U_Percentage = 100d;
                                }
                                else
                                {
                                    IPreferredVendors.Rows.U_Percentage = 0d;
                                }

                                IPreferredVendors.Rows.U_StartDate = dt;
                                IPreferredVendors.Rows.U_EndDate = dt2;

                                ((PreferredVendorsRows)IPreferredVendors.Rows).FillUserDataSources();
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(rows);
                        }

                        ((UIUDOBean)IPreferredVendors).LoadToForm(form);

                        // Adding lines in OK mode moves the form to update mode so the user can
                        // save them.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown to the user; the inner finally still unfreezes the
                        // form.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cFLEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Uses the "Load" user data source as a count of upcoming matrix loads to cancel.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("Load");

            try
            {
                // A value that does not convert to a number throws, and the empty catch lets the
                // load proceed unchanged.
                int intLoad = Convert.ToInt32(userDataSource.ValueEx);

                // A positive count cancels this load and lowers the count by one: 2 cancels and
                // stores 1, the next load cancels and stores 0, and later loads go through.
                if (intLoad > 0)
                {
                    SetBubbleEvent(false);
                    userDataSource.ValueEx = (intLoad - 1).ToString();
                }
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to changed values in the listed controls, and never in find mode.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID) && itemEvent.FormMode != (int)BoFormMode.fm_FIND_MODE)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The form is read into the document and written straight back, so the form
                    // shows what the document holds after loading.
                    IPreferredVendors IPreferredVendors = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;

                    ((UIUDOBean)IPreferredVendors).LoadFromForm(form);

                    ((UIUDOBean)IPreferredVendors).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Routes events to this handler only for forms of type "PreferredVendorsForm".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool retValue = itemEvent.FormTypeEx == "PreferredVendorsForm";
            return retValue;
        }
    }
}
