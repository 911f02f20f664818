/*
 * Handles the add, update, delete and load data events of the form whose type is
 * "DORBEFEN_CostsComp", moving values between that form and a costs-comparison document object
 * built by the UDO factory. The before-events build a fresh TemporaryData, fill it from the form
 * while the form is frozen, and cancel the event through SetBubbleEvent when validation returns
 * false or throws. An update is split across two calls: OnFormDataUpdateBefore stores the form in
 * TemporaryForm, and OnFormDataUpdateAfter reuses it together with TemporaryData, so it relies on
 * the before-call having run for the same form. A "Load" user data source is set to "0" before a
 * load and "1" after an update. COM objects obtained from the form are released in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbobsCOM;
using SAPbouiCOM;
using UdoFactoryClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document object is created for each event, so no values from an earlier event
            // reach this validation.
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // The finally block unfreezes the form even when loading or validation throws.
                form.Freeze(true);

                (TemporaryData as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and shows the bean's ErrorDescription as the
                // reason.
                if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // A thrown exception also cancels the add, in addition to being logged and
                // displayed.
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var data = form.DataSources;
            var userdatasource = data.UserDataSources;

            var batchSizeValue = userdatasource.Item("BatchSize");
            var bomCodeValue = userdatasource.Item("BomCode");

            try
            {
                // After a successful add, the unbound BatchSize and BomCode fields are emptied;
                // any failure while clearing them is ignored.
                batchSizeValue.ValueEx = "";
                bomCodeValue.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                // Objects are released in the reverse order from which they were obtained,
                // starting with the two values and ending with the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCodeValue);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeValue);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(data);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// TemporaryData and TemporaryForm are kept on the handler because OnFormDataUpdateAfter
        /// reuses them. The form is released here only when the update is cancelled; otherwise
        /// OnFormDataUpdateAfter releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            // The form is kept in TemporaryForm rather than a local because OnFormDataUpdateAfter
            // writes back to it.
            TemporaryForm = businessObjectInfo.CurrentForm;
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
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // On success the form stays referenced for OnFormDataUpdateAfter, which releases
                // it; only a cancelled update releases it here.
                if (cancelled)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The method reads TemporaryForm instead of businessObjectInfo.CurrentForm, so it
            // depends on OnFormDataUpdateBefore having stored the form.
            var data = TemporaryForm.DataSources;
            var userdatasource = data.UserDataSources;

            try
            {
                try
                {
                    // Failures from Add are ignored, so the Item("Load") call below finds the
                    // source whether it is added here or already exists, for example from
                    // OnFormDataLoadBefore.
                    userdatasource.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                try
                {
                    (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                    TemporaryForm.Freeze(false);
                }
                catch (System.Exception err)
                {
                    TemporaryForm.Freeze(false);

                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
                }

                var loadValue = userdatasource.Item("Load");

                try
                {
                    // "1" marks that an update has completed. OnFormDataLoadBefore resets the flag
                    // to "0".
                    loadValue.ValueEx = "1";
                }
                catch
                {
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadValue);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(data);
                // Ends the hold on the form that OnFormDataUpdateBefore began.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                (TemporaryData as UIUDOBean).LoadFromForm(form);
                // CanDelete decides the outcome: false cancels the delete and shows the bean's
                // error text.
                if (!(TemporaryData).CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    // BatchSize and BomCode are cleared only when the delete is allowed to go
                    // ahead.
                    var data = form.DataSources;
                    var userdatasource = data.UserDataSources;

                    var batchSizeValue = userdatasource.Item("BatchSize");
                    var bomCodeValue = userdatasource.Item("BomCode");

                    try
                    {
                        batchSizeValue.ValueEx = "";
                        bomCodeValue.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCodeValue);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeValue);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(data);
                    }
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var data = form.DataSources;
            var userdatasource = data.UserDataSources;
            try
            {
                // If the "Load" source is missing, or setting its value fails, control goes to the
                // catch block, which creates the source and sets it to "0".
                var loadValue = userdatasource.Item("Load");
                try
                {
                    loadValue.ValueEx = "0";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadValue);
                }
            }
            catch
            {
                // The source is created here with size 5. OnFormDataUpdateAfter adds it with size
                // 1.
                var loadValue = userdatasource.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                try
                {
                    loadValue.ValueEx = "0";
                }
                catch
                {
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadValue);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(data);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read into a fresh bean and written straight back, so the form shows the
            // bean's version of the loaded record.
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                (TemporaryData as UIUDOBean).LoadFromForm(form);
                (TemporaryData as UIUDOBean).LoadToForm(form);
                // Runs after LoadToForm so that the matrix rows match the batch-size lines just
                // written.
                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // If loading left the form in update mode, it is reset to OK mode. Because this
                // runs in finally, the reset also happens after an exception.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the costs-comparison form type are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            var items = form.Items;
            var item = items.Item("DORBEFEN_CMP1");
            var matrix = item.Specific as Matrix;
            var setting = matrix.CommonSetting;

            try
            {
                // i is fixed at the last line index and l walks from 0 up to i. With Count 0, i is
                // -1 and the loop body never runs. Only the first line with U_IsDefault "Y" is
                // affected, because the loop then breaks.
                for (int i = udo.ExampleBatchSizes.Count - 1, l = 0; l <= i; l++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(l);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        setting.SetCellEditable(l + 1, 3, false);
                        setting.SetCellEditable(l + 1, 4, false);
                        break;
                    }
                }
            }
            finally
            {
                // Released from the innermost object (setting) outward to the form's item
                // collection.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(setting);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
