/*
 * Handles SAPbouiCOM form data events (add, update, delete, load) for forms whose type is
 * "DORBEFEN_CostsComp". Each before-event builds a fresh costs comparison document through the UDO
 * factory, reads the form into it and runs a check; a failed check cancels the event through
 * SetBubbleEvent(false, message). Update spans two calls: OnFormDataUpdateBefore stores the form
 * and document in TemporaryForm and TemporaryData, and OnFormDataUpdateAfter reuses and then
 * releases them, so the two must run in that order. A "Load" user data source is set to "0" before
 * a load and "1" after an update. After a load, the cells of the default batch size row are
 * locked.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UDO;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// HandleEvent compares against this same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    [global::PostSharp.Patterns.Diagnostics.Log]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        [global::PostSharp.Patterns.Diagnostics.Log(AttributeExclude = true)]
        public CostsComparisonDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a new document, then lets LoadToFormBeforeAdd decide; a false
        /// result cancels the add with the document's ErrorDescription.
        /// </summary>
        [global::PostSharp.Patterns.Diagnostics.Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The document is created with an empty key, so it holds only what LoadFromForm
                // copies into it below.
                TemporaryData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CostsComparison)
                    as ICostsComparison;
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // Redraw stays suspended while values move both ways; the finally block thaws
                    // the form even when an exception is caught.
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                catch (Exception e2)
                {
                    // An exception cancels the add like a failed check, and is also registered and
                    // shown to the user instead of propagating.
                    SetBubbleEvent(false, e2.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e2.Message, true, e2);
                }
                finally
                {
                    form.Freeze(false);
                    // The form reference is released here because nothing after this uses it.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        /// <summary>
        /// After a successful add, clears the BatchSize and BomCode user data sources; failures
        /// while setting them are ignored.
        /// </summary>
        [global::PostSharp.Patterns.Diagnostics.Log()]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                // Both data sources must exist on the form; Item is called outside the inner try,
                // so a missing one reaches the outer catch and is rethrown.
                UserDataSource batchSize = userDataSources.Item("BatchSize");
                UserDataSource bomCode = userDataSources.Item("BomCode");
                try
                {
                    batchSize.ValueEx = "";
                    bomCode.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    // References are released in the reverse order they were taken, down to the
                    // form itself.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCode);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSize);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Same check as the add path using LoadToFormBeforeUpdate, but the document and form
        /// outlive this call for OnFormDataUpdateAfter.
        /// </summary>
        [global::PostSharp.Patterns.Diagnostics.Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CostsComparison) as ICostsComparison;
                // The form is kept in TemporaryForm for OnFormDataUpdateAfter, so it is released
                // here only when the update is cancelled; otherwise OnFormDataUpdateAfter releases it.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Set only on a failed check or an exception, and read in the finally block.
                bool cancelled = false;

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(TemporaryForm);
                    // False from the check cancels the update with the document's
                    // ErrorDescription.
                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                    {
                        cancelled = true;
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    }
                }
                catch (Exception e2)
                {
                    // An exception also counts as a cancel, so the form is released here rather
                    // than in OnFormDataUpdateAfter.
                    cancelled = true;
                    SetBubbleEvent(false, e2.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e2.Message, true, e2);
                }
                finally
                {
                    // Freeze(false) runs whether or not the update was cancelled.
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

        /// <summary>
        /// Works on TemporaryForm and TemporaryData from OnFormDataUpdateBefore, not on
        /// businessObjectInfo.CurrentForm, writes the document back into the form and sets Load to
        /// "1".
        /// </summary>
        [global::PostSharp.Patterns.Diagnostics.Log()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                DataSource dataSource = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;

                try
                {
                    try
                    {
                        // Any failure adding the source is ignored; Item("Load") below needs it to
                        // exist, and OnFormDataLoadBefore can also create it.
                        userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch
                    {
                    }
                    // Writing the document back is not allowed to stop the handler: the form is
                    // thawed in both branches and the error is registered without being displayed.
                    try
                    {
                        (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception ex2)
                    {
                        TemporaryForm.Freeze(false);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex2.Message, true, ex2);
                    }

                    // Load becomes "1" after an update, while OnFormDataLoadBefore sets it to "0".
                    UserDataSource load = userDataSources.Item("Load");

                    try
                    {
                        load.ValueEx = "1";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    // Releasing TemporaryForm here ends the form handoff begun in
                    // OnFormDataUpdateBefore.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false; otherwise clears BatchSize and BomCode
        /// before the delete goes ahead.
        /// </summary>
        [global::PostSharp.Patterns.Diagnostics.Log()]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CostsComparison) as ICostsComparison;
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    // The document is filled from the form first, so CanDelete judges the record
                    // currently shown.
                    if (!TemporaryData.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    }
                    else
                    {
                        // These references live only in this branch and are released in the inner
                        // finally; the form is released in the outer one.
                        DataSource dataSource = form.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        UserDataSource batchSize = userDataSources.Item("BatchSize");
                        UserDataSource bomCode = userDataSources.Item("BomCode");
                        try
                        {
                            batchSize.ValueEx = "";
                            bomCode.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCode);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSize);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                catch (Exception e2)
                {
                    // An exception cancels the delete and is shown to the user.
                    SetBubbleEvent(false, e2.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e2.Message, true, e2);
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

        /// <summary>
        /// No work is done after a delete; the clearing happens in OnFormDataDeleteBefore.
        /// </summary>
        [global::PostSharp.Patterns.Diagnostics.Log()]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the Load user data source to "0" before a record loads, creating it when it does
        /// not exist yet.
        /// </summary>
        [global::PostSharp.Patterns.Diagnostics.Log()]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    // Item throws when Load is missing, which sends control to the catch block
                    // that creates it.
                    UserDataSource load = userDataSources.Item("Load");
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
                    // Created with length 5, whereas OnFormDataUpdateAfter adds it with length 1;
                    // errors setting the value here are ignored.
                    UserDataSource load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "0";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // Released in every case, whether Load was found or created.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Round-trips the loaded record through a new document into the form, then locks the
        /// default batch size row; errors are displayed but the load is not cancelled.
        /// </summary>
        [global::PostSharp.Patterns.Diagnostics.Log()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CostsComparison) as ICostsComparison;
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    (TemporaryData as UIUDOBean).LoadToForm(form);
                    // Called after LoadToForm so matrix rows and document lines come from the same
                    // document and share their order.
                    SetBatchSizeMatrix(form, TemporaryData);
                }
                catch (Exception ex2)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex2.Message, true, ex2);
                }
                finally
                {
                    // A form left in update mode after these writes is returned to OK mode, so the
                    // freshly loaded record is not shown as changed.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [global::PostSharp.Patterns.Diagnostics.Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Plain string equality is case-sensitive, so only this exact form type is
                // handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Finds the first line of ExampleBatchSizes whose U_IsDefault is "Y" and makes columns 3
        /// and 4 of the matching matrix row read-only; with no default line nothing changes.
        /// </summary>
        [global::PostSharp.Patterns.Diagnostics.Log()]
        public static void SetBatchSizeMatrix(Form form, CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison udo)
        {
            try
            {
                //hide unit stuff for default batch size
                {
                    Items items = form.Items;
                    Item itemItem5 = items.Item("DORBEFEN_CMP1");
                    Matrix matrix = itemItem5.Specific as Matrix;
                    CommonSetting cs = matrix.CommonSetting;
                    try
                    {
                        // The loop checks every line of ExampleBatchSizes for the default row.
                        for (int i = 0; i < udo.ExampleBatchSizes.Count; ++i)
                        {
                            // SetCurrentLine moves the collection cursor, so U_IsDefault below
                            // reads line i.
                            udo.ExampleBatchSizes.SetCurrentLine(i);
                            if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                            {
                                cs.SetCellEditable(i + 1, 3, false);
                                cs.SetCellEditable(i + 1, 4, false);
                                // Only the first default line is locked; any later line marked "Y"
                                // stays editable.
                                break;
                            }
                        }
                    }
                    finally
                    {
                        // The matrix objects are released even if the loop throws, in reverse
                        // order of acquisition.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemItem5);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
