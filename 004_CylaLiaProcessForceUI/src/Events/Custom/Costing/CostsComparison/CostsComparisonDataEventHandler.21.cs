/*
 * Runs the SAP Business One UI data events (add, update, delete, load) for the DORBEFEN_CostsComp
 * form, checking them through an ICostsComparison document built from the form. Each before-event
 * creates a fresh document from the factory and fills it from the form. If the document's check
 * fails or throws, the event is cancelled through SetBubbleEvent with the document's
 * ErrorDescription or the exception message. Update spans two calls: OnFormDataUpdateBefore leaves
 * the form in TemporaryForm and the document in TemporaryData, and OnFormDataUpdateAfter reuses
 * and then releases them. A user data source named "Load" is set to "0" before a record loads and
 * to "1" after an update. Every COM object taken from the form is handed to ReleaseComObject in a
 * finally block.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The string in this attribute is the same form type that HandleEvent accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new document is built on every event, so values from an earlier record do not
                // carry over into this check.
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComp) as ICostsComparison;
                var form = businessObjectInfo.CurrentForm;
                try
                {                  
                    // Freezing stops the form from repainting while its values are read and
                    // written, and the finally block always unfreezes it.
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    // A false result from the add check cancels the add, and the document's own
                    // error text is shown as the reason.
                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(retValue: false, errorMsg: TemporaryData.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the check also cancels the add, and the error is
                    // registered and shown to the user.
                    SetBubbleEvent(retValue: false, errorMsg: ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception Ex)
            {
                // Errors raised outside the inner block, such as from CreateDocument or
                // CurrentForm, are rethrown unchanged to the caller.
                throw;
            }
        }
        /// <summary>
        /// After a successful add, the BatchSize and BomCode user data sources are cleared, and any
        /// failure while clearing them is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var udss = dataSources.UserDataSources;
                // These lookups sit outside the inner try, so a missing data source is not
                // swallowed and leaves through the outer rethrow.
                var bs = udss.Item("BatchSize");
                var bc = udss.Item("BomCode");
                try
                {
                    bs.ValueEx = "";
                    bc.ValueEx = "";
                }
                catch (Exception ex)
                {
                    // error -> skip
                }
                finally
                {
                    // Objects are released in the reverse order from the one in which they were
                    // taken from the form.
                    Core.DI.Tools.Memory.ReleaseComObject(bc);
                    Core.DI.Tools.Memory.ReleaseComObject(bs);
                    Core.DI.Tools.Memory.ReleaseComObject(udss);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComp) as ICostsComparison;
                // The form is kept in TemporaryForm and is not released here unless the update is cancelled.
                // OnFormDataUpdateAfter reuses it together with TemporaryData, and it is released
                // there.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Records whether the update was refused, so the finally block knows whether to
                // free the form now instead of leaving it for OnFormDataUpdateAfter.
                var cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                    {
                        // Setting the flag before cancelling makes the form reference get freed in
                        // the finally block below.
                        cancelled = true;
                        SetBubbleEvent(retValue: false, errorMsg: TemporaryData.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(retValue: false, errorMsg: ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Only the freeze is undone here unless the update was cancelled; see the note
                    // above about keeping the form for the after-update event.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Depends on TemporaryForm and TemporaryData being set by OnFormDataUpdateBefore for the
        /// same update; if they are null, the first line throws.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var dataSources = TemporaryForm.DataSources;
                var uds = dataSources.UserDataSources;

                try
                {
                    try
                    {
                        // Adds the "Load" data source with length 1 when it is missing; if it
                        // already exists, Add throws and the error is ignored.
                        uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch
                    {
                        // skip("was added")
                    }
                    try
                    {

                        (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                        // The form is unfrozen on both the success path and the error path.
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception ex)
                    {
                        TemporaryForm.Freeze(false);
                        // The error is only registered, not shown, and the update is not cancelled
                        // at this stage.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }

                    var load = uds.Item("Load");
                    try
                    {
                        // "1" is written after the form has been refilled from the document;
                        // OnFormDataLoadBefore writes "0".
                        load.ValueEx = "1";
                    }
                    catch
                    {
                        //skip - error according to what form actually do
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(uds);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    // Frees the form that OnFormDataUpdateBefore kept in TemporaryForm.
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Refuses the delete when the document's CanDelete returns false; otherwise it clears
        /// BatchSize and BomCode before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComp) as ICostsComparison;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    // CanDelete runs on the values just read from the form, and its
                    // ErrorDescription becomes the message shown to the user.
                    if (!TemporaryData.CanDelete())
                    {
                        SetBubbleEvent(retValue: false, errorMsg: TemporaryData.ErrorDescription);
                    }else
                    {
                        var dataSources = form.DataSources;
                        var udss = dataSources.UserDataSources;

                        var bs = udss.Item("BatchSize");
                        var bc = udss.Item("BomCode");
                        try
                        {
                            // Errors while clearing these fields are ignored, so they never block
                            // a delete that has already passed its check.
                            bs.ValueEx = "";
                            bc.ValueEx = "";
                        }
                        catch(Exception ex)
                        {
                            // skip
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(bc);
                            Core.DI.Tools.Memory.ReleaseComObject(bs);
                            Core.DI.Tools.Memory.ReleaseComObject(udss);
                            Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(retValue: false, errorMsg: ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Overrides the base event with no action of its own.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Sets the "Load" data source to "0" before a record is loaded, creating it first if it
        /// does not exist yet.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var uds = dataSources.UserDataSources;

                try
                {
                    // Item throws when "Load" is not defined on the form, and that throw sends
                    // control to the catch, which adds it.
                    var load = uds.Item("Load");
                    try
                    {
                        load.ValueEx = "0";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    // Here the data source is added with length 5, while OnFormDataUpdateAfter
                    // uses length 1 for the same name; a failing Add leaves through the outer
                    // rethrow.
                    var load = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        try
                        {
                            load.ValueEx = "0";
                        }
                        catch
                        {
                            //skip - error according to what form actually do
                        }
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(uds);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }                  
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Builds the document from the loaded form and writes it back, so the form shows
                // whatever LoadToForm derives from the stored record.
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComp) as ICostsComparison;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    (TemporaryData as UIUDOBean).LoadToForm(form);
                    // Must run after LoadToForm, because it reads the document's ExampleBatchSizes
                    // lines to lock cells in the matrix the form now shows.
                    SetBatchSizeMatrix(form, TemporaryData);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // If filling the form has switched it into update mode, it is set back to OK
                    // mode, so the freshly loaded record does not show as changed; this also runs
                    // after an error.
                    if(form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only when the event's form type is exactly DORBEFEN_CostsComp; the
        /// comparison is case sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_CostsComp form type are handled here.
            var bubbleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
            return bubbleEvent;
        }
        /// <summary>
        /// Finds the first ExampleBatchSizes line with U_IsDefault "Y" and makes matrix columns 3
        /// and 4 read-only in that row; later default lines are not checked.
        /// </summary>
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, API.Documents.Costing.CostsComparison.ICostsComparison udo)
        {
            var items = form.Items;
            var baseItem = items.Item("DORBEFEN_CMP1");
            // Item "DORBEFEN_CMP1" must be a Matrix; otherwise the cast gives null and the next
            // line throws.
            var matrix = (baseItem.Specific as SAPbouiCOM.Matrix);
            var c = matrix.CommonSetting;
            try
            {
                // i holds the last line index and j counts up from 0, so an empty collection gives
                // i = -1 and the loop does not run.
                for (int i = udo.ExampleBatchSizes.Count - 1, j = 0; j <= i; j++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(j);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        c.SetCellEditable(j + 1, 3, false);
                        c.SetCellEditable(j + 1, 4, false);
                        break;
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(c);
                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                Core.DI.Tools.Memory.ReleaseComObject(baseItem);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

    }
}
