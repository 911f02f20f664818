/*
 * Handles the SAP Business One form data events of the "DORBEFEN_CostsComp" form, using a costs
 * comparison document that it creates through UdoFactoryClass and fills from the form. Before an
 * add, update or delete, the document checks the form data, and on a failed check or an exception
 * the handler passes false and an error text to SetBubbleEvent. After an add, and on a delete that
 * passes CanDelete, the "BatchSize" and "BomCode" user data sources are cleared.
 * OnFormDataUpdateBefore keeps the form in TemporaryForm, and OnFormDataUpdateAfter uses that form
 * with TemporaryData to reload it and then releases it, so the two must run in that order. The
 * "Load" user data source is set to "0" before a load and to "1" after an update. After a load,
 * the document is written back to the form and SetBatchSizeMatrix locks cells of the default batch
 * size row.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbouiCOM;
using UdoObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Copies the form into a new document and calls LoadToFormBeforeAdd, and a false result
        /// passes the document's ErrorDescription to SetBubbleEvent. The form is frozen while this
        /// runs and is unfrozen and released in finally, even when an exception is thrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = (UdoFactoryClass.CreateDocument("", UdoObjectTypes.CostsComparison) as ICostsComparison);
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean) TemporaryData).LoadFromForm(form);
                if (!((UIUDOBean) TemporaryData).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception  ex)
            {
                // An exception is both passed to SetBubbleEvent and registered and displayed, so
                // the user sees the message either way.
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clears the two user data sources after an add. Any error while setting the values is
        /// swallowed, and the COM objects are released in the reverse of the order in which they
        /// were taken.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            DataSource ds = (DataSource) form.DataSources;
            UserDataSources uds = (UserDataSources) ds.UserDataSources;
            UserDataSource loadds = uds.Item("BatchSize");
            UserDataSource bom =uds.Item("BomCode");
            try
            {
                loadds.ValueEx = "";
                bom.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(bom);
                Memory.ReleaseComObject(loadds);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs the same checks as the add path, but keeps the form in TemporaryForm instead of a
        /// local so that OnFormDataUpdateAfter can still use it. The cancelled flag records whether
        /// that after-update handler will use the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = (UdoFactoryClass.CreateDocument("", UdoObjectTypes.CostsComparison) as ICostsComparison);
            TemporaryForm = businessObjectInfo.CurrentForm;
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(TemporaryForm);
                if (!((UIUDOBean) TemporaryData).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch ( Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is unfrozen here, before the update is written, and is released only
                // when the update is cancelled, because the after-update handler still uses TemporaryForm.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Depends on TemporaryForm and TemporaryData being set by OnFormDataUpdateBefore for the
        /// same update, and releases TemporaryForm at the end, so each update-before that is not
        /// cancelled is paired with one call here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            DataSource ds = (DataSource) TemporaryForm.DataSources;
            UserDataSources uds = (UserDataSources) ds.UserDataSources;
            try
            {
                try
                {
                    // When Add throws, the empty catch lets the step go on, and the data source is
                    // then read with Item below.
                    uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }

                // Writes the document held since the update-before event back to the form. The
                // form is unfrozen on both success and failure, and errors are registered but not
                // passed to SetBubbleEvent, because the update has already been written.
                try
                {
                    ((UIUDOBean) TemporaryData).LoadToForm(TemporaryForm);
                    TemporaryForm.Freeze(false);
                }
                catch(Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                UserDataSource loadds = uds.Item("Load");
                try
                {
                    // Set to "1" only after the reload, in contrast to the "0" written in
                    // OnFormDataLoadBefore.
                    loadds.ValueEx = "1";
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(loadds);
                }
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(TemporaryForm);
            }
            
        }

        /// <summary>
        /// Copies the form into a new document and asks CanDelete. Only when it allows the delete
        /// are the two user data sources cleared, the same way as after an add.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = (UdoFactoryClass.CreateDocument("", UdoObjectTypes.CostsComparison) as ICostsComparison);
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean) TemporaryData).LoadFromForm(form);
                if (!TemporaryData.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {

                    DataSource ds = (DataSource) form.DataSources;
                    UserDataSources uds = (UserDataSources) ds.UserDataSources;
                    UserDataSource loadds = uds.Item("BatchSize");
                    UserDataSource bom = uds.Item("BomCode");
                    try
                    {
                        loadds.ValueEx = "";
                        bom.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(bom);
                        Memory.ReleaseComObject(loadds);
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }


            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// No work is done after a delete.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        /// <summary>
        /// Sets "Load" to "0" before the form loads a record.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            DataSource ds = (DataSource) form.DataSources;
            UserDataSources uds = (UserDataSources) ds.UserDataSources;
            try
            {
                UserDataSource userBeforeLoadData = uds.Item("Load");
                try
                {
                    userBeforeLoadData.ValueEx = "0";
                }
                finally
                {
                    Memory.ReleaseComObject(userBeforeLoadData);
                }
            }
            catch
            {
                // Reached when reading "Load" throws, for example when the form does not have it
                // yet. The source is then created with length 5, unlike the length 1 used after an
                // update, and errors while setting the value are ignored.
                UserDataSource userBeforeLoadData = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    try
                    {
                        userBeforeLoadData.ValueEx = "0";
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userBeforeLoadData);
                }
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Loads the form into a new document and writes it straight back, then applies the matrix
        /// rule. Errors are shown but do not stop the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = (UdoFactoryClass.CreateDocument("", UdoObjectTypes.CostsComparison) as ICostsComparison);
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean) TemporaryData).LoadFromForm(form);
                ((UIUDOBean) TemporaryData).LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // If writing the values back left the form in update mode, it is set back to OK
                // mode, so a record that was only loaded does not show as changed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits this handler to events from the "DORBEFEN_CostsComp" form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Finds the first ExampleBatchSizes line whose U_IsDefault is "Y" and makes matrix columns
        /// 3 and 4 of that row read-only. With no lines, Count - 1 is -1, so the loop does not run
        /// and no cell changes.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            var items = form.Items;
            var item = items.Item("DORBEFEN_CMP1");
            Matrix matrix = ((Matrix) item.Specific);
            var matr = matrix.CommonSetting;
            try
            {
                // i is fixed at Count - 1, so the scan covers lines 0 to Count - 1. With 4 lines,
                // j runs 0 to 3.
                for (int i = udo.ExampleBatchSizes.Count - 1, j = 0; j <= i; j++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(j);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        matr.SetCellEditable(j + 1, 3, false);
                        matr.SetCellEditable(j + 1, 4, false);
                        // Only the first default line is locked, and any later line marked "Y" is
                        // left editable.
                        break;
                    }
                }
            }
            finally
            {
                // The COM objects are released in the reverse of the order in which they were
                // taken, even when an exception is thrown.
                Memory.ReleaseComObject(matr);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
