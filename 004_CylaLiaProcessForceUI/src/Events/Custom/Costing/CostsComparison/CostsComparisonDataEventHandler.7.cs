/*
 * Handles form data events for the costs comparison form. Before add, update and delete, it builds
 * a fresh costs comparison document from the form, lets that document validate or adjust the form,
 * and cancels the event with the document's error text when that fails. Update is split across two
 * events: the before handler stores the form and document in TemporaryForm and TemporaryData, and
 * the after handler reuses them. A "Load" user data source is set to "0" before a load and "1"
 * after an update. Every COM object taken from the form is released in a finally block.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.Application;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using UDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The event key matches the form type that HandleEvent accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
        {
        }

        /// <summary>
        /// Fills a new document from the form and calls LoadToFormBeforeAdd, which may write values
        /// back. A false result cancels the add with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The outer catch rethrows unchanged, so failures before the inner try reach the
            // caller uncancelled. Examples are creating the document and reading CurrentForm.
            try
            {
                TemporaryData = UDO.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                Form Oform = businessObjectInfo.CurrentForm;
                
                try
                {
                    // Freezing suspends redraw while the document reads and writes form values.
                    // The finally block unfreezes even when loading throws.
                    Oform.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(Oform);
                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(Oform))
                    {
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, and it is both registered and shown to
                    // the user.
                    SetBubbleEvent(false, ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Oform.Freeze(false);
                    // The form is released here, since the add path keeps no reference for the
                    // after handler.
                    Memory.ReleaseComObject(Oform);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful add, clears the "BatchSize" and "BomCode" user data sources so their
        /// values do not carry over to the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var batchSizeDataSource = userDataSources.Item("BatchSize");
                var bomCodeDataSource = userDataSources.Item("BomCode");
                try
                {
                    // Errors while clearing are swallowed, so a missing or unwritable value never
                    // fails an add that has already been saved.
                    batchSizeDataSource.ValueEx = "";
                    bomCodeDataSource.ValueEx = "";

                }
                catch (Exception)
                {
                }
                finally
                {
                     // COM objects are released in reverse order of acquisition, ending with the
                     // form.
                     Memory.ReleaseComObject(bomCodeDataSource);
                     Memory.ReleaseComObject(batchSizeDataSource);
                     Memory.ReleaseComObject(userDataSources);
                     Memory.ReleaseComObject(dataSources);
                     Memory.ReleaseComObject(form);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same validation as add, but through LoadToFormBeforeUpdate. The form and document are
        /// kept in TemporaryForm and TemporaryData for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = UDO.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Tracks whether the update is cancelled, which decides who releases
                // TemporaryForm.
                bool cancelled = false;

                
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                    {
                        cancelled = true;
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // On cancellation no after event uses the form, so it is released now.
                    // Otherwise OnFormDataUpdateAfter releases it.
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Depends on TemporaryForm and TemporaryData set by OnFormDataUpdateBefore. Writes the
        /// document back into the form, then sets the "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                DataSource ds = TemporaryForm.DataSources;
                UserDataSources uds = ds.UserDataSources;

                try
                {
                    try
                    {
                        // Failures of Add are ignored. The Item lookup below needs a "Load" source
                        // to exist either way.
                        uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch (Exception) { }

                    try
                    {
                        (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception ex)
                    {
                        TemporaryForm.Freeze(false);
                        // The update is already saved, so errors here are only registered, not
                        // displayed, and nothing is cancelled.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    UserDataSource load = uds.Item("Load");
                    try
                    {
                        // A failed write of "1" is ignored, but the source object is still
                        // released.
                        load.ValueEx = "1"; 
                    }
                    catch (Exception)
                    { }
                    finally
                    {
                        Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                    // Ends the ownership of TemporaryForm taken in OnFormDataUpdateBefore.
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills a new document from the form and asks CanDelete. A false result cancels the delete
        /// with ErrorDescription; otherwise "BatchSize" and "BomCode" are cleared before the delete
        /// proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = UDO.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                var form = businessObjectInfo.CurrentForm;

                
                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    if (!TemporaryData.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    }
                    else
                    {
                        // These objects are obtained only on the allowed path, so they are
                        // released inside this branch. The form itself is released in the outer
                        // finally.
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var batchSizeDataSource = userDataSources.Item("BatchSize");
                        var bomCodeDataSource = userDataSources.Item("BomCode");
                        try
                        {
                            batchSizeDataSource.ValueEx = "";
                            bomCodeDataSource.ValueEx = "";

                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            Memory.ReleaseComObject(bomCodeDataSource);
                            Memory.ReleaseComObject(batchSizeDataSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);

                        }
                    }

                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Resets the "Load" user data source to "0" before a record loads. If looking it up or
        /// writing it throws, the catch block creates the source and tries again.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    var loadDataSource = userDataSources.Item("Load");

                    try
                    {
                        loadDataSource.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDataSource);

                    }

                }
                catch (Exception)
                {
                    // Reached when the source is missing. It is created as a short number of
                    // length 5 and set to "0", and a failed write is ignored.
                    var loadDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        loadDataSource.ValueEx = "0";
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDataSource);

                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    // The form is released after its data source objects, in reverse order of
                    // acquisition.
                    Memory.ReleaseComObject(form);

                }
            }
            catch (Exception)
            {
                throw;
            }
            #endregion
        }

        /// <summary>
        /// Rebuilds the document from the loaded form, writes it back, then locks the default
        /// batch-size row. Errors are displayed but cannot cancel a load that has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = UDO.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                
                var form = businessObjectInfo.CurrentForm;
                
               
                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    (TemporaryData as UIUDOBean).LoadToForm(form);
                    SetBatchSizeMatrix(form,TemporaryData);
                    
                  
                }
                
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // If writing values left the form in update mode, it is put back into OK mode,
                    // so a freshly loaded record is not shown as changed.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }

                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for the costs comparison form type. Exceptions are rethrown unchanged.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region

            try
            {
                // Only events from the "DORBEFEN_CostsComp" form type reach the handlers above.
                bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
                return result;
            }
            catch
            {
                throw;
            }
            #endregion
        }

        /// <summary>
        /// Locks the quantity cells of the default example batch-size row in matrix "DORBEFEN_CMP1".
        /// The document must already be loaded from the form.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form,  ICostsComparison udo)
        {
            // Item, Matrix and CommonSetting are each separate COM objects, and all four are
            // released in the finally block even on the early return.
            Items items = form.Items;
            Item oItem = items.Item("DORBEFEN_CMP1");
            Matrix matrix = (oItem.Specific as Matrix);
            CommonSetting matrixCommon = matrix.CommonSetting;
            try
            {
                int count = udo.ExampleBatchSizes.Count;
                // Document lines are 0-based and matrix rows 1-based, so line index i maps to row
                // i + 1. For example, a default at index 2 locks row 3.
                for (int i = 0; i < count; i++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(i);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        // Columns 3 and 4 of that row become read-only.
                        matrixCommon.SetCellEditable(i + 1, 3, false);
                        matrixCommon.SetCellEditable(i + 1, 4, false);
                        // Stops at the first line marked "Y", so later default lines are left
                        // editable. If no line is marked, the matrix is unchanged.
                        return;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(matrixCommon);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(oItem);
                Memory.ReleaseComObject(items);
            }
        }

    }
    
}
