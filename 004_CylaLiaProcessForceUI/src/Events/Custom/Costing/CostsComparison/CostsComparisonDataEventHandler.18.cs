/*
 * Handles add, update, delete and load data events of the SAP Business One form DORBEFEN_CostsComp
 * through a costs comparison document. Each before handler creates a fresh document with the
 * factory and fills it from the form. The document then decides whether the action goes on, and a
 * refusal is passed back through SetBubbleEvent with its error text. Update is split over two
 * calls: OnFormDataUpdateBefore keeps the form and document in TemporaryForm and TemporaryData,
 * and OnFormDataUpdateAfter writes the document back and releases that form. A "Load" user data
 * source is set to 0 before a record loads and to 1 after an update.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The attribute ties this handler to the DORBEFEN_CostsComp form type, and HandleEvent repeats
    /// the same check at run time; the class assigns TemporaryData and TemporaryForm but does not
    /// declare them.
    /// </summary>
    [EnableEvent(formType: "DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler() : base() { }

        /// <summary>
        /// Runs before the add is committed; if LoadToFormBeforeAdd returns false, the add is
        /// cancelled with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraw while the document reads and writes the form, and the
                    // finally block unfreezes it so the form never stays frozen after an
                    // exception.
                    form.Freeze(true);

                    (TemporaryData as UIUDOBean).LoadFromForm(form);

                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add; it is logged and shown here and not
                    // rethrown, so the outer catch never sees it.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    form.ReleaseComObject();  
                }
            }
            catch (Exception ex)
            {
                // The outer catch rethrows with a bare throw, keeping the stack trace; it only
                // sees failures from the factory call, from reading CurrentForm or from the
                // finally block.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, empties the BatchSize and BomCode user data sources; any error
        /// while setting them is swallowed by the empty catch.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;           
                
                var batchSize = userDataSources.Item("BatchSize");
                var bomCode = userDataSources.Item("BomCode");
                try
                {
                    batchSize.ValueEx = "";
                    bomCode.ValueEx = "";
                }
                catch { }
                finally
                {
                   // Objects are released in reverse order of acquisition, each child before the
                   // parent it was taken from.
                   bomCode.ReleaseComObject();
                   batchSize.ReleaseComObject();
                   userDataSources.ReleaseComObject();
                   dataSources.ReleaseComObject();               
                   form.ReleaseComObject();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like the add check, but keeps the form in TemporaryForm for OnFormDataUpdateAfter;
        /// cancelled records whether the update was vetoed, either by the document or by an
        /// exception.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                TemporaryForm = businessObjectInfo.CurrentForm;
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
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // TemporaryForm is released here only when the update is cancelled, because
                    // otherwise OnFormDataUpdateAfter still uses it.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        TemporaryForm.ReleaseComObject();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads TemporaryForm and TemporaryData rather than businessObjectInfo, so it relies on
        /// OnFormDataUpdateBefore having run for the same update and not having cancelled it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;
                try
                {
                    // Add throws when "Load" already exists, so the empty catch turns this into
                    // create-if-missing, and Item("Load") below finds the source either way.
                    try { userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch { }
                    try
                    {
                        (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception ex)
                    {
                        TemporaryForm.Freeze(false);
                        // Errors from writing the document back are registered but not displayed,
                        // and they do not stop Load from being set to 1.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    var load = userDataSources.Item("Load");
                    try
                    {
                        load.ValueEx = "1";
                    }
                    catch { }
                    finally
                    {
                        load.ReleaseComObject();
                    }
                }
                finally
                {
                    userDataSources.ReleaseComObject();
                    dataSource.ReleaseComObject();
                    // Releasing the form here ends the handoff from the before handler, which left
                    // TemporaryForm unreleased for this call.
                    TemporaryForm.ReleaseComObject();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Before a delete, the document's CanDelete decides whether the delete may go on; when it
        /// is allowed, BatchSize and BomCode are emptied first.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    (TemporaryData as UIUDOBean).LoadFromForm(form);

                    if (!TemporaryData.CanDelete())
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    else
                    {
                        // These user data source objects exist only in the else branch, so they
                        // are released by its own finally, while the form is released by the outer
                        // one.
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var batchSize = userDataSources.Item("BatchSize");
                        var bomCode = userDataSources.Item("BomCode");
                        try
                        {
                            batchSize.ValueEx = "";
                            bomCode.ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            bomCode.ReleaseComObject();
                            batchSize.ReleaseComObject();
                            userDataSources.ReleaseComObject();
                            dataSources.ReleaseComObject();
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
                    form.ReleaseComObject();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing needs to happen after a delete, so the method returns at once.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets Load to 0 before a record loads; Item throws when the source does not exist yet,
        /// and the catch then creates it with length 5 and sets it to 0.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                
                try
                {
                    var load = userDataSources.Item("Load");
                    try
                    {
                        // No catch here, so a failed write skips to the outer catch, which creates
                        // the source again through Add.
                        load.ValueEx = "0";
                    }
                    finally
                    {
                        load.ReleaseComObject();
                    }
                }
                catch{
                    var load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "0";
                    }
                    catch { }
                    finally
                    {
                        load.ReleaseComObject();
                    }
                }
                finally
                {
                    userDataSources.ReleaseComObject();
                    dataSources.ReleaseComObject();
                    form.ReleaseComObject();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a load, the document is filled from the freshly loaded form and written back, then
        /// the default batch size row in the matrix is locked.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                var form = businessObjectInfo.CurrentForm;
                try
                {

                    form.Freeze(true);

                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    (TemporaryData as UIUDOBean).LoadToForm(form);

                    SetBatchSizeMatrix(form, TemporaryData);
                }
                catch (Exception e)
                {
                    // Errors are shown but not rethrown, so the finally still restores the mode,
                    // unfreezes and releases the form.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Writing values back can switch the form to update mode; setting OK mode
                    // again makes the just-loaded record show as unchanged.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    form.ReleaseComObject();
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
                // Only events from the DORBEFEN_CostsComp form are handled, matching the EnableEvent
                // attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Logs the call through the PostSharp Log aspect; makes columns 3 and 4 of matrix
        /// DORBEFEN_CMP1 read-only in the row of the first ExampleBatchSizes line whose U_IsDefault
        /// is "Y".
        /// </summary>
        [Log]
        public static void SetBatchSizeMatrix(Form form, API.Documents.Costing.CostsComparison.ICostsComparison udo)
        {
            try
            {
                Items items = form.Items;
                Item item = items.Item("DORBEFEN_CMP1");
                Matrix matrix = item.Specific as Matrix;

                CommonSetting commonSetting = matrix.CommonSetting;
                try
                {
                    // All rows of ExampleBatchSizes are checked; with 4 rows, indexes 0 to 3 are
                    // scanned.
                    int size = udo.ExampleBatchSizes.Count;
                    for (int i = 0; i < size; i++)
                    {
                        // SetCurrentLine moves the line cursor, so U_IsDefault on the next line
                        // reads line i.
                        udo.ExampleBatchSizes.SetCurrentLine(i);
                        if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                        {
                            commonSetting.SetCellEditable(i + 1, 3, false);
                            commonSetting.SetCellEditable(i + 1, 4, false);
                            break;
                        }
                    }
                }
                finally
                {
                    // COM wrappers are released from the innermost setting object out to the items
                    // collection, whether or not the scan threw.
                    commonSetting.ReleaseComObject();
                    matrix.ReleaseComObject();
                    item.ReleaseComObject();
                    items.ReleaseComObject();
                }
            }
            catch(Exception ex)
            {
                throw;
            }            
        }
    }
}
