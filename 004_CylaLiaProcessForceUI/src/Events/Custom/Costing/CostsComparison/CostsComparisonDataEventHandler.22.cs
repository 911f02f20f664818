/*
 * Handles data events for forms whose type is "DORBEFEN_CostsComp", which HandleEvent checks.
 * Before an add, update or delete, it builds a fresh costs-comparison document, fills it from the
 * frozen form and runs that document's check. A failed check cancels the event through
 * SetBubbleEvent(false, message). OnFormDataUpdateBefore leaves TemporaryForm and TemporaryData
 * set for OnFormDataUpdateAfter, which writes the document back into the form and then releases
 * the form. The "Load" user data source is set to "0" before a record loads and to "1" after an
 * update; other handlers clear BatchSize and BomCode, and after a load the default batch-size line
 * is locked.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using Exceptions = CylaLia.Core.Exceptions;
using Tools = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [LogException(AttributePriority = 0)]
    [EnableEvent("DORBEFEN_CostsComp")]
    public partial class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form's values into a new document and lets LoadToFormBeforeAdd decide. A
        /// false result cancels the add with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new document is created on each event, so any TemporaryData left by an earlier
                // event is replaced here.
                TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                var dfrm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redraw while values are read and written. The finally
                    // unfreezes the form and releases its COM reference even when an error occurs.
                    dfrm.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(dfrm);
                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(dfrm))
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    // Any exception also cancels the add, so a failure while reading the form
                    // stops the save; the error is also passed to the exception handler.
                    SetBubbleEvent(false,ex.Message);
	                Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    dfrm.Freeze(false);
                    Tools.Memory.ReleaseComObject(dfrm);
                }

            }
            catch
            {
                // Rethrows unchanged, keeping the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, empties the BatchSize and BomCode user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Form = businessObjectInfo.CurrentForm;
                var dts = Form.DataSources;
                var uds = dts.UserDataSources;
                try
                {
                    var batchSize = uds.Item("BatchSize");
                    var bomCode = uds.Item("BomCode");
                    try
                    {
                        // An empty string clears each value. Errors here are swallowed so that the
                        // finally block still releases the objects.
                        batchSize.ValueEx = "";
                        bomCode.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        // Objects are released in the reverse order from which they were taken.
                        Tools.Memory.ReleaseComObject(bomCode);
                        Tools.Memory.ReleaseComObject(batchSize);
                        Tools.Memory.ReleaseComObject(uds);
                        Tools.Memory.ReleaseComObject(dts);
                        Tools.Memory.ReleaseComObject(Form);
                    }
                }
                catch
                {
                    throw;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the same steps as the add check, but uses LoadToFormBeforeUpdate. The cancelled
        /// flag records whether the event was stopped on either path.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                // The form is kept in TemporaryForm and is released here only when the update is cancelled.
                // OnFormDataUpdateAfter reuses it together with TemporaryData and releases it. The
                // two handlers must run as a pair, and that order must be kept.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // The flag decides who releases the form: this method when the update is
                // cancelled, or OnFormDataUpdateAfter when it goes ahead.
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
                    SetBubbleEvent(false,ex.Message);
	                Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezing happens whether or not the update was cancelled.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Depends on TemporaryForm and TemporaryData from the matching before-update call. It
        /// writes the document's values into the form and sets "Load" to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var dts = TemporaryForm.DataSources;
                var uds = dts.UserDataSources;
                try
                {
                    try
                    {
                        // Errors from Add are ignored. The Item lookup below finds "Load" whether
                        // it was just added or already existed, for example from
                        // OnFormDataLoadBefore.
                        uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch { }

                    // Errors from LoadToForm are registered but do not stop the method. The form
                    // is unfrozen on both paths.
                    try
                    {
                        (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (System.Exception ex)
                    {
                        TemporaryForm.Freeze(false);
	                    Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }

                    // If "Load" does not exist, Item throws; the outer finally still releases uds,
                    // dts and TemporaryForm.
                    UserDataSource load = uds.Item("Load");
                    try
                    {
                        load.ValueEx = "1";
                    }
                    catch { }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Releasing TemporaryForm ends the lifetime that began in
                    // OnFormDataUpdateBefore. The field is not cleared, so it must not be used
                    // again until the next before-update sets it.
                    Tools.Memory.ReleaseComObject(uds);
                    Tools.Memory.ReleaseComObject(dts);
                    Tools.Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the form into a new document and asks CanDelete. A refusal cancels the delete with
        /// ErrorDescription; approval clears BatchSize and BomCode before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                var dfrm = businessObjectInfo.CurrentForm;
                try
                {
                    dfrm.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(dfrm);
                    if (!TemporaryData.CanDelete())
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    else
                    {
                        // These COM objects are taken only when the delete is approved, so they
                        // are released in their own finally rather than the outer one.
                        var dts = dfrm.DataSources;
                        var uds = dts.UserDataSources;
                        var batchSize = uds.Item("BatchSize");
                        var bomCode = uds.Item("BomCode");
                        try
                        {
                            batchSize.ValueEx = "";
                            bomCode.ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            Tools.Memory.ReleaseComObject(bomCode);
                            Tools.Memory.ReleaseComObject(batchSize);
                            Tools.Memory.ReleaseComObject(uds);
                            Tools.Memory.ReleaseComObject(dts);
                        }
                    }
                }
                catch (System.Exception ex)
                {

                    SetBubbleEvent(false,ex.Message);
                    Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    dfrm.Freeze(false);
                    Tools.Memory.ReleaseComObject(dfrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after a delete; the body only rethrows.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Before a record loads, sets the "Load" user data source to "0". If the lookup throws
        /// because the source is absent, it is created and set to "0" instead.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Form = businessObjectInfo.CurrentForm;
                var dts = Form.DataSources;
                var uds = dts.UserDataSources;
                try
                {
                    var load = uds.Item("Load");
                    try
                    {
                        load.ValueEx = "0";
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    // Here the source is added with length 5, while OnFormDataUpdateAfter adds it
                    // with length 1. An error from this Add propagates after the outer finally has
                    // released the objects.
                    var label = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        label.ValueEx = "0";
                    }
                    catch { }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(label);
                    }
                }
                finally
                {
                    Tools.Memory.ReleaseComObject(uds);
                    Tools.Memory.ReleaseComObject(dts);
                    Tools.Memory.ReleaseComObject(Form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, fills a new document from the form, writes it back and locks the
        /// default batch-size line. Errors are reported but cannot cancel the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                var dfrm = businessObjectInfo.CurrentForm;
                try
                {
                    dfrm.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(dfrm);
                    (TemporaryData as UIUDOBean).LoadToForm(dfrm);
                    SetBatchSizeMatrix(dfrm, TemporaryData);
                }
                catch (System.Exception ex)
                {
                    Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // If the reload has left the form in update mode, it is set back to OK mode,
                    // so a freshly loaded record is shown as unchanged.
                    if (dfrm.Mode == BoFormMode.fm_UPDATE_MODE)
                        dfrm.Mode = BoFormMode.fm_OK_MODE;
                    dfrm.Freeze(false);
                    Tools.Memory.ReleaseComObject(dfrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// String == compares ordinally, so the form type must match "DORBEFEN_CostsComp" exactly,
        /// including case.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Scans udo.ExampleBatchSizes for the first line whose U_IsDefault is "Y". It makes that
        /// line's cells in columns 3 and 4 of matrix "DORBEFEN_CMP1" read-only. When no line is
        /// "Y", nothing changes, and other rows are never made editable.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            try
            {
                var items = form.Items;
                var item = items.Item("DORBEFEN_CMP1");
                var matrix = item.Specific as Matrix;
                var settings = matrix.CommonSetting;
                try
                {
                    // The scan starts at the first line and ends at the line at index Count - 1.
                    // With 4 lines, lines 0 to 3 are checked.
                    for (int i = udo.ExampleBatchSizes.Count - 1, j = 0; j <= i; j++)
                    {
                        // SetCurrentLine moves the document's line cursor, so U_IsDefault on the
                        // next line reads line j.
                        udo.ExampleBatchSizes.SetCurrentLine(j);
                        if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                        {
                            settings.SetCellEditable(j + 1, 3, false);
                            settings.SetCellEditable(j + 1, 4, false);
                            // Only the first default line is locked; the scan stops here.
                            break;
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // COM objects are released in the reverse order from which they were taken,
                    // even when the scan throws.
                    Tools.Memory.ReleaseComObject(settings);
                    Tools.Memory.ReleaseComObject(matrix);
                    Tools.Memory.ReleaseComObject(item);
                    Tools.Memory.ReleaseComObject(items);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
