/*
 * Handles SAP Business One form data events for the form type "DORBEFEN_CostsComp" by building a
 * costs comparison document from the form on add, update, delete and load. Each before-handler
 * freezes the form, reads it into TemporaryData, and vetoes the event with SetBubbleEvent(false,
 * ...) when the document's check fails or throws. Update is split across two calls that share
 * TemporaryForm and TemporaryData: the before-handler reads and checks, and the after-handler
 * writes the document back and releases the form. A "Load" user data source is set to "0" before a
 * load and to "1" after an update. After a load, the default batch size row in the matrix is
 * locked. COM objects are released in finally blocks, mostly in reverse order of acquisition.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The form type string here matches the one HandleEvent compares against, so the two must be
    /// changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // TemporaryData is replaced with a fresh document on every add rather than reused;
                // the as-cast gives null if the factory returns some other type.
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otCostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The finally block unfreezes and releases the form on every path, including
                    // the early return after a failed check.
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returning false means the document rejected the add;
                    // passing false to SetBubbleEvent cancels it, and the document's
                    // ErrorDescription is passed along as the message.
                    if ((!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form)))
                    {
                        SetBubbleEvent(false, (TemporaryData).ErrorDescription);
                        return;
                    }
                }
                catch (Exception exception)
                {
                   
                    // Any exception while reading or checking also cancels the add, and is then
                    // registered and displayed.
                    SetBubbleEvent(false, exception.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
               
            }
            catch (Exception e)
            {
                // A bare throw rethrows with the original stack trace, so the outer try in each
                // handler adds nothing but the rethrow.
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the BatchSize and BomCode user data sources are cleared so their
                // values do not carry into the next new record.
                var form = businessObjectInfo.CurrentForm;
                var dataSource = form.DataSources;
                var userDataSource = dataSource.UserDataSources;
                var batchSize = userDataSource.Item("BatchSize");
                var bomCode = userDataSource.Item("BomCode");
                // Errors while clearing are swallowed, and the return still runs the finally block
                // that releases all five COM objects in reverse order of acquisition.
                try
                {
                    batchSize.ValueEx = "";
                    bomCode.ValueEx = "";
                    return;
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCode);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSize);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otCostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison;
                // The form is kept in TemporaryForm and not released here unless the update is
                // cancelled, because OnFormDataUpdateAfter reloads the document into this same form
                // and releases it there. The update-after handler depends on this one having run first.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Tracks whether the update was vetoed; only then is TemporaryForm released here,
                // since otherwise OnFormDataUpdateAfter still needs it.
                var cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(TemporaryForm);
                    if ((!(TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm)))
                    {
                        cancelled = true;
                        SetBubbleEvent(false, (TemporaryData).ErrorDescription);
                        return;
                    }
                }
                catch (Exception exception)
                {
                    // An exception is treated as a veto, so the form is released in finally and
                    // the after-handler will not run on it.
                    cancelled = true;
                    SetBubbleEvent(false, exception.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
               
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reads from TemporaryForm rather than businessObjectInfo.CurrentForm, so it works
                // on the exact form object stored by the update-before handler.
                var dataSource = TemporaryForm.DataSources;
                var userDataSource = dataSource.UserDataSources;

                try
                {
                    try
                    {
                        // Creates the "Load" user data source with length 1; any error from Add,
                        // such as when the source already exists from OnFormDataLoadBefore, is
                        // ignored so the code below can continue.
                        userDataSource.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);

                    }
                    catch (Exception ex)
                    {
                    }
                    // Writes the document read before the update back into the form; a failure is
                    // only registered, not displayed, and does not stop the steps below.
                    try
                    {
                        (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception exception)
                    {
                        TemporaryForm.Freeze(false);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                    }

                    // Setting "Load" to "1" marks that the form was refilled after an update;
                    // OnFormDataLoadBefore resets it to "0".
                    var load = userDataSource.Item("Load");
                    try
                    {
                        load.ValueEx = "1";
                        return;
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // TemporaryForm is released here even though the field still holds it, so it
                    // must not be used again until the next OnFormDataUpdateBefore assigns a new
                    // form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // As with add, a fresh document is built from the form, and CanDelete decides
                // whether the delete may go ahead.
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otCostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    // When CanDelete is false, the delete is cancelled with the document's
                    // ErrorDescription and the user data sources are left as they are.
                    if ((!(TemporaryData).CanDelete()))
                    {
                        SetBubbleEvent(false, (TemporaryData).ErrorDescription);
                    }
                    else
                    {
                        // Only when deletion is allowed are BatchSize and BomCode cleared, the
                        // same way OnFormDataAddAfter does; errors while clearing are ignored.
                        var dataSource = form.DataSources;
                        var userDataSource = dataSource.UserDataSources;
                        var batchSize = userDataSource.Item("BatchSize");
                        var bomCode = userDataSource.Item("BomCode");
                        try
                        {
                            batchSize.ValueEx = "";
                            bomCode.ValueEx = "";
                        }
                        catch (Exception ex)
                        {
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCode);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSize);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }

                   
                }
                catch (Exception exception)
                {
                    // An exception while checking also cancels the delete, and is then registered
                    // and displayed.
                    SetBubbleEvent(false, exception.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler has no work after a delete; the override only rethrows.
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSource = form.DataSources;
                var userDataSource = dataSource.UserDataSources;
                // Item throws when "Load" does not exist yet, and the catch then creates it, so
                // either way the source ends up holding "0" before the record loads.
                try
                {
                    var load = userDataSource.Item("Load");
                    try
                    {
                        load.ValueEx = "0";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch (Exception)
                {
                    // The source created here has length 5, while the one added in
                    // OnFormDataUpdateAfter has length 1.
                    var load = userDataSource.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);

                    try
                    {
                        load.ValueEx = "0";
                    }
                    catch (Exception exception)
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a load, the record is read into a fresh document and written straight
                // back, so the form shows what the document produces from the loaded data.
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otCostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    (TemporaryData as UIUDOBean).LoadToForm(form);
                    // Locks the default batch size row, which relies on TemporaryData having just
                    // been filled from this form.
                    SetBatchSizeMatrix(form, TemporaryData);
                }
                catch (Exception exception)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    // If the form is in update mode after the reload, it is put back to OK mode so
                    // the freshly loaded record does not appear edited; this also runs after an
                    // error.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for an exact, case-sensitive match with the form type in the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Public and static, so it takes the form and document as arguments instead of using the
        /// instance's TemporaryData.
        /// </summary>
        [Log]
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, API.Documents.Costing.CostsComparison.ICostsComparison udo)
        {
            try
            {
                var items = form.Items;
                // The matrix item "DORBEFEN_CMP1" is fetched, and its CommonSetting object is used
                // to change cell editability.
                var it = items.Item("DORBEFEN_CMP1");
                var matrix = it.Specific as SAPbouiCOM.Matrix;
                var commonSettings = matrix.CommonSetting;
                try
                {
                    // Lines 0 to Count-1 are scanned. Matrix rows are 1-based, so line x is row
                    // x+1, and only the first line flagged "Y" has its columns 3 and 4 locked.
                    for (int i = udo.ExampleBatchSizes.Count - 1, x = 0; x <= i; x++)
                    {
                        udo.ExampleBatchSizes.SetCurrentLine(x);
                        if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                        {
                            commonSettings.SetCellEditable(x + 1, 3, false);
                            commonSettings.SetCellEditable(x + 1, 4, false);
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    // Errors are rethrown to the caller after the finally block releases the four
                    // COM objects; OnFormDataLoadAfter then catches and displays them.
                    throw;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(commonSettings);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(it);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


    }
}
