/*
 * Handles the add, update, delete and load data events of the DORBEFEN_CostsComp form, using an
 * ICostsComparison document that the API factory creates anew for each event. Before an add,
 * update or delete, the document is filled from the form and checked; if the check fails, the
 * event is cancelled with the document's error text. After a load, the document is filled from the
 * form, written back, and the default batch-size row is locked. Before an update, the form is kept
 * in TemporaryForm so that after the update the same form can be refilled and released. The "Load"
 * user data source is set to 0 before each load and to 1 after an update, and "BatchSize" and
 * "BomCode" are cleared after an add and before an allowed delete.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.Messages;
using CylaLia.Core.Helpers;
using ToolsForm = CylaLia.Core.DI.Tools.Form;
using ToolsMemory = CylaLia.Core.DI.Tools.Memory;
using CoreMessages = CylaLia.Core.Messages.Messages;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.Core.Exceptions;
using DataTable = System.Data.DataTable;
using CylaLia.ProcessForce.API.Core;
using ApiFactory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The string in this attribute is the same form type that HandleEvent compares against, so the
    /// two must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Each handler that needs the document replaces TemporaryData with a newly created
                // one, so values from an earlier event are not reused; if the factory returns
                // another type, the as-cast gives null and the casts below throw into the catch.
                TemporaryData = ApiFactory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CostsComparison) as ICostsComparison;
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops redraws while the document reads and writes the form; the
                    // finally unfreezes and releases the form whether the check passes, fails or
                    // throws.
                    form.Freeze(true);
                    ((UIUDOBean)TemporaryData).LoadFromForm(form);
                    // A false return refuses the add: SetBubbleEvent(false, ...) cancels the event
                    // and passes the document's ErrorDescription as the message.
                    if (!((UIUDOBean)TemporaryData).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, ((IUDOBean)TemporaryData).ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // An exception also refuses the add, and its message is both logged and shown
                    // to the user.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    ToolsMemory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            DataSource dataSource;
            UserDataSources userDataSources;
            UserDataSource batchSizeUD;
            UserDataSource bomCodeUD;
            try
            {
                form = businessObjectInfo.CurrentForm;
                dataSource = form.DataSources;
                userDataSources = dataSource.UserDataSources;
                // Both user data sources are looked up by name after the add has gone through, and
                // each is set to an empty string below.
                batchSizeUD = userDataSources.Item("BatchSize");
                bomCodeUD = userDataSources.Item("BomCode");

                // Errors while clearing are ignored, and the finally still releases every COM
                // reference in the reverse of the order they were taken.
                try
                {
                    batchSizeUD.ValueEx = "";
                    bomCodeUD.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    ToolsMemory.ReleaseComObject(bomCodeUD);
                    ToolsMemory.ReleaseComObject(batchSizeUD);
                    ToolsMemory.ReleaseComObject(userDataSources);
                    ToolsMemory.ReleaseComObject(dataSource);
                    ToolsMemory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The same fresh document is built as before an add, but here the check is
                // LoadToFormBeforeUpdate.
                TemporaryData = ApiFactory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CostsComparison) as ICostsComparison;
                // The form is kept in TemporaryForm, released here only when the update is cancelled,
                // because OnFormDataUpdateAfter reloads this same form and releases it at its end.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // updateAccepted starts false, so an exception thrown before the check also counts
                // as a refusal, and the finally then releases the form.
                bool updateAccepted = false;

                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryData).LoadFromForm(TemporaryForm);
                    updateAccepted = ((UIUDOBean)TemporaryData).LoadToFormBeforeUpdate(TemporaryForm);
                    if (!updateAccepted)
                    {
                        SetBubbleEvent(false, ((IUDOBean)TemporaryData).ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    if (!updateAccepted) ToolsMemory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Works on the TemporaryForm and TemporaryData left by OnFormDataUpdateBefore rather than
        /// on businessObjectInfo.CurrentForm, so it depends on that method having run for the same
        /// update and accepted it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            DataSource dataSource;
            UserDataSources userDataSources;
            UserDataSource loadUD;
            try
            {
                dataSource = TemporaryForm.DataSources;
                userDataSources = dataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Any error from Add is ignored, such as a Load source that already
                        // exists, so the Item lookup below finds the source either way.
                        userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch { }

                    // The document's values are written back to the form, and the form is unfrozen
                    // on both paths. A failure is logged with RegisterError, not displayed, and
                    // the Load flag is still set below.
                    try
                    {
                        ((UIUDOBean)TemporaryData).LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception ex)
                    {
                        TemporaryForm.Freeze(false);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }

                    loadUD = userDataSources.Item("Load");
                    try
                    {
                        // Load becomes 1 here and is reset to 0 by OnFormDataLoadBefore; no method
                        // in this class reads it.
                        loadUD.ValueEx = "1";
                    }
                    catch { }
                    finally
                    {
                        ToolsMemory.ReleaseComObject(loadUD);
                    }
                }

                finally
                {
                    ToolsMemory.ReleaseComObject(userDataSources);
                    ToolsMemory.ReleaseComObject(dataSource);
                    // TemporaryForm is released last, which ends its hand-off from
                    // OnFormDataUpdateBefore.
                    ToolsMemory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            DataSource dataSource;
            UserDataSources userDataSources;
            UserDataSource batchSizeUD;
            UserDataSource bomCodeUD;

            try
            {
                TemporaryData = ApiFactory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CostsComparison) as ICostsComparison;
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)TemporaryData).LoadFromForm(form);
                    // A delete goes ahead only if CanDelete returns true on the freshly filled
                    // document; a refusal cancels the event with the document's error text.
                    if (!((IUDOBean)TemporaryData).CanDelete())
                    {
                        SetBubbleEvent(false, ((IUDOBean)TemporaryData).ErrorDescription);
                    }
                    else
                    {

                        // These data-source references are taken and released only inside this
                        // branch, so a refused delete never touches BatchSize or BomCode.
                        dataSource = form.DataSources;
                        userDataSources = dataSource.UserDataSources;
                        batchSizeUD = userDataSources.Item("BatchSize");
                        bomCodeUD = userDataSources.Item("BomCode");

                        try
                        {
                            batchSizeUD.ValueEx = "";
                            bomCodeUD.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            ToolsMemory.ReleaseComObject(bomCodeUD);
                            ToolsMemory.ReleaseComObject(batchSizeUD);
                            ToolsMemory.ReleaseComObject(userDataSources);
                            ToolsMemory.ReleaseComObject(dataSource);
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
                    // The form is released on every path, whether the delete was refused, accepted
                    // or threw.
                    ToolsMemory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after a delete; clearing the user data sources already happened before
        /// it.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Sets the Load user data source to 0 before every load and creates the source if the form
        /// does not have one yet.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            DataSource dataSource;
            UserDataSources userDataSources;
            UserDataSource loadUD, probeUD;
            try
            {
                form = businessObjectInfo.CurrentForm;
                dataSource = form.DataSources;
                userDataSources = dataSource.UserDataSources;

                try
                {
                    loadUD = userDataSources.Item("Load");
                    try
                    {
                        loadUD.ValueEx = "0";

                    }
                    finally
                    {
                        ToolsMemory.ReleaseComObject(loadUD);
                    }
                }
                catch
                {
                    // This path is reached when Item finds no Load source. It is created here with
                    // length 5, whereas OnFormDataUpdateAfter creates it with length 1.
                    probeUD = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        probeUD.ValueEx = "0";
                    }
                    catch { }
                    finally
                    {
                        ToolsMemory.ReleaseComObject(probeUD);
                    }
                }
                finally
                {
                    ToolsMemory.ReleaseComObject(userDataSources);
                    ToolsMemory.ReleaseComObject(dataSource);
                    ToolsMemory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;

            try
            {

                // Unlike the before-handlers, a failure here cannot cancel anything, because the
                // record is already loaded; errors are only logged and shown.
                TemporaryData = ApiFactory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CostsComparison) as ICostsComparison;
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)TemporaryData).LoadFromForm(form);
                    ((UIUDOBean)TemporaryData).LoadToForm(form);
                    // Called only after the document has been filled from the form, because it
                    // reads the document's batch-size lines.
                    SetBatchSizeMatrix(form, TemporaryData);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // In the finally, update mode is turned back to OK mode even after an error,
                    // so the form does not show the loaded record as changed; other modes are left
                    // as they are.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    ToolsMemory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #region HandleEvent

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only business-object events coming from the DORBEFEN_CostsComp form type are handled by
            // this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }
        #endregion
        /// <summary>
        /// Locks the editable cells of the default row in the DORBEFEN_CMP1 batch-size matrix, using
        /// the lines of the loaded document to find that row.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            Items items;
            Item item;
            Matrix matrix;
            CommonSetting cs;
            int len, i;

            try
            {
                items = form.Items;
                // The matrix is found by its item UID. A missing item or a non-matrix item makes
                // the code below throw, and the exception goes to the caller, which in
                // OnFormDataLoadAfter logs and displays it.
                item = items.Item("DORBEFEN_CMP1");
                matrix = item.Specific as Matrix;
                cs = matrix.CommonSetting;
                try
                {
                    len = udo.ExampleBatchSizes.Count;
                    // Only the first line whose U_IsDefault is "Y" is handled. If there is no such
                    // line, or there are no lines at all, nothing is locked.
                    for (i = 0; i < len; i++)
                    {
                        // SetCurrentLine moves the collection's cursor, so U_IsDefault reads line
                        // i.
                        udo.ExampleBatchSizes.SetCurrentLine(i);
                        if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                        {
                            // Document lines start at 0 and matrix rows start at 1, hence i + 1;
                            // for example, a default flag on line i = 2 locks columns 3 and 4 of
                            // row 3.
                            cs.SetCellEditable(i + 1, 3, false);
                            cs.SetCellEditable(i + 1, 4, false);
                            break;
                        }
                    }
                }

                finally
                {
                    // References are released from the innermost one out, in the reverse of the
                    // order they were taken.
                    ToolsMemory.ReleaseComObject(cs);
                    ToolsMemory.ReleaseComObject(matrix);
                    ToolsMemory.ReleaseComObject(item);
                    ToolsMemory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
