/*
 * Handles the data events of the costs comparison form. Before add, update and delete it builds a
 * fresh ICostsComparison document from the form, checks it, and cancels the event through
 * SetBubbleEvent with the document's ErrorDescription or the exception message. Update is split
 * across two events: OnFormDataUpdateBefore stores the form and document in TemporaryForm and
 * TemporaryData, and OnFormDataUpdateAfter writes the document back and releases that form. A
 * "Load" user data source serves as a flag, set to "0" before each load and to "1" after an
 * update. COM objects taken from the form are released in finally blocks, innermost first.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Items;
using SAPbouiCOM;
using System;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    using CylaLia.Core.UI.Attributes;

    /// <summary>
    /// Registers the handler for form type DORBEFEN_CostsComp; HandleEvent repeats the same check per
    /// event.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler() { }

        /// <summary>
        /// Copies the form into a new document and lets LoadToFormBeforeAdd decide. A false result
        /// or any exception cancels the add, and exceptions are also shown to the user.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            try
            {
                // Freezing stops redraw while the document reads and writes the form. The finally
                // block unfreezes it on every path, including after an exception.
                form.Freeze(true);
                (this.TemporaryData as UIUDOBean).LoadFromForm(form);
                if (!(this.TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, this.TemporaryData.ErrorDescription);
                }
            }
            catch(Exception ex) 
            {
                this.SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The handler keeps no reference to the form after the add check, so it is
                // released here.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clears the BatchSize and BomCode user data sources after a successful add so the next
        /// entry starts blank. Errors while clearing are ignored, and the releases still run.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            
            var sources = form.DataSources;
            var userDataSources = sources.UserDataSources;

            var batchSize = userDataSources.Item("BatchSize");
            var bomCode = userDataSources.Item("BomCode");

            try {
                batchSize.ValueEx = "";
                bomCode.ValueEx = "";
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(bomCode);
                Memory.ReleaseComObject(batchSize);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(sources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The cancelled flag decides who releases TemporaryForm. It is released here only when the
        /// update is refused. Otherwise it stays alive for OnFormDataUpdateAfter, which releases
        /// it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            TemporaryForm = businessObjectInfo.CurrentForm;
            bool cancelled = false;
            try
            {
                // The form is unfrozen in finally before the update goes ahead, whatever the
                // outcome of the check.
                TemporaryForm.Freeze(true);
                (this.TemporaryData as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!(this.TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, this.TemporaryData.ErrorDescription);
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
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Works on TemporaryForm rather than businessObjectInfo.CurrentForm, so it depends on
        /// OnFormDataUpdateBefore having run first for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sources = TemporaryForm.DataSources;
            var userDataSources = sources.UserDataSources;
            try
            {
                try
                {
                    // Any exception from Add is ignored, so the Item lookup below finds "Load"
                    // whether it was created here or earlier by OnFormDataLoadBefore.
                    userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch 
                { 
                }
                try
                {
                    (this.TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                    // Freeze(false) is called on both the success and failure paths. A LoadToForm
                    // failure is registered but, unlike the other handlers, not displayed, and the
                    // Load flag is still set.
                    TemporaryForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                var loadFlag = userDataSources.Item("Load");
                try
                {
                    // Marks the form as reloaded after the update. OnFormDataLoadBefore resets the
                    // flag to "0" on the next load.
                    loadFlag.ValueEx = "1";
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(loadFlag);
                }
            }
            finally
            {
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(sources);
                // Ends the ownership of TemporaryForm handed over from OnFormDataUpdateBefore.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// CanDelete on the document built from the form decides whether the delete proceeds. Only
        /// when it is allowed are the BatchSize and BomCode sources cleared.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            try
            {
                form.Freeze(true);
                (this.TemporaryData as UIUDOBean).LoadFromForm(form);
                if (!this.TemporaryData.CanDelete())
                {
                    this.SetBubbleEvent(false, this.TemporaryData.ErrorDescription);
                }
                else
                {
                    var sources = form.DataSources;
                    var userDataSources = sources.UserDataSources;
                    var batchSize = userDataSources.Item("BatchSize");
                    var bomCode = userDataSources.Item("BomCode");
                    try
                    {
                        try
                        {
                            // Failures while clearing are swallowed so they cannot cancel an
                            // allowed delete. The surrounding finally still releases the four
                            // objects.
                            batchSize.ValueEx = "";
                            bomCode.ValueEx = "";
                        }
                        catch (Exception)
                        {
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(bomCode);
                        Memory.ReleaseComObject(batchSize);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(sources);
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
        /// Resets the Load flag to "0" before data is loaded. On the first load Item throws because
        /// the source does not exist yet, so the catch creates it with Add and sets it. Later loads
        /// find it through Item.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var sources = form.DataSources;
            var userDataSources = sources.UserDataSources;
            
            try
            {
                var loadFlag = userDataSources.Item("Load");
                try
                {
                    loadFlag.ValueEx = "0";
                }
                finally
                {
                    Memory.ReleaseComObject(loadFlag);
                }
            }
            catch
            {
                // This second Add is not guarded, so a failure here reaches the outer finally and
                // the COM objects are still released.
                var loadFlag = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER,5);
                try
                {
                    try
                    {
                        loadFlag.ValueEx = "0";
                    }
                    catch { }
                }
                finally
                {
                    Memory.ReleaseComObject(loadFlag);
                }
            }
            finally
            {
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(sources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and writes it back. It then locks the
        /// default batch-size row in the matrix.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            Form form = businessObjectInfo.CurrentForm;
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
            try
            {
                form.Freeze(true);
                (this.TemporaryData as UIUDOBean).LoadFromForm(form);
                (this.TemporaryData as UIUDOBean).LoadToForm(form);
                SetBatchSizeMatrix(form, this.TemporaryData);

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Setting the mode back from update to OK leaves the form showing no pending
                // changes after the reload writes. Any other mode is left as it is.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// Limits this handler to events whose FormTypeEx is DORBEFEN_CostsComp. Every other form
        /// type is ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Makes the minimum and maximum batch size cells read-only on the matrix row of the
        /// default example batch size. Matrix rows are 1-based, so line index i maps to row i + 1.
        /// For example, a default at index 1 locks columns 3 and 4 of row 2. Other rows are not
        /// changed here, and if no line is "Y" nothing is locked.
        /// </summary>
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, ICostsComparison udo)
        {
            var items = form.Items;
            var item = items.Item("DORBEFEN_CMP1");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;

            var matrixCommonSettings = matrix.CommonSetting;
            
            try
            {
                // Scans every line of ExampleBatchSizes; with 3 lines indices 0 to 2 are
                // checked. Stops at the first line with U_IsDefault "Y".
                for (int i = 0, count = udo.ExampleBatchSizes.Count; i < count; i++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(i);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        matrixCommonSettings.SetCellEditable(i + 1, 3, false); //batch size minimum
                        matrixCommonSettings.SetCellEditable(i + 1, 4, false); //batch size maximum
                        break;
                    }
                }
            }
            finally
            {
                // Released in the reverse order of acquisition: settings, matrix, item, then the
                // items collection.
                Memory.ReleaseComObject(matrixCommonSettings);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

    }
}
