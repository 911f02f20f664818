/*
 * Handles the add, update, delete and load data events of the costs comparison form by routing
 * them through a costs comparison UDO document. Each handler that needs the document creates a
 * fresh one into TemporaryData and fills it from the form with LoadFromForm. When the document's
 * checks fail, the handler cancels the event with SetBubbleEvent and the document's
 * ErrorDescription. The update pair shares state: the before handler keeps the form in
 * TemporaryForm, and the after handler writes the document back into that form and releases it.
 * The load pair sets a "Load" user data source, and the load-after handler also locks the default
 * batch size row in the matrix.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The form type string here is the same one HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false or anything throws, so the record
        /// is only added after the document accepts the form's data.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // If the factory result is not an ICostsComparison, the `as` cast yields null and the
            // first cast below throws inside the try, which cancels the add.
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the document reads and writes it; the finally block
                // unfreezes it on every path before releasing it.
                form.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(form);
                if (!((UIUDOBean)TemporaryData).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, ((IUDOBean)TemporaryData).ErrorDescription);
                }
            }
            catch (System.Exception exception)
            {
                // An exception cancels the event first, then is logged and shown to the user.
                SetBubbleEvent(false, exception.Message);
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, clears the BatchSize and BomCode user data sources so the next
        /// entry does not start with the previous values; any failure while clearing is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var datasources = form.DataSources;
            var userdatasources = datasources.UserDataSources;
            var batchSizeUserDataSource = userdatasources.Item("BatchSize");
            var bomUserDataSource = userdatasources.Item("BomCode");
            try
            {
                batchSizeUserDataSource.ValueEx = "";
                bomUserDataSource.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                // Releases the COM wrappers in reverse order of acquisition, the form last.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomUserDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeUserDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Follows the same validation path as the add handler, but keeps the form for the matching
        /// after-update handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CostsComparison) as ICostsComparison;
            // Stored on the handler, not released here unless the update is cancelled, because the
            // update-after handler reads and releases this same form.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Set on both failure paths so the finally block releases the form here, rather than
            // leaving it for the after-update handler.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(TemporaryForm);
                if (!((UIUDOBean)TemporaryData).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    SetBubbleEvent(false, ((IUDOBean)TemporaryData).ErrorDescription);
                }
            }
            catch (System.Exception exception)
            {
                cancelled = true;
                SetBubbleEvent(false, exception.Message);
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses the TemporaryForm and TemporaryData left by the before-update handler, not
        /// businessObjectInfo, so it depends on that handler having run first.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var datasources = TemporaryForm.DataSources;
            var userdatasources = datasources.UserDataSources;
            try
            {
                // Any failure of Add is ignored, and the Item lookup below then reads whichever
                // "Load" source exists.
                try { userdatasources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch { }
                try
                {
                    ((UIUDOBean)TemporaryData).LoadToForm(TemporaryForm);
                    // Unfreezes on both the success and failure paths; an error here is only
                    // registered and does not cancel anything, because the update has already
                    // happened.
                    TemporaryForm.Freeze(false);
                }
                catch (System.Exception exception)
                {
                    TemporaryForm.Freeze(false);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                // Marks the form with "1" after the reload, while the load-before handler sets
                // "0".
                var userdatasource = userdatasources.Item("Load");
                try { userdatasource.ValueEx = "1"; }
                catch { }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                // Ends the lifetime of the form stored by the before-update handler.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Blocks the delete when CanDelete returns false; otherwise it clears BatchSize and
        /// BomCode before the delete continues.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(form);
                if (!((IUDOBean)TemporaryData).CanDelete())
                {
                    SetBubbleEvent(false, ((IUDOBean)TemporaryData).ErrorDescription);
                }
                else
                {
                    // These wrappers are only fetched and released on the allowed path; the form
                    // itself is released in the outer finally.
                    var datasources = form.DataSources;
                    var userdatasources = datasources.UserDataSources;
                    var batchSizeUserDataSource = userdatasources.Item("BatchSize");
                    var bomUserDataSource = userdatasources.Item("BomCode");
                    try
                    {
                        batchSizeUserDataSource.ValueEx = "";
                        bomUserDataSource.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomUserDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeUserDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                    }
                }
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is needed after a delete.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Sets "Load" to "0" before a record loads, and creates the source when the Item lookup
        /// throws.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var datasources = form.DataSources;
            var userdatasources = datasources.UserDataSources;
            try
            {
                var udsLoad = userdatasources.Item("Load");
                try
                {
                    udsLoad.ValueEx = "0";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsLoad);
                }
            }
            catch
            {
                // Created with size 5, while the after-update handler adds it with size 1.
                var udsLoad = userdatasources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    udsLoad.ValueEx = "0";
                }
                catch
                {
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsLoad);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Rebuilds the document from the loaded form, writes its values back, then locks the
        /// default batch size row.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(form);
                ((UIUDOBean)TemporaryData).LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (System.Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // Writing values back can switch the form into update mode, so it is reset to OK
                // mode and the freshly loaded record does not show as edited.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from the costs comparison form type are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Finds the first example batch size line whose U_IsDefault is "Y" and makes columns 3 and
        /// 4 of that matrix row read-only. Document lines are zero-based and matrix rows one-based:
        /// a default at index 2 locks row 3. The loop stops at the first default, and when no line
        /// is "Y" the matrix is left unchanged.
        /// </summary>
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, ICostsComparison udo)
        {
            var items = form.Items;
            var item = items.Item("DORBEFEN_CMP1");
            var matrix = item.Specific as Matrix;
            var matrixCommonSettings = matrix.CommonSetting;
            try
            {
                for (int i = 0, count = udo.ExampleBatchSizes.Count; i < count; i++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(i);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        matrixCommonSettings.SetCellEditable(i + 1, 3, false);
                        matrixCommonSettings.SetCellEditable(i + 1, 4, false);
                        break;
                    }
                }
            }
            finally
            {
                // The wrappers are released even if a cell update throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixCommonSettings);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
