/*
 * Runs validation and form refreshes for the "DORBEFEN_CostsComp" form's data events through a
 * costs comparison document (TemporaryData) built fresh from the form in each handler that needs
 * one. Before add, update and delete, the document is read from the form and checked. A failed
 * check or an exception is reported through SetBubbleEvent(false, ...) with the error text.
 * Update-before parks the form in TemporaryForm, and update-after reloads the document into it and
 * releases it. A "Load" user data source is set to "0" before each load and "1" after each update.
 * Load-after refreshes the form and locks the default batch size row.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Reads the form into a new document, then lets LoadToFormBeforeAdd validate and write
        /// back. A false result turns the document's ErrorDescription into the event failure
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document replaces TemporaryData on each call, so nothing from an earlier event
            // carries over.
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while the document reads and writes it. The finally block
                // unfreezes it on every path, including exceptions.
                form.Freeze(true);
                TemporaryData.LoadFromForm(form);
                if (!TemporaryData.LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
            }
            catch (System.Exception e)
            {
                // An exception also fails the event, and the message is logged and shown to the
                // user.
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The form COM reference is released here whether or not the add succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After an add, the BatchSize and BomCode user data sources are emptied. Any error while
        /// setting them is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var datasource = form.DataSources;
            var userdatasources = datasource.UserDataSources;
            var batchSizeDataSource = userdatasources.Item("BatchSize");
            var bomCode = userdatasources.Item("BomCode");
            try
            {
                batchSizeDataSource.ValueEx = "";
                bomCode.ValueEx = "";
            }
            catch 
            {
            }
            finally
            {
                // COM objects are released in the reverse order they were obtained, from the data
                // source item up to the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCode);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// The form is kept in TemporaryForm rather than a local because OnFormDataUpdateAfter
        /// reuses both it and TemporaryData.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Tracks whether the update was refused. Only then is TemporaryForm released here;
            // otherwise OnFormDataUpdateAfter releases it.
            var cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryData.LoadFromForm(TemporaryForm);
                if (!TemporaryData.LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // On success the form must stay alive for OnFormDataUpdateAfter, so it is not
                // released.
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Uses TemporaryForm and TemporaryData from OnFormDataUpdateBefore and ignores
        /// businessObjectInfo, so it relies on that handler having run first and succeeded.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var datasource = TemporaryForm.DataSources;
            var userdatasources = datasource.UserDataSources;
            try
            {
                try
                {
                    // Creates the "Load" source with length 1 if it is missing. The exception from
                    // Add when it already exists is swallowed.
                    userdatasources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                    // Writes the document held since update-before back into the form.
                    // Freeze(false) is called on both the success and the error path.
                    TemporaryData.LoadToForm(TemporaryForm);
                    TemporaryForm.Freeze(false);
                }
                catch (System.Exception e)
                {
                    TemporaryForm.Freeze(false);
                    // Errors are logged without the display variant used elsewhere, and the update
                    // is not reported as failed.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                var loadWhenEvents = userdatasources.Item("Load");
                try
                {
                    // "1" marks that an update has completed. OnFormDataLoadBefore resets it to
                    // "0".
                    loadWhenEvents.ValueEx = "1";
                }
                catch { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadWhenEvents);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
                // Ends the TemporaryForm reference taken in OnFormDataUpdateBefore.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Deletion is refused with the document's ErrorDescription when CanDelete returns false.
        /// Otherwise BatchSize and BomCode are cleared, as after an add.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                TemporaryData.LoadFromForm(form);
                if (!TemporaryData.CanDelete())
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                else
                {
                    // These data sources are fetched only when deletion is allowed, and they are
                    // released in the inner finally.
                    var datasource = form.DataSources;
                    var userdatasources = datasource.UserDataSources;
                    var batchSizeDataSource = userdatasources.Item("BatchSize");
                    var bomCode = userdatasources.Item("BomCode");
                    try
                    {
                        batchSizeDataSource.ValueEx = "";
                        bomCode.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCode);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
                    }
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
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
        /// <summary>
        /// Sets "Load" to "0" before each load. Item throws when the source does not exist, and the
        /// catch then creates it with length 5 and sets the same value.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var datasource = form.DataSources;
            var userdatasources = datasource.UserDataSources;
            try
            {
                var load = userdatasources.Item("Load");
                try
                {
                    load.ValueEx = "0";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                }
            }
            catch
            {
                // This Add is not wrapped, so a failure here leaves the handler after the outer
                // finally runs.
                var loadWhenEvents = userdatasources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    loadWhenEvents.ValueEx = "0";
                }
                catch { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadWhenEvents);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Rebuilds the document from the loaded form and writes it back, then applies the
            // batch size editability rules. Errors are shown but do not fail the event.
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                TemporaryData.LoadFromForm(form);
                TemporaryData.LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {

                // Writing the document into the form can switch it to update mode. Setting OK mode
                // keeps a freshly loaded record from appearing as having unsaved changes.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the "DORBEFEN_CostsComp" form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }
        /// <summary>
        /// Public and static, so it works from any form and document pair. It uses the matrix item
        /// "DORBEFEN_CMP1" and ExampleBatchSizes, which it moves through with SetCurrentLine.
        /// </summary>
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, ICostsComparison udo)
        {
            var items = form.Items;
            var item = items.Item("DORBEFEN_CMP1");
            var matrix = item.Specific as SAPbouiCOM.Matrix;
            var settings = matrix.CommonSetting;
            try
            {
                // The loop visits lines 0 to Count-1. For example, with 4 batch size lines it
                // checks lines 0 to 3.
                var count = udo.ExampleBatchSizes.Count;
                for (int i = 0; i < count; i++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(i);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        settings.SetCellEditable(i + 1, 3, false);
                        settings.SetCellEditable(i + 1, 4, false);
                        // Only the first line with U_IsDefault "Y" is locked. Cells in other rows
                        // are not changed, so nothing is made editable again.
                        break;
                    }
                }
            }
            finally
            {
                // Releases the settings, matrix, item and items collection in reverse order of
                // acquisition, even if the loop throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(settings);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
