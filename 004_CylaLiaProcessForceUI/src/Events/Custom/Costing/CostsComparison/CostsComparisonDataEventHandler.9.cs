/*
 * Handles the add, update, delete and load data events of the costs comparison form. Before each
 * add, update and delete, and after each load, it creates a fresh costs comparison document from
 * the factory and fills it from the form. When the document rejects the data, the event is
 * cancelled with the document's error text. An update is split across two calls: the Before
 * handler keeps the form in TemporaryForm, and the After handler writes the document back to it
 * and releases it. The "Load" user data source is set to 0 before a load and to 1 after an update.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using ICostsComparison = CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    public partial class CostsComparisonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
        {
        }

        /// <summary>
        /// Builds the document, reads the form into it, and lets LoadToFormBeforeAdd prepare and
        /// check the form. A false result or any exception cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // TemporaryData is replaced on every event, so no document is carried over from an
            // earlier event.
            TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_oCOSTS_COMPARISON) as ICostsComparison;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the form is read and written. The finally unfreezes
                // it even when an exception cancels the event.
                form.Freeze(true);
                ((UIUDOBean)(ICostsComparison)TemporaryData).LoadFromForm(form);
                if (!((UIUDOBean)(ICostsComparison)TemporaryData).LoadToFormBeforeAdd(form))
                {
                    // SetBubbleEvent(false, ...) stops the add from reaching the database and
                    // passes on the document's ErrorDescription.
                    this.SetBubbleEvent(false, (TemporaryData as IUDOBean).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // This handler owns the form reference taken from businessObjectInfo, so it
                // releases it here.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, clears the BatchSize and BomCode user data sources so that the
        /// next new entry starts empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                SAPbouiCOM.UserDataSource dBatchSize = userDataSources.Item("BatchSize");
                SAPbouiCOM.UserDataSource dBomCode = userDataSources.Item("BomCode");
                // Failures while clearing are ignored. The finally releases the COM objects in the
                // reverse order they were obtained.
                try
                {
                    dBatchSize.ValueEx = "";
                    dBomCode.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(dBomCode);
                    Memory.ReleaseComObject(dBatchSize);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // The outer catch only rethrows, so a failure to look up the data sources, such as
                // a missing "BatchSize", reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// Same pattern as the add check, using LoadToFormBeforeUpdate. The form is not released on
        /// success because OnFormDataUpdateAfter still needs it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_oCOSTS_COMPARISON) as ICostsComparison;
            // The form is kept in TemporaryForm rather than released here, because
            // OnFormDataUpdateAfter reuses it and releases it there. An update that is cancelled
            // never reaches the After event, so it is released here then.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Set on either kind of failure, and decides whether the finally releases
            // TemporaryForm.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)(ICostsComparison)TemporaryData).LoadFromForm(TemporaryForm);
                if (!((UIUDOBean)(ICostsComparison)TemporaryData).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, (TemporaryData as IUDOBean).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                this.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }



        /// <summary>
        /// Depends on OnFormDataUpdateBefore having stored TemporaryForm and TemporaryData for the
        /// same update. Writes the document back to the form, sets "Load" to 1, then releases the
        /// stored form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Makes sure "Load" exists before it is read below. Any failure of Add is
                        // ignored, so an existing source is kept as it is.
                        userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch
                    {
                    }
                    try
                    {
                        (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                        // The form is unfrozen whether or not LoadToForm succeeds. Errors are
                        // recorded with RegisterError, not shown to the user, and the rest of the
                        // handler still runs.
                        TemporaryForm.Freeze(false);

                    }
                    catch (Exception ex)
                    {
                        TemporaryForm.Freeze(false);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }

                    // "Load" is set to 1 here, after an update, and reset to 0 by
                    // OnFormDataLoadBefore before each load.
                    SAPbouiCOM.UserDataSource uds = userDataSources.Item("Load");
                    try
                    {
                        uds.ValueEx = "1";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                    // Ends the hand-off begun in OnFormDataUpdateBefore; TemporaryForm must not be
                    // used after this.
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        /// <summary>
        /// Reads the form into a new document and asks CanDelete. A refusal cancels the delete with
        /// the document's error text; otherwise BatchSize and BomCode are cleared.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_oCOSTS_COMPARISON) as ICostsComparison;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                ((UIUDOBean)(ICostsComparison)TemporaryData).LoadFromForm(form);
                if (!((TemporaryData as IUDOBean).CanDelete()))
                {
                    this.SetBubbleEvent(false, (TemporaryData as IUDOBean).ErrorDescription);
                }
                else
                {
                    // These data source objects are released in the inner finally; the form itself
                    // is released in the outer finally.
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource dBatchSize = userDataSources.Item("BatchSize");
                    SAPbouiCOM.UserDataSource dBomCode = userDataSources.Item("BomCode");
                    try
                    {
                        dBatchSize.ValueEx = "";
                        dBomCode.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dBomCode);
                        Memory.ReleaseComObject(dBatchSize);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                 }

            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// No work is done after a delete.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Makes sure the "Load" user data source exists and holds 0 before the record is loaded.
        /// </summary>
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    // If looking up "Load" throws, the catch below creates it instead.
                    SAPbouiCOM.UserDataSource uds = userDataSources.Item("Load");
                    try
                    {
                        uds.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds);
                    }

                }
                catch
                {
                    // Created with length 5 here, while the update path creates it with length 1;
                    // whichever path runs first decides the length.
                    SAPbouiCOM.UserDataSource uds1 = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        uds1.ValueEx = "0";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds1);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // Failures while getting the data sources, or while adding "Load", are rethrown to
                // the caller.
                throw;
            }
        }

        /// <summary>
        /// After a record loads, fills a new document from the form and writes it back. It then
        /// locks the default example batch size row in the matrix.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_oCOSTS_COMPARISON) as ICostsComparison;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                UIUDOBean udo = (TemporaryData as UIUDOBean);
                udo.LoadFromForm(form);
                udo.LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);

            }
            catch (Exception ex)
            {
                // Errors are shown but not rethrown, and the finally still resets the mode and
                // unfreezes the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Writing values back can put the form into update mode. Resetting it to OK mode
                // keeps a just-loaded record from appearing modified.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx is "DORBEFEN_CostsComp" are handled, which matches the
        /// EnableEvent attribute on the class.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Finds the first example batch size line with U_IsDefault equal to "Y" and makes cells 3
        /// and 4 of its matrix row read-only.
        /// </summary>
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, ICostsComparison udo)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DORBEFEN_CMP1");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting commonSetting = matrix.CommonSetting;
            try
            {
                // The count is read once, and SetCurrentLine moves the child cursor so that
                // U_IsDefault refers to line i.
                int exampleBatchSizesCount = (udo.ExampleBatchSizes as IUDOChildBean).Count;
                for (int i = 0; i < exampleBatchSizesCount; i++)
                {
                    (udo.ExampleBatchSizes as IUDOChildBean).SetCurrentLine(i);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {

                        commonSetting.SetCellEditable(i + 1, 3, false);
                        commonSetting.SetCellEditable(i + 1, 4, false);
                        // The break means only the first default line is locked, even if more
                        // lines are marked "Y".
                        break;
                    }
                }
            }
            finally
            {
                // Releases the matrix chain from CommonSetting back to Items, in the reverse order
                // it was obtained.
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
