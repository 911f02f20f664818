/*
 * Handles the add, update, delete and load data events of the costs comparison form, where
 * HandleEvent accepts only forms of type "DORBEFEN_CostsComp". Before an add, update or delete, a
 * fresh costs comparison document is filled from the form and checked, and a failed check cancels
 * the event with the document's error text. After an add, and before an allowed delete, the
 * "BatchSize" and "BomCode" user data sources are cleared. Updates share state:
 * OnFormDataUpdateBefore stores the form and document in TemporaryForm and TemporaryData, and
 * OnFormDataUpdateAfter reuses and releases them. The "Load" user data source is set to "0" before
 * a load and to "1" after an update, and each load writes the document back and locks the default
 * batch size row.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbouiCOM;
using System;
using Form = SAPbouiCOM.Form;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Validates a new document before it is added, and cancels the add if the check fails or
        /// anything throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new document is created for each event and replaces whatever TemporaryData
                // held from an earlier event.
                TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                var form = businessObjectInfo.CurrentForm;
                {
                    try
                    {
                        // Freezing stops redrawing while values are read and written; the finally
                        // block unfreezes even when loading fails.
                        form.Freeze(true);
                        (TemporaryData as UIUDOBean).LoadFromForm(form);
                        // When LoadToFormBeforeAdd returns false, passing false to SetBubbleEvent
                        // stops the add and reports the document's ErrorDescription.
                        if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                            SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    }
                    catch (Exception ex)
                    {
                        // An exception also cancels the add, and the message is logged and shown
                        // to the user.
                        SetBubbleEvent(false, ex.Message);
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The form is released here because nothing after this handler reuses this
                        // reference.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful add, blanks the "BatchSize" and "BomCode" user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                {
                    var dataSources = form.DataSources;
                    {
                        var userDS = dataSources.UserDataSources;
                        {
                            var batchSizeDataSource = userDS.Item("BatchSize");
                            var udsBomCodeDataSource = userDS.Item("BomCode");
                            try
                            {
                                // Any failure while blanking the values is swallowed, so this step
                                // can never turn a completed add into an error.
                                batchSizeDataSource.ValueEx = "";
                                udsBomCodeDataSource.ValueEx = "";
                            }
                            catch
                            { }
                            finally
                            {
                                // COM references are released in the reverse order they were
                                // taken, with the form last.
                                Memory.ReleaseComObject(udsBomCodeDataSource);
                                Memory.ReleaseComObject(batchSizeDataSource);
                                Memory.ReleaseComObject(userDS);
                                Memory.ReleaseComObject(dataSources);
                                Memory.ReleaseComObject(form);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates the document before an update, and keeps the form and document for
        /// OnFormDataUpdateAfter when the update goes ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                // The form is kept in TemporaryForm because OnFormDataUpdateAfter reuses it
                // together with TemporaryData; that handler releases it, so it is released here
                // only when the update is cancelled.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // This flag records whether the update was stopped, which decides whether the form
                // is released in the finally block below.
                bool cancelled = false;
                {
                    try
                    {
                        TemporaryForm.Freeze(true);
                        (TemporaryData as UIUDOBean).LoadFromForm(TemporaryForm);
                        // When LoadToFormBeforeUpdate returns false, the update is cancelled with
                        // the document's error text.
                        if (!(TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                        {
                            cancelled = true;
                            SetBubbleEvent(false, TemporaryData.ErrorDescription);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception counts as a cancellation too, so the form is released here
                        // and not left for the after handler.
                        cancelled = true;
                        SetBubbleEvent(false, ex.Message);
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        TemporaryForm.Freeze(false);
                        if (cancelled)
                            Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the saved document back into the form and marks the "Load" user data source with
        /// "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // TemporaryForm and TemporaryData must already have been set by
                // OnFormDataUpdateBefore for this handler to work.
                DataSources dataSources = TemporaryForm.DataSources;
                UserDataSources userDS = dataSources.UserDataSources;

                try
                {
                    try
                    {
                        // Any failure here, for example when "Load" already exists, is ignored;
                        // the Item call below needs the data source to be present.
                        userDS.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch
                    {
                        // Ignore
                    }

                    // Errors from writing the document back are logged without being shown, and
                    // the form is unfrozen on both paths because the update itself has already
                    // happened.
                    try
                    {
                        (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception ex)
                    {
                        TemporaryForm.Freeze(false);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }

                    UserDataSource udsLoadDataSource = userDS.Item("Load");
                    try
                    {
                        // "1" here pairs with the "0" written by OnFormDataLoadBefore; a failure
                        // to set it is ignored and the reference is still released.
                        udsLoadDataSource.ValueEx = "1";
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(udsLoadDataSource);
                    }
                }
                finally
                {
                    // Releasing TemporaryForm here ends the ownership handed over by
                    // OnFormDataUpdateBefore.
                    Memory.ReleaseComObject(userDS);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks whether the document may be deleted, and clears the batch size and BOM code
        /// fields only when it may.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                var form = businessObjectInfo.CurrentForm;
                {
                    try
                    {
                        form.Freeze(true);
                        (TemporaryData as UIUDOBean).LoadFromForm(form);
                        // A false result from CanDelete cancels the delete with the document's
                        // ErrorDescription.
                        if (!TemporaryData.CanDelete())
                            SetBubbleEvent(false, TemporaryData.ErrorDescription);
                        else
                        {
                            var dataSources = form.DataSources;
                            {
                                var userDS = dataSources.UserDataSources;
                                {
                                    var batchSizeDataSource = userDS.Item("BatchSize");
                                    var udsBomCodeDataSource = userDS.Item("BomCode");
                                    try
                                    {
                                        batchSizeDataSource.ValueEx = "";
                                        udsBomCodeDataSource.ValueEx = "";
                                    }
                                    catch
                                    { }
                                    finally
                                    {
                                        // The form itself is not released in this block; the outer
                                        // finally releases it after unfreezing.
                                        Memory.ReleaseComObject(udsBomCodeDataSource);
                                        Memory.ReleaseComObject(batchSizeDataSource);
                                        Memory.ReleaseComObject(userDS);
                                        Memory.ReleaseComObject(dataSources);
                                    }
                                }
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
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets the "Load" user data source to "0" before a record is loaded, creating it first
        /// if needed.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                {
                    var dataSources = form.DataSources;
                    {
                        var userDataSources = dataSources.UserDataSources;
                        {
                            try
                            {
                                // Item throws when "Load" does not exist, and that exception sends
                                // control to the catch block below.
                                UserDataSource udsLoad = userDataSources.Item("Load");
                                {
                                    try
                                    {
                                        udsLoad.ValueEx = "0";
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(udsLoad);
                                    }
                                }
                            }
                            catch
                            {
                                // The data source is created as a short number of size 5 and set
                                // to "0", and a failure to set the value is ignored.
                                UserDataSource udsAdd = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                                {
                                    try
                                    {
                                        try
                                        {
                                            udsAdd.ValueEx = "0";
                                        }
                                        catch { }
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(udsAdd);
                                    }
                                }
                            }
                            finally
                            {
                                // The form and its data source collections are released whichever
                                // branch ran.
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSources);
                                Memory.ReleaseComObject(form);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the document from the loaded form, writes it back and locks the cost cells of
        /// the default batch size row.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                var form = businessObjectInfo.CurrentForm;
                {
                    try
                    {
                        form.Freeze(true);
                        (TemporaryData as UIUDOBean).LoadFromForm(form);
                        (TemporaryData as UIUDOBean).LoadToForm(form);
                        // SetBatchSizeMatrix needs the document just loaded from this same form,
                        // so it has to run after LoadFromForm.
                        SetBatchSizeMatrix(form, TemporaryData);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // If writing values back left the form in update mode, it is set back to
                        // OK mode so the freshly loaded record does not show as changed.
                        if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                            form.Mode = BoFormMode.fm_OK_MODE;
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_CostsComp" are handled; this must match the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Locks the cost cells of the default example batch size row in matrix "DORBEFEN_CMP1". The
        /// caller must have loaded udo from the same form.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            var items = form.Items;
            {
                var matrixItem = items.Item("DORBEFEN_CMP1");
                var matrix = matrixItem.Specific as Matrix;
                var matrixComSetting = matrix.CommonSetting;
                {
                    try
                    {
                        // The loop runs n from 0 to the last line index, and an empty
                        // ExampleBatchSizes collection skips it entirely because i starts at -1.
                        for (int i = udo.ExampleBatchSizes.Count - 1, n = 0; n <= i; n++)
                        {
                            udo.ExampleBatchSizes.SetCurrentLine(n);
                            if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                            {
                                matrixComSetting.SetCellEditable(n + 1, 3, false);
                                matrixComSetting.SetCellEditable(n + 1, 4, false);
                                // The loop stops at the first line marked "Y", so only one row is
                                // ever locked.
                                break;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                    finally
                    {
                        // Releases run in reverse order of acquisition, and this finally block
                        // runs even when locking throws.
                        Memory.ReleaseComObject(matrixComSetting);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(matrixItem);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
        }
    }
}
