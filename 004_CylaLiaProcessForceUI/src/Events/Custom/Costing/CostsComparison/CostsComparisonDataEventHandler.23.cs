/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_CostsComp" form by
 * building a fresh costs comparison UDO from the factory, filling it from the form with
 * LoadFromForm, and letting it validate or write values back. Failed checks or exceptions in the
 * before-events pass false and an error text to SetBubbleEvent. Updates are split across two
 * calls: OnFormDataUpdateBefore stores the document in TemporaryData and the form in
 * TemporaryForm, and OnFormDataUpdateAfter reuses both, so the two must run in that order on the
 * same handler. A "Load" user data source is set to "0" before a load and to "1" after an update.
 * After a load, SetBatchSizeMatrix locks the row of the default batch size. Each COM object taken
 * from the form is freed with Memory.ReleaseComObject, children before their parents.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.Core.DI;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// This form type string is tested again in HandleEvent, so both places must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]

    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {

        public CostsComparisonDataEventHandler()
        {

        }

        /// <summary>
        /// A new document is created on every add, so nothing from an earlier event carries over.
        /// It is filled from the form and then checked by LoadToFormBeforeAdd, whose false result
        /// cancels with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing during the read and write-back. The unfreeze
                // is in finally, so an exception cannot leave the form frozen.
                form.Freeze(true);
                ((TemporaryData as UIUDOBean)).LoadFromForm(form);

                if (!((TemporaryData as UIUDOBean)).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false, TemporaryData.ErrorDescription);
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and its message is both registered and shown
                // to the user.
                this.SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form is released here because OnFormDataAddAfter reads its own form from
                // businessObjectInfo.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After an add, the BatchSize and BomCode user data sources are cleared. Errors from the
        /// writes are ignored so that the releases in finally still run.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            DataSources formDataSources = form.DataSources;
            UserDataSources userDataSources = formDataSources.UserDataSources;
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
                // The objects are released in reverse order of acquisition, so each child goes
                // before the collection that produced it.
                Memory.ReleaseComObject(bomCode);
                Memory.ReleaseComObject(batchSize);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(formDataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The form is stored in TemporaryForm and not released here unless the update is cancelled,
        /// because OnFormDataUpdateAfter reuses it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            TemporaryForm = businessObjectInfo.CurrentForm;
            // This flag is set on both the validation failure and the exception path. The finally
            // block uses it to decide whether the form still has to be handed on.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((TemporaryData as UIUDOBean)).LoadFromForm(TemporaryForm);

                if (!((TemporaryData as UIUDOBean)).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }

            }
            catch (Exception ex)
            {
                cancelled = true;
                this.SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// This method has no form of its own. It uses TemporaryData and TemporaryForm exactly as
        /// OnFormDataUpdateBefore left them, and it ignores businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            DataSources formDataSources = TemporaryForm.DataSources;
            UserDataSources uds = formDataSources.UserDataSources;
            try
            {
                try
                {
                    // The "Load" source may already exist because OnFormDataLoadBefore creates it
                    // with length 5. Any error from this Add is ignored, and the source is looked
                    // up by name below.
                    uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                try
                {
                    ((TemporaryData as UIUDOBean)).LoadToForm(TemporaryForm);
                    TemporaryForm.Freeze(false);
                }
                catch(Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    // Errors from the write-back are only registered, not displayed. They do not
                    // stop the "Load" flag from being set.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                UserDataSource load = uds.Item("Load");
                try
                {
                    // Setting "1" here after an update mirrors the "0" that OnFormDataLoadBefore
                    // writes before a load.
                    load.ValueEx = "1";
                }
                catch
                {

                }
                finally
                {
                    Memory.ReleaseComObject(load);
                }
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(formDataSources);
                // This release ends the form handoff begun in OnFormDataUpdateBefore.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// A delete is allowed only if CanDelete on the freshly loaded document returns true. In
        /// that case BatchSize and BomCode are cleared before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((TemporaryData as UIUDOBean)).LoadFromForm(form);

                // When CanDelete fails, the user data sources are left untouched and the
                // document's ErrorDescription is reported.
                if (!TemporaryData.CanDelete())
                    this.SetBubbleEvent(false, TemporaryData.ErrorDescription);
                else
                {
                    DataSources formDataSources = form.DataSources;
                    UserDataSources userDataSources = formDataSources.UserDataSources;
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
                        Memory.ReleaseComObject(bomCode);
                        Memory.ReleaseComObject(batchSize);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(formDataSources);
                    }
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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
        /// Resets the "Load" flag to "0" before a record loads. If looking it up throws, the catch
        /// creates the source with length 5 and sets it there.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            DataSources formDataSources = form.DataSources;
            UserDataSources userDataSources = formDataSources.UserDataSources;
            try
            {
                UserDataSource load = userDataSources.Item("Load");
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
                // This Add is not guarded itself, so a failure here leaves the handler. Only the
                // value write after it has its errors ignored.
                UserDataSource _ = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    _.ValueEx = "0";
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(_);
                }
            }
            finally
            {
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(formDataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reads the loaded record into a new document, writes it back through LoadToForm, then
        /// locks the default batch size row. Exceptions are displayed but nothing is cancelled,
        /// since the load has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                ((TemporaryData as UIUDOBean)).LoadFromForm(form);
                ((TemporaryData as UIUDOBean)).LoadToForm(form);

                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // If the write-back left the form in update mode, it is set back to OK mode, so a
                // record that was only loaded does not appear modified.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_CostsComp" are handled.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive. Events from any other form type are not
            // handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Looks for the first ExampleBatchSizes line with U_IsDefault "Y" and makes columns 3 and
        /// 4 of that row read-only in matrix "DORBEFEN_CMP1". With zero lines, i is -1 and the loop
        /// body never runs.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item it = items.Item("DORBEFEN_CMP1");
            Matrix matrix = it.Specific as Matrix;
            SAPbouiCOM.CommonSetting csMatrix = matrix.CommonSetting;
            try
            {
                // Scans rows 0 to Count-1; the matrix row index is j + 1 because matrix rows are
                // 1-based while the UDO lines are 0-based.
                for (int i = udo.ExampleBatchSizes.Count - 1, j = 0; j <= i; j++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(j);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        csMatrix.SetCellEditable(j + 1, 3, false);
                        csMatrix.SetCellEditable(j + 1, 4, false);
                        break;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(csMatrix);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(it);
                Memory.ReleaseComObject(items);
            }
        }

    }
}
