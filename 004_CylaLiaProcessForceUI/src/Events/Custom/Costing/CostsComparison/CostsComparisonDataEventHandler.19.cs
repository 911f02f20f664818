/*
 * Handles SAP Business One form data events for the costs comparison form. The add, update and
 * delete before-events each build a new costs comparison document from the factory, read the form
 * into it and let it check or adjust the action; a refusal or an exception cancels the action
 * through SetBubbleEvent with the message. The update pair shares state: OnFormDataUpdateBefore
 * leaves TemporaryData and TemporaryForm for OnFormDataUpdateAfter, which writes the document back
 * and releases the form. A user data source named Load is set to 0 before each data load and to 1
 * after an update, and each load ends by locking the default batch size row in the matrix.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.MD;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Core.Interfaces.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The form type here is the same string that HandleEvent compares, so the two must be changed
    /// together.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler() : base()
        {
        }

        /// <summary>
        /// The document copies the form's values and then gets to adjust the form through
        /// LoadToFormBeforeAdd. If that returns false, the add is cancelled with the document's
        /// ErrorDescription. Whether the add is cancelled or goes ahead, the finally block
        /// unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A fresh document is created for each event, so nothing from an earlier event is
            // reused.
            TemporaryData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PRC_CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while it is read and rewritten. The finally block unfreezes
                // it even on the early returns.
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);
                if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, overwritesNewError: true, ex);
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// After a successful add, the BatchSize and BomCode user data sources are cleared so the
        /// next entry starts empty. Failures while clearing them are ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            DataSource ds = form.DataSources;
            var udss = ds.UserDataSources;
            // These lookups sit outside the try, so only the two assignments are guarded.
            var ds1 = udss.Item("BatchSize");
            var ds2 = udss.Item("BomCode");
            try
            {
                ds1.ValueEx = "";
                ds2.ValueEx = "";
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // COM objects are released in the reverse order they were obtained, from the data
                // source objects down to the form.
                Memory.ReleaseComObject(ds2);
                Memory.ReleaseComObject(ds1);
                Memory.ReleaseComObject(udss);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PRC_CostsComparison) as ICostsComparison;
            // When the update goes ahead, the form is kept in TemporaryForm and is not released here,
            // because OnFormDataUpdateAfter still needs it and releases it itself.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // This flag becomes true only when the document accepts the update, because only then
            // does OnFormDataUpdateAfter take over the form. On refusal or exception it stays
            // false and the finally block releases the form here.
            var keepForm = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!(TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    keepForm = true;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, overwritesNewError: true, ex);
                return;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (!keepForm)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// This requires that OnFormDataUpdateBefore ran and kept the form. It uses that call's
        /// TemporaryForm and TemporaryData rather than the form in businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var ds = TemporaryForm.DataSources;

            var udss = ds.UserDataSources;
            try
            {
                try
                {
                    // Any failure to add is ignored and "Load" is then fetched by name. A source
                    // created earlier by OnFormDataLoadBefore, with length 5, is reused instead.
                    udss.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {

                }
                // The document read before the update is written back into the form. The form is
                // unfrozen on both paths, and an error is registered but not displayed.
                try
                {

                    (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                    TemporaryForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    ExceptionHandler.RegisterError(ex.Message, overwritesNewError: true, ex);
                }
                // After an update Load is set to "1". OnFormDataLoadBefore resets it to "0".
                var ds1 = udss.Item("Load");
                try
                {
                    ds1.ValueEx = "1";
                }
                catch (Exception ex)
                {

                }
                Memory.ReleaseComObject(ds1);

            }
            finally
            {
                Memory.ReleaseComObject(udss);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(TemporaryForm);

            }
        }

        /// <summary>
        /// If CanDelete refuses, the delete is cancelled with the document's ErrorDescription.
        /// Otherwise BatchSize and BomCode are cleared before the delete goes on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PRC_CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);
                if (!TemporaryData.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    DataSource ds = form.DataSources;
                    var udss = ds.UserDataSources;
                    var ds1 = udss.Item("BatchSize");
                    var ds2 = udss.Item("BomCode");
                    try
                    {
                        ds1.ValueEx = "";
                        ds2.ValueEx = "";
                    }
                    catch (Exception ex)
                    {

                    }
                    finally
                    {
                        Memory.ReleaseComObject(ds2);
                        Memory.ReleaseComObject(ds1);
                        Memory.ReleaseComObject(udss);
                        Memory.ReleaseComObject(ds);

                    }

                }


            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, overwritesNewError: true, ex);
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The "Load" user data source is set to "0". If fetching or setting it throws, the bare
        /// catch adds the source with length 5 and sets it to "0" there.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var ds = form.DataSources;

            var udss = ds.UserDataSources;
            try
            {
                var ds1 = udss.Item("Load");
                try
                {
                    ds1.ValueEx = "0";
                }
                finally
                {
                    Memory.ReleaseComObject(ds1);
                }
            }
            catch
            {

                var us = udss.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    try
                    {
                        us.ValueEx = "0";
                    }
                    catch (Exception ex)
                    {

                    }
                }
                finally
                {
                    Memory.ReleaseComObject(us);
                }


            }
            finally
            {
                Memory.ReleaseComObject(udss);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);

            }
        }

        /// <summary>
        /// The document is read from the newly loaded form and written straight back, and then the
        /// matrix lock is applied. Errors are displayed but the load is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PRC_CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);
                (TemporaryData as UIUDOBean).LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, overwritesNewError: true, ex);
                return;
            }
            finally
            {
                // If loading left the form in update mode, it is set back to OK mode so it does
                // not appear modified. This also runs after an error.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_CostsComp are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// In item DORBEFEN_CMP1, matrix columns 3 and 4 are made read-only for the first example
        /// batch size line marked as default. Other rows are not changed, and with no lines nothing
        /// is locked.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            var items = form.Items;
            var item = items.Item("DORBEFEN_CMP1");
            Matrix matrix = (item.Specific as Matrix);
            var cs = matrix.CommonSetting;
            try
            {
                // Scans rows 0 to Count-1 and stops at the first row whose U_IsDefault is "Y".
                // With 4 rows, rows 0 to 3 are tested.
                for (int i = udo.ExampleBatchSizes.Count - 1, j = 0; j <= i; j++)
                {
                    // This moves the document's line cursor, so it ends on the default line, or on
                    // the last line if none is marked.
                    udo.ExampleBatchSizes.SetCurrentLine(j);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        cs.SetCellEditable(j + 1, 3, false);
                        cs.SetCellEditable(j + 1, 4, false);
                        break;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cs);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
