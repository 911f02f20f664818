/*
 * Handles SAP Business One UI data events on the costs-comparison form. Before add, update and
 * delete, it builds a fresh costs-comparison document from the form through the UDO factory and
 * lets that document validate or rewrite the form. If validation fails or throws, the event is
 * cancelled with the document's error text. After a load, it refills the form from the document,
 * locks the cost cells of the default example batch-size row and turns update mode back into OK
 * mode. TemporaryData and TemporaryForm carry state from the update-before handler to the
 * update-after handler, and the COM objects taken from the form are released in finally blocks.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Native;
using CylaLia.Core.DI.Data;
using CylaLia.ProcessForce.Core.Reflection;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.BillOfMaterials;


using DataSource = SAPbouiCOM.DataSource;
using Log = PostSharp.Patterns.Diagnostics.LogAttribute;
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// Handles data events only for forms of type "DORBEFEN_CostsComp"; HandleEvent checks the same
    /// type at run time.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler() : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Each event gets a new, empty document; it is filled from the form inside the try
            // block below, so a failure there becomes a cancelled add.
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison;
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and rewrites the form; the
                // finally block unfreezes even when validation throws.
                Form.Freeze(true);
                TemporaryData.LoadFromForm(Form);
                // A false result refuses the add, and SetBubbleEvent(false, …) cancels it with the
                // document's own error text.
                if (!TemporaryData.LoadToFormBeforeAdd(Form))
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and its message is both registered and
                // displayed.
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Once the add has gone through, the BatchSize and BomCode user data sources are
            // emptied; any error while clearing them is ignored.
            var Form = businessObjectInfo.CurrentForm;
            var ds = Form.DataSources;
            var userDS = ds.UserDataSources;
            var batchMin = userDS.Item("BatchSize");
            var bomCode = userDS.Item("BomCode");
            try
            {
                batchMin.ValueEx = "";
                bomCode.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                // Released in the reverse order from the one in which they were obtained.
                Memory.ReleaseComObject(bomCode);
                Memory.ReleaseComObject(batchMin);
                Memory.ReleaseComObject(userDS);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(Form);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison;
            // Kept in a field because the update-after handler works on this same form; that
            // handler releases it, so this handler releases it only when the update is refused.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Records whether the update was cancelled, which decides in the finally block whether
            // the form is released here.
            bool refused = false;
            
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryData.LoadFromForm(TemporaryForm);
                // A false result refuses the update and cancels the event with the document's
                // error text.
                if (!TemporaryData.LoadToFormBeforeUpdate(TemporaryForm))
                {
                    refused = true;
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                 }
            }
            catch (Exception ex)
            {
                refused = true;
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (refused)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Works on the TemporaryForm kept by the update-before handler rather than on
            // businessObjectInfo.CurrentForm, so it relies on that handler having run first.
            var ds = TemporaryForm.DataSources;
            var userDs = ds.UserDataSources;
            try
            {
                try
                {
                    // Add throws when "Load" already exists, so the empty catch turns this into
                    // add-if-missing.
                    userDs.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                try
                {
                    // Writes the document loaded before the update back into the form. The form is
                    // unfrozen on both paths, and a failure is registered without being displayed
                    // and does not stop the Load flag being set.
                    TemporaryData.LoadToForm(TemporaryForm);
                    TemporaryForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                var load = userDs.Item("Load");

                try
                {
                    // After an update, Load is set to 1; the load-before handler sets it to 0.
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
                Memory.ReleaseComObject(userDs);
                Memory.ReleaseComObject(ds);
                // Releases the form kept by update-before, which left it unreleased when the
                // update was accepted.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison;
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                
                TemporaryData.LoadFromForm(Form);
                // CanDelete decides whether the record may be deleted; a refusal cancels the
                // delete with the document's error text.
                if (!TemporaryData.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    // Only when the delete is allowed are BatchSize and BomCode emptied, as after
                    // an add.
                    var ds = Form.DataSources;
                    var userDS = ds.UserDataSources;
                    var batchMin = userDS.Item("BatchSize");
                    var bomCode = userDS.Item("BomCode");
                    try
                    {
                        batchMin.ValueEx = "";
                        bomCode.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(bomCode);
                        Memory.ReleaseComObject(batchMin);
                        Memory.ReleaseComObject(userDS);
                        Memory.ReleaseComObject(ds);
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
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }
        
        /// <summary>
        /// Nothing needs doing after a delete.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            var ds = Form.DataSources;
            var userDS = ds.UserDataSources;
            try
            {
                // Item throws when "Load" does not exist yet; the outer catch then adds it with
                // size 5. Either way, Load holds "0" before the record loads.
                var load = userDS.Item("Load");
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
                var load = userDS.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    load.ValueEx = "0";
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
                Memory.ReleaseComObject(userDS);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(Form);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Rebuilds the document from the newly loaded form and writes it back, so the form
            // shows what the document derives from the record.
            TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison;
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                TemporaryData.LoadFromForm(Form);
                TemporaryData.LoadToForm(Form);
                // Locks the cost cells of the default batch-size row, using the document just
                // loaded.
                SetBatchSizeMatrix(Form, TemporaryData as API.Documents.Costing.CostsComparison.ICostsComparison);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even when loading failed: a form left in update mode is put back into OK
                // mode before it is unfrozen and released.
                if (Form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                   Form.Mode=BoFormMode.fm_OK_MODE;
                }
                
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The event is handled only when the form type matches the one given in EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        [Log]
        public static void SetBatchSizeMatrix(Form form, API.Documents.Costing.CostsComparison.ICostsComparison udo)
        {
            var items = form.Items;
            var item = items.Item("DORBEFEN_CMP1");
            var matrix = item.Specific as Matrix;
            var commonSetting = matrix.CommonSetting;
            try
            {
                // Scans rows 0 to Count-1 and stops at the first default row. Matrix rows are
                // 1-based, hence count + 1; columns 3 and 4 are the cost cells locked for that row.
                for (int i = udo.ExampleBatchSizes.Count, count = 0; count < i; count++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(count);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        commonSetting.SetCellEditable(count + 1, 3, false);
                        commonSetting.SetCellEditable(count + 1, 4, false);
                        break;
                    }
                }
            }
            finally
            {
                // The matrix objects are released in the reverse order from the one in which they
                // were obtained, even if the loop throws.
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
