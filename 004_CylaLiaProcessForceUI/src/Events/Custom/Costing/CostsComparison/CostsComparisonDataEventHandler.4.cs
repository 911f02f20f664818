/*
 * Handles the add, update, delete and load data events of the DORBEFEN_CostsComp form. Each
 * before-handler builds a fresh ICostsComparison document, fills it from the form and lets it
 * check or adjust the form; when it refuses, the event is cancelled through SetBubbleEvent with
 * the document's ErrorDescription or the exception message. The update pair shares state:
 * OnFormDataUpdateBefore stores the document in TemporaryData and the form in TemporaryForm, and
 * OnFormDataUpdateAfter reuses and releases them, so the two must run in that order. User data
 * sources are reset along the way: BatchSize and BomCode are cleared after an add and before a
 * permitted delete, and the Load flag is set to 0 before a load and to 1 after an update.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document is created on every event, so nothing from an earlier event carries
            // into this check.
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OCPC) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while the document reads and writes it, and the finally block
                // unfreezes it even when loading throws.
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd rejects the add, and the document's
                // ErrorDescription becomes the message for the cancelled event.
                if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so a failure during the check stops the add
                // instead of letting it go on.
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var batchSize = userDataSources.Item("BatchSize");
            var bomCode = userDataSources.Item("BomCode");
            try
            {
                // After the add both inputs are cleared to empty; an error while setting them is
                // swallowed, and all the COM objects are still released in the finally block.
                batchSize.ValueEx = "";
                bomCode.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(bomCode);
                Memory.ReleaseComObject(batchSize);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OCPC) as ICostsComparison;
            // Unless the update is cancelled, the form is kept in TemporaryForm and is not released here, because
            // OnFormDataUpdateAfter reuses it together with TemporaryData and releases it itself.
            // Releasing it here would leave that handler with a dead COM reference.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // The cancelled flag decides in the finally block whether this handler releases
            // TemporaryForm or leaves that to OnFormDataUpdateAfter.
            var cancelled = false;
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
            catch (System.Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing happens on both paths, so when the update goes on, the form reaches
                // OnFormDataUpdateAfter unfrozen.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // TemporaryForm and TemporaryData come from OnFormDataUpdateBefore, so this handler
            // depends on that one having run for the same update without releasing the form.
            var dataSources = TemporaryForm.DataSources;
            var userDataSources = dataSources.UserDataSources;
            try
            {
                try
                {
                    // The add is wrapped so that a Load data source that already exists, such as
                    // one created in OnFormDataLoadBefore, does not stop the handler.
                    userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }

                try
                {
                    (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                    // The form is unfrozen on success and on failure; a failed reload is
                    // registered without the display call used elsewhere and does not undo the
                    // finished update.
                    TemporaryForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                var load = userDataSources.Item("Load");
                try
                {
                    // Load becomes 1 after an update, while OnFormDataLoadBefore sets it to 0, so
                    // the flag differs depending on which of the two handlers last ran.
                    load.ValueEx = "1";
                }
                catch
                {
                }
                Memory.ReleaseComObject(load);
            }
            finally
            {
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                // This release ends the ownership handed over by OnFormDataUpdateBefore;
                // TemporaryData itself is not cleared.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OCPC) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);
                // CanDelete judges the document loaded from the form; when it refuses, the delete
                // is cancelled and the data sources are left untouched.
                if (!TemporaryData.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    // Only when deletion is allowed are BatchSize and BomCode cleared, the same
                    // reset done after an add.
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var batchSize = userDataSources.Item("BatchSize");
                    var bomCode = userDataSources.Item("BomCode");
                    try
                    {
                        try
                        {
                            batchSize.ValueEx = "";
                            bomCode.ValueEx = "";
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(bomCode);
                        Memory.ReleaseComObject(batchSize);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (System.Exception ex)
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
        /// Nothing is done after a delete, since the reset already happened in
        /// OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            try
            {
                // Item throws when Load does not exist yet, which is the usual way into the catch
                // block that creates it with the value 0.
                var load = userDataSources.Item("Load");
                try
                {
                    load.ValueEx = "0";
                }
                finally
                {
                    Memory.ReleaseComObject(load);
                }
            }
            catch
            {
                // Load is created here with size 5, while OnFormDataUpdateAfter creates it with
                // size 1, so whichever handler runs first fixes its size.
                UserDataSource load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    try
                    {
                        load.ValueEx = "0";
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(load);
                }
            }
            finally
            {
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Once a record is loaded, the document is rebuilt from the form, written back, and
            // then used to lock the default row of the batch size matrix.
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OCPC) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);
                (TemporaryData as UIUDOBean).LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // If the load left the form in update mode, it is put back into OK mode before
                // unfreezing, so a freshly loaded record does not show as changed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_CostsComp are handled; every other form is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            var items = form.Items;
            var item = items.Item("DORBEFEN_CMP1");
            Matrix mtx = item.Specific as Matrix;
            var setting = mtx.CommonSetting;
            try
            {
                for (var i = 0; i < udo.ExampleBatchSizes.Count; i++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(i);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        setting.SetCellEditable((i + 1), 3, false);
                        setting.SetCellEditable((i + 1), 4, false);
                        break;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(setting);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
