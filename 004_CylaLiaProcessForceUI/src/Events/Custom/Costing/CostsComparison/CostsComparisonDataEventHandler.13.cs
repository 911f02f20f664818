/*
 * Handles the add, update, delete and load data events of forms of type "DORBEFEN_CostsComp",
 * moving values between the form and a costs comparison document built by UdoFactoryClass. Each
 * Before handler loads a fresh document from the form and cancels the event with
 * SetBubbleEvent(false, ...) when a check fails or an exception is thrown. The update pair shares
 * TemporaryForm and TemporaryData, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter
 * of the same update. A "Load" user data source is set to "0" before a record loads and to "1"
 * after an update reloads the form. After a load, the row of the default example batch size is
 * locked in the matrix.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.DataAccessMethods;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Functions;
using CylaLia.Core.UI.UserInterface.ApplicationForms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.UI.Menus;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document is built for every add, so nothing from an earlier event's document
            // is carried into this one.
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes its
                // fields; the finally block unfreezes and releases the form on every path,
                // cancellation included.
                form.Freeze(true);
                (TemporaryData as API.Core.UIUDOBean).LoadFromForm(form);                
                // A false result from LoadToFormBeforeAdd means the document rejects the add; its
                // ErrorDescription is passed along as the add is cancelled.
                if (!(TemporaryData as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception E)
            {
                // Any exception also cancels the add, besides being registered and displayed.
                SetBubbleEvent(false, E.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(E.Message, true, E);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after the add and empties the BatchSize and BomCode user data sources so the next
        /// entry does not start with them.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            // Item is called outside the try, so an error in getting a source leaves this handler
            // instead of being ignored.
            var batchSize = uds.Item("BatchSize");
            var bomCode = uds.Item("BomCode");
            try
            {
                // Errors from writing these values are ignored; the finally block still releases
                // every COM object.
                batchSize.ValueEx = "";
                bomCode.ValueEx = "";
            }
            catch { }
            finally
            {
                // COM objects are released child first, in the reverse order of how they were
                // fetched.
                Memory.ReleaseComObject(bomCode);
                Memory.ReleaseComObject(batchSize);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add and delete, the form is kept in TemporaryForm so OnFormDataUpdateAfter can
        /// reload it from the same TemporaryData.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.CostsComparison) as ICostsComparison;
            TemporaryForm = businessObjectInfo.CurrentForm;
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryData as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                if (!(TemporaryData as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception E)
            {
                cancelled = true;
                SetBubbleEvent(false, E.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(E.Message, true, E);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Works on TemporaryForm and TemporaryData as set by OnFormDataUpdateBefore, not on
        /// businessObjectInfo.CurrentForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var dataSource = TemporaryForm.DataSources;
            var UDS = dataSource.UserDataSources;
            try
            {
                try
                {
                    // An error from Add, for example when "Load" already exists after
                    // OnFormDataLoadBefore, is ignored so the handler can fetch the source with
                    // Item below.
                    UDS.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                    (TemporaryData as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    TemporaryForm.Freeze(false);
                }
                catch (Exception E)
                {
                    TemporaryForm.Freeze(false);
                    // A failed reload is only registered, not displayed, and the handler still
                    // goes on to set "Load".
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                }
                UserDataSource loadDS = UDS.Item("Load");
                try
                {
                    // "Load" becomes "1" after the reload; OnFormDataLoadBefore sets it back to
                    // "0" before the next record loads.
                    loadDS.ValueEx = "1";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(loadDS);
                }
            }
            finally
            {
                Memory.ReleaseComObject(UDS);
                Memory.ReleaseComObject(dataSource);
                // TemporaryForm is released here, and in OnFormDataUpdateBefore only when the update
                // is cancelled, because both handlers of one update share it.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// The delete is cancelled unless CanDelete on the document loaded from the form allows it;
        /// only an allowed delete empties BatchSize and BomCode.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (TemporaryData as API.Core.UIUDOBean).LoadFromForm(form);
                if (!TemporaryData.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    var ds = form.DataSources;
                    var uds = ds.UserDataSources;
                    var batchSize = uds.Item("BatchSize");
                    var bomCode = uds.Item("BomCode");
                    try
                    {
                        batchSize.ValueEx = "";
                        bomCode.ValueEx = "";
                    }
                    catch { }
                    Memory.ReleaseComObject(bomCode);
                    Memory.ReleaseComObject(batchSize);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);

                }
            }
            catch (Exception E)
            {
                SetBubbleEvent(false, E.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(E.Message, true, E);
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
        /// Sets "Load" to "0" before a record loads. When Item throws, for example because the
        /// source does not yet exist, the catch adds it and sets it there.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var ds = form.DataSources;
            var UDS = ds.UserDataSources;
            try
            {
                UserDataSource load = UDS.Item("Load");
                try
                {
                    load.ValueEx = "0";
                }
                finally
                {
                    Memory.ReleaseComObject(load);
                }
            }
            catch
            {
                // Here the source is added with length 5, while OnFormDataUpdateAfter adds it with
                // length 1.
                UserDataSource load = UDS.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    load.ValueEx = "0";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(load);
                }
            }
            finally
            {
                Memory.ReleaseComObject(UDS);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a record loads, a fresh document reads the form and writes back to it, then
            // SetBatchSizeMatrix locks the default batch size row.
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (TemporaryData as API.Core.UIUDOBean).LoadFromForm(form);
                (TemporaryData as API.Core.UIUDOBean).LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (Exception E)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(E.Message, true, E);
            }
            finally
            {
                // Writing values back to the form can switch it to update mode; setting OK mode
                // keeps the freshly loaded record from showing as changed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits every handler in this class to forms of type "DORBEFEN_CostsComp", the same type
            // given to EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Locks columns 3 and 4 of the matrix in item "DORBEFEN_CMP1" for the first example batch
        /// size line whose U_IsDefault is "Y"; other rows are not touched.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            var items = form.Items;
            var item = items.Item("DORBEFEN_CMP1");
            var matrix = item.Specific as Matrix;
            var settings = matrix.CommonSetting;

            try
            {
                // Scans rows 0 to Count-1; with no rows the loop body never runs. Only the first
                // row marked "Y" is locked, then the loop stops.
                for (int i = udo.ExampleBatchSizes.Count - 1, j = 0; j <= i; j++)
                {
                    // SetCurrentLine moves the collection's cursor, so U_IsDefault below reads
                    // line j.
                    udo.ExampleBatchSizes.SetCurrentLine(j);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        // Document lines count from 0 and matrix rows here from 1, so line j maps
                        // to row j + 1; for example line j = 2 locks row 3.
                        settings.SetCellEditable(j + 1, 3, false);
                        settings.SetCellEditable(j + 1, 4, false);
                        break;
                    }
                }
            }
            finally
            {
                // Released child first, in the reverse order of how the objects were fetched.
                Memory.ReleaseComObject(settings);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }

}
