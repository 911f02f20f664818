/*
 * Handles SAP Business One item events for the preferred vendors form, where each vendor row has
 * an item code, a vendor code, a default flag, a percentage and a validity period. The click,
 * choose-from-list and validate handlers build a fresh IPreferredVendors document from the
 * factory, fill it from the form, change it where needed and write it back to the form. The only
 * state kept between events is the controls list set in the constructor and a "Load" counter held
 * in a form user data source. Every COM object taken from the event or form is released in a
 * finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System.Collections.Generic;

using BaseCore = CylaLia.ProcessForce.API.Core;
using CoreCommon = CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// The form type named here matches the one HandleEvent checks.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    internal class PreferredVendorsEventHandler : ApplicationItemEvent
    {
        #region override methods

        public PreferredVendorsEventHandler() : base()
        {
            // OnValidateAfter reacts only to changes in these three controls.
            controlsToValidate = new List<string>(1);
            controlsToValidate.Add("CodeTbx");
            controlsToValidate.Add("ItemCodTbx");
            controlsToValidate.Add("VendorsMtx");
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a click on a data row of the IsDefault column gets past this check.
                if (!(itemEvent.Row > 0 && itemEvent.ItemUID == "VendorsMtx" && itemEvent.ColUID == "IsDefault"))
                    return;

                Form form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // In view mode the form is left unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        IPreferredVendors document = BaseCore.Factory.UdoFactoryClass.CreateDocument(
                            "", CylaLia.ProcessForce.API.Core.ObjectTypes.POPreferredVendors) as IPreferredVendors;

                        ((BaseCore.UIUDOBean)document).LoadFromForm(form);

                        document.SetDefaultVendor(itemEvent.Row - 1);

                        ((BaseCore.UIUDOBean)document).LoadToForm(form);
                    }
                }
                finally
                {
                    form.Freeze(false);

                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
                SAPbouiCOM.DataTable oDataTable = oCFLEvent.SelectedObjects;

                try
                {
                    // An early return still runs the outer finally, so the event's COM objects are
                    // released.
                    if (oCFLEvent.SelectedObjects == null || oForm.Mode == BoFormMode.fm_FIND_MODE)
                        return;

                    if (oCFLEvent.ChooseFromListUID == "CflVendors")
                    {
                        IPreferredVendors document = BaseCore.Factory.UdoFactoryClass.CreateDocument(
                            "", CylaLia.ProcessForce.API.Core.ObjectTypes.POPreferredVendors) as IPreferredVendors;
                        try
                        {
                            oForm.Freeze(true);

                            ((BaseCore.UIUDOBean)document).LoadFromForm(oForm);

                            DataRows dataRows = oDataTable.Rows;
                            int rowsCount = dataRows.Count;

                            // Every picked vendor is valid from the company date to 31 December of
                            // that year.
                            System.DateTime currentDate = CoreCommon.Connection.ConnectionHolder.GetCompanyDate("");
                            System.DateTime endOf = new System.DateTime(currentDate.Year, 12, 31);

                            try
                            {
                                for (int i = 0; i < rowsCount; i++)
                                {
                                    // Each picked supplier is written into the last line, after a
                                    // new one is added when the last line already holds a vendor,
                                    // and Add then appends a new line.
                                    document.Rows.SetCurrentLine(document.Rows.Count - 1);
                                    if (!string.IsNullOrEmpty(document.Rows.U_VendorCode))
                                    {
                                        document.Rows.Add();
                                        document.Rows.SetCurrentLine(document.Rows.Count - 1);
                                    }
                                    document.Rows.U_ItemCode = document.U_ItemCode;
                                    document.Rows.U_VendorCode = oDataTable.GetValue("CardCode", i);
                                    document.Rows.U_IsDefault = YesNoType.no;

                                    // This gives 100 only when the row being filled is the
                                    // document's single line. Picking two vendors into an empty
                                    // one-line document gives 100 to the first; its Add makes the
                                    // count 2, so the second gets 0.
                                    if (document.Rows.Count == 1)
                                        document.Rows.U_Percentage = 100;
                                    else
                                        document.Rows.U_Percentage = 0;

                                    document.Rows.U_StartDate = currentDate;
                                    document.Rows.U_EndDate = endOf;

                                    document.Rows.Add();
                                }
                            }
                            finally
                            {
                                Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                            }

                            ((BaseCore.UIUDOBean)document).LoadToForm(oForm);

                            // Moving an OK-mode form to update mode lets the new rows be saved.
                            if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch (System.Exception ex)
                        {
                            // Errors are shown to the user here instead of being passed up, and
                            // the finally still unfreezes the form.
                            CoreCommon.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(oDataTable);
                    Core.DI.Tools.Memory.ReleaseComObject(oCFLEvent);
                    Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                DataSource dataSources = form.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                // "Load" acts as a counter of matrix loads to suppress.
                UserDataSource userDataSource = userDataSources.Item("Load");

                try
                {
                    // A value of 2 cancels the next two loads, stepping the counter to 1 and then
                    // 0, after which loads run normally. A value that cannot be converted throws
                    // inside this try, and the empty catch lets the load go ahead.
                    int loadCount = System.Convert.ToInt32(userDataSource.ValueEx);
                    if (loadCount > 0)
                    {
                        // Cancelling the bubble stops the matrix load from happening.
                        base.SetBubbleEvent(false);
                        userDataSource.ValueEx = (--loadCount).ToString();
                    }
                }
                catch { }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The handler does nothing unless the value changed in a listed control and
                // FormMode is not 0.
                if (!itemEvent.ItemChanged || 
					!controlsToValidate.Contains(itemEvent.ItemUID) || 
					itemEvent.FormMode == 0)
                    return;

                Form form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // The round trip rebuilds the document from the form and writes it straight
                    // back, so whatever the document sets while loading is shown on the form.
                    IPreferredVendors document = BaseCore.Factory.UdoFactoryClass.CreateDocument(
                        "", CylaLia.ProcessForce.API.Core.ObjectTypes.POPreferredVendors) as IPreferredVendors;

                    ((BaseCore.UIUDOBean)document).LoadFromForm(form);
                    ((BaseCore.UIUDOBean)document).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // Failures are displayed and not rethrown. The form is unfrozen and released
                    // either way.
                    CoreCommon.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for the preferred vendors form type, so events from other
                // forms go to other handlers.
                return itemEvent.FormTypeEx == "PreferredVendorsForm";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }


        #endregion
    }
}
