/*
 * Handles data events of the costs comparison form. Before an add, update or delete, it builds a
 * new costs comparison document from the form and cancels the event with the document's
 * ErrorDescription when the check fails. After an add, and before an allowed delete, it clears the
 * BatchSize and BomCode user data sources. A load resets a Load flag to 0, and a completed update
 * sets it to 1. An update spans two calls: OnFormDataUpdateBefore stores the document and form in
 * TemporaryData and TemporaryForm, and OnFormDataUpdateAfter reuses them, so the before handler
 * must run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The attribute and HandleEvent both key on the same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document object is created on every add, so values from an earlier event do
            // not carry into this check.
            TemporaryData = UdoFactoryClass
                .CreateDocument("", ObjectTypes.Costs_Comparison) as
                ICostsComparison;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                //Freeze for better performance
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false when the document rejects the form data, and
                // SetBubbleEvent(false, ...) then stops the add with the document's
                // ErrorDescription.
                if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                // An exception also cancels the add, so a failure while loading or checking the
                // data stops it as well.
                SetBubbleEvent(false, exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Runs on every path, so the form is unfrozen even when loading or checking
                // throws.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource ds = form.DataSources;
            UserDataSources uds = ds.UserDataSources;
            // Both lookups sit outside the try, so a missing data source throws from this handler
            // instead of being swallowed by the empty catch below.
            UserDataSource udsBatchSize = uds.Item("BatchSize");
            UserDataSource udsBomCode = uds.Item("BomCode");
            try
            {
                udsBatchSize.ValueEx = "";
                udsBomCode.ValueEx = "";
            }
            catch { }
            finally
            {
                // Released in reverse order of acquisition, child objects before the form they
                // came from.
                Memory.ReleaseComObject(udsBomCode);
                Memory.ReleaseComObject(udsBatchSize);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass
                .CreateDocument("", ObjectTypes.Costs_Comparison) as
                ICostsComparison;
            // Kept in a field rather than a local because OnFormDataUpdateAfter works on the same
            // form reference.
            TemporaryForm = businessObjectInfo.CurrentForm;
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!(TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    // Marks that the update will not go ahead, which decides in the finally block
                    // whether the form is released here.
                    cancelled = true;
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
                cancelled = true;
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // Releasing the form on the success path would leave OnFormDataUpdateAfter holding
                // a released object in TemporaryForm.
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Relies on TemporaryData and TemporaryForm set in OnFormDataUpdateBefore; the form was
        /// left frozen there only on its own path, and it is released here, or in the before
        /// handler when the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            DataSource ds = TemporaryForm.DataSources;
            UserDataSources uds = ds.UserDataSources;
            try
            {
                // Any error from Add is ignored, for example when OnFormDataLoadBefore has already
                // created "Load", so the lookup below finds the data source either way.
                try { uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch { }
                try
                {
                    (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                    TemporaryForm.Freeze(false);
                }
                catch (Exception exc)
                {
                    // A failure here is only passed to RegisterError and no bubble event is set,
                    // so the update itself is not cancelled, but the form is still unfrozen.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                UserDataSource udsBatchSizeCalulate = uds.Item("Load");
                try
                {
                    // Sets the Load flag to 1 after an update, while OnFormDataLoadBefore sets it
                    // to 0.
                    udsBatchSizeCalulate.ValueEx = "1";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(udsBatchSizeCalulate);
                }
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                // Releases the form that OnFormDataUpdateBefore kept when the update went ahead.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass
                .CreateDocument("", ObjectTypes.Costs_Comparison) as
                ICostsComparison;

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);
                // CanDelete decides on the document loaded from the form; a false result cancels
                // the delete with its ErrorDescription.
                if (!TemporaryData.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    // The BatchSize and BomCode fields are cleared only when the delete is
                    // allowed, the same reset done after an add.
                    DataSource ds = form.DataSources;
                    UserDataSources uds = ds.UserDataSources;
                    UserDataSource udsBatchSize = uds.Item("BatchSize");
                    UserDataSource udsBomCode = uds.Item("BomCode");
                    try
                    {
                        udsBatchSize.ValueEx = "";
                        udsBomCode.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(udsBomCode);
                        Memory.ReleaseComObject(udsBatchSize);
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }

                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is done after a delete.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource ds = form.DataSources;
            UserDataSources uds = ds.UserDataSources;
            try
            {
                // If the form has no "Load" data source yet, this lookup throws and control moves
                // to the catch that creates it.
                UserDataSource udsLoad = uds.Item("Load");
                try
                {
                    udsLoad.ValueEx = "0";
                }
                finally
                {
                    Memory.ReleaseComObject(udsLoad);
                }
            }
            catch
            {
                // Created here with length 5 and set to 0, so later lookups by name, including the
                // one in OnFormDataUpdateAfter, find it.
                UserDataSource udsLoad = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    try { udsLoad.ValueEx = "0"; }
                    catch { }
                }
                finally
                {
                    Memory.ReleaseComObject(udsLoad);
                }
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            // The document reads the loaded values from the form and writes its own state back,
            // and the batch-size matrix is then locked according to its lines.
            TemporaryData = UdoFactoryClass
                .CreateDocument("", ObjectTypes.Costs_Comparison) as
                ICostsComparison;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);
                (TemporaryData as UIUDOBean).LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);                }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // If filling the form left it in update mode, OK mode is restored so a record that
                // was only loaded is not shown as changed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for the costs comparison form type, the same string the
            // EnableEvent attribute names.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            Items items = form.Items;
            // The matrix item "DORBEFEN_CMP1" has its rows matched to ExampleBatchSizes lines by
            // the loop below.
            Item item = items.Item("DORBEFEN_CMP1");
            SAPbouiCOM.Matrix mtxBOM = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting commonSetting = mtxBOM.CommonSetting;
            try
            {
                // The loop checks lines 0 to Count - 1; with no line, nothing is locked. Only the
                // first default line is locked.
                for (int i = udo.ExampleBatchSizes.Count - 1,  j = 0; j <= i; j++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(j);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        // Matrix rows start at 1 and document lines at 0, so a default at line
                        // index 2 locks columns 3 and 4 of matrix row 3.
                        commonSetting.SetCellEditable(j + 1,3,false);
                        commonSetting.SetCellEditable(j + 1, 4, false);
                        // Stops at the first default line; any later line also marked "Y" stays
                        // editable.
                        break;
                    }
                    
                }
            }
            finally
            {
                // The COM objects are released in reverse order of acquisition, even if a cell
                // update throws.
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(mtxBOM);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
