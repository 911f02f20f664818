/*
 * Handles add, update, delete and load data events for the costs comparison form
 * "DORBEFEN_CostsComp" in the SAP Business One UI API. Each handler that validates first builds a
 * fresh costs comparison document in TemporaryData and fills it from the form. If validation fails
 * or throws, the handler cancels the event through SetBubbleEvent with the error text. The update
 * pair shares TemporaryData and TemporaryForm across its two calls. A "Load" user data source is
 * set to "0" before a load and to "1" after an update reload, and COM objects taken from the form
 * are released in finally blocks.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.BillOfMaterials;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The same form type string is compared in HandleEvent, so both must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler() { }

        /// <summary>
        /// Fills a new document from the form and lets LoadToFormBeforeAdd validate it; a false
        /// result cancels the add with the document's ErrorDescription. The freeze is always undone
        /// in the finally block, so a failing check never leaves the form frozen.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Document) as ICostsComparison;
            var cForm = businessObjectInfo.CurrentForm;
            try
            {
                cForm.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(cForm);

                if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(cForm))
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
            }
            catch (Exception ex)
            {
                // The add is cancelled first and then the error is logged and shown to the user.
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                cForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cForm);
            }
        }

        /// <summary>
        /// After a successful add, the BatchSize and BomCode user data sources are cleared so the
        /// next entry on the form starts without them. Errors while clearing are ignored, and the
        /// COM objects are released in the reverse order of acquisition.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var cForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource cDataSources = cForm.DataSources;
            UserDataSources cUserDataSources = cDataSources.UserDataSources;

            UserDataSource UBatchSize = cUserDataSources.Item("BatchSize");
            UserDataSource UBomCode = cUserDataSources.Item("BomCode");

            try
            {
                UBatchSize.ValueEx = "";
                UBomCode.ValueEx = "";
            }
            catch { }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UBomCode);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UBatchSize);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cUserDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Document) as ICostsComparison;
            // Unless the update is cancelled, the form is kept in TemporaryForm rather than released here, because
            // OnFormDataUpdateAfter reuses it together with TemporaryData and releases it there.
            // That handler therefore depends on this one having run first for the same form.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // cancelled records whether this handler vetoed the update; only in that case is the
            // form released here instead of in OnFormDataUpdateAfter.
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
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Writes the document validated in OnFormDataUpdateBefore back to the stored form, then
        /// marks Load as "1". Errors from LoadToForm go to RegisterError rather than
        /// RegisterErrorAndDisplay, and the update is not cancelled at this point.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.DataSource cDataSources = TemporaryForm.DataSources;
            UserDataSources cUserDataSources = cDataSources.UserDataSources;
            try
            {
                try
                {
                    // Any exception from Add, such as when "Load" already exists on the form, is
                    // swallowed, so this step only creates the source when it is missing.
                    cUserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                    // The form is unfrozen on both the success and the error path, so the release
                    // in the outer finally never leaves it frozen.
                    TemporaryForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                // "1" here contrasts with the "0" written by OnFormDataLoadBefore.
                UserDataSource Load = cUserDataSources.Item("Load");
                try { Load.ValueEx = "1"; }
                catch { }
                finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Load); }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cUserDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cDataSources);
                // Releasing TemporaryForm here completes the handoff begun in
                // OnFormDataUpdateBefore.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Deletion is cancelled when CanDelete returns false for the document read from the form.
        /// Otherwise BatchSize and BomCode are cleared before the delete goes ahead, as after an
        /// add.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Document) as ICostsComparison;
            var cForm = businessObjectInfo.CurrentForm;
            try
            {
                cForm.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(cForm);
                if (!TemporaryData.CanDelete())
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                else
                {
                    SAPbouiCOM.DataSource cDataSources = cForm.DataSources;
                    UserDataSources cUserDataSources = cDataSources.UserDataSources;

                    UserDataSource UBatchSize = cUserDataSources.Item("BatchSize");
                    UserDataSource UBomCode = cUserDataSources.Item("BomCode");
                    try
                    {
                        UBatchSize.ValueEx = "";
                        UBomCode.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UBomCode);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UBatchSize);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cUserDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cDataSources);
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
                cForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cForm);
            }
        }

        /// <summary>
        /// Deletion needs no follow-up work.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Resets the "Load" flag to "0" before a record is loaded. If Item("Load") throws because
        /// the source is absent, the catch block creates it and sets the value there.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var cForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource cDataSources = cForm.DataSources;
            UserDataSources cUserDataSources = cDataSources.UserDataSources;
            try
            {
                UserDataSource UDload = cUserDataSources.Item("Load");
                try
                {
                    UDload.ValueEx = "0";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UDload);
                }
            }
            catch
            {
                // This creates the source with size 5, whereas OnFormDataUpdateAfter adds it with
                // size 1; whichever handler creates it first decides the size. An exception from
                // this Add is not caught here and propagates after the finally block runs.
                UserDataSource UDload = cUserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    UDload.ValueEx = "0";
                }
                catch { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UDload);

                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cUserDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cForm);
            }
        }

        /// <summary>
        /// Rebuilds the document from the newly loaded form, writes it back through LoadToForm, and
        /// then locks the default batch-size row. Errors are shown to the user but do not cancel
        /// anything, because the load has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Document) as ICostsComparison;
            var cForm = businessObjectInfo.CurrentForm;
            try
            {
                cForm.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(cForm);
                (TemporaryData as UIUDOBean).LoadToForm(cForm);
                SetBatchSizeMatrix(cForm, TemporaryData);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // If writing the values left the form in update mode, it is set back to OK mode so
                // the just-loaded record does not appear modified. This runs even when loading
                // threw.
                if (cForm.Mode == BoFormMode.fm_UPDATE_MODE) cForm.Mode = BoFormMode.fm_OK_MODE; 
                cForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cForm);
            }
        }

        /// <summary>
        /// Only events from the form type "DORBEFEN_CostsComp" are processed; any other form type
        /// returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = true;
            result = businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
            return result;
        }

        /// <summary>
        /// Finds the first ExampleBatchSizes line whose U_IsDefault is "Y" and makes matrix columns
        /// 3 and 4 read-only on that row. Other rows are not touched, so no cell is made editable
        /// again here.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form,ICostsComparison udo) 
        {
            var formItems = form.Items;
            var formItem = formItems.Item("DORBEFEN_CMP1");
            var cDokWKoszty = formItem.Specific as Matrix;
            var cCommonSetting = cDokWKoszty.CommonSetting;
            try
            {
                // With an empty collection, col is -1 and the loop does not run. The loop bound
                // includes col, so every line up to the last one is checked.
                int col = udo.ExampleBatchSizes.Count - 1;
                for (int i = 0; i <= col; i++)
                {
                    // SetCurrentLine moves the collection cursor, so U_IsDefault on the next line
                    // reads line i.
                    udo.ExampleBatchSizes.SetCurrentLine(i);
                    var isDefault = udo.ExampleBatchSizes.U_IsDefault;
                    if (isDefault == "Y")
                    {
                        // Collection lines are zero-based and matrix rows one-based; a default at
                        // index 2 locks matrix row 3.
                        cCommonSetting.SetCellEditable(i + 1, 3, false);
                        cCommonSetting.SetCellEditable(i + 1, 4, false);
                        // Only the first default line is locked; any later line marked "Y" keeps
                        // its current editability.
                        break;
                    }
                }
            }
            finally
            {
                // Released in the reverse order from how they were taken from the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cCommonSetting);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cDokWKoszty);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItems);
            }
        }
    }
}
