/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_CostsComp" form in the SAP
 * Business One UI API, using a costs comparison document built by UdoFactoryClass. Each
 * before-handler loads a fresh document from the form and vetoes the event through
 * SetBubbleEvent(false, ...) when validation fails or an exception is thrown. The update pair
 * shares TemporaryData and TemporaryForm, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having run first for the same form. A "Load" user data source is set to
 * "0" before each load and to "1" after an update reload. The form is frozen while it is read and
 * written, and the COM objects that are fetched are released in finally blocks.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Items.CapacityCalculator;
using CylaLia.ProcessForce.API.Utility;
using CylaLia.ProcessForce.Infrastructure.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CostsComp")]
    [LogAspect]
    public class CostsComparisonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new document before it is added, and cancels the add with the document's
        /// error description when LoadToFormBeforeAdd returns false. TemporaryData is replaced on
        /// every call.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If the factory result is not an ICostsComparison, the cast gives null and the
                // UIUDOBean call below throws inside the inner try, which cancels the add.
                this.TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CostsComparison) as
                    CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison;
     
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document is read from it
                    // and written back; the finally block always unfreezes it.
                    form.Freeze(true);
                    ((this.TemporaryData) as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!((this.TemporaryData) as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        this.SetBubbleEvent(false, this.TemporaryData.ErrorDescription);

                }
                catch (Exception ex)
                {
                    // Exceptions here cancel the add and are displayed rather than rethrown, so
                    // the add event ends in a normal veto.
                    this.SetBubbleEvent(false, ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                  
                    form.Freeze(false);
                    // The add handlers keep no reference to the form, so it is released at the end
                    // of this method.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }



            }
            catch (Exception ex)
            {

                // Only failures outside the inner try, such as in CreateDocument or CurrentForm,
                // reach this catch, and they are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Once the add has gone through, clears the BatchSize and BomCode user data sources. If
        /// either source is missing, Item throws before the inner try, so the error propagates and
        /// nothing is released.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                SAPbouiCOM.UserDataSource BatchSizeUDS = userDataSources.Item("BatchSize");
                SAPbouiCOM.UserDataSource BomCodeUDS = userDataSources.Item("BomCode");
                try
                {
                    BatchSizeUDS.ValueEx = "";
                    BomCodeUDS.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    // The COM objects are released in the reverse order of acquisition, ending
                    // with the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(BomCodeUDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(BatchSizeUDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Follows the add pattern, using LoadToFormBeforeUpdate for validation. The cancelled flag
        /// decides whether the form is released now or left for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CostsComparison) as
                    CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison;
                // Unless the update is cancelled, the form is kept in a field rather than released because
                // OnFormDataUpdateAfter reloads the document into this same form with the data captured here.
                this.TemporaryForm = businessObjectInfo.CurrentForm;
                // Set on a validation failure and on an exception, the two cases in which the
                // update is vetoed.
                bool cancelled = false;
                try
                {
                    this.TemporaryForm.Freeze(true);
                    
                    (this.TemporaryData as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(this.TemporaryForm);
                    if (!(this.TemporaryData as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(this.TemporaryForm))
                    {
                        cancelled = true;
                        this.SetBubbleEvent(false, this.TemporaryData.ErrorDescription);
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
                  
                    this.TemporaryForm.Freeze(false);
                    // When the update goes ahead, the form stays referenced in TemporaryForm and
                    // OnFormDataUpdateAfter releases it.
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);

                }



            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Uses the TemporaryForm and TemporaryData captured by OnFormDataUpdateBefore rather than
        /// businessObjectInfo. It writes the document back into the form, then sets "Load" to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.DataSource dataSource = this.TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    // Add fails when a "Load" source already exists, for example one created by
                    // OnFormDataLoadBefore. That failure is ignored, so this step only creates the
                    // source when it is absent and Item below can find it either way.
                    try { userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch { }
                    try
                    {
                        (this.TemporaryData as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(this.TemporaryForm);
                        // The form is unfrozen whether or not the reload succeeds. A failed reload
                        // is only registered, not displayed, and the flag below is still set to
                        // "1".
                        this.TemporaryForm.Freeze(false);
                    }
                    catch(Exception exc)
                    {
                        this.TemporaryForm.Freeze(false);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    // Errors while setting the flag are swallowed, and the source object is
                    // released in every case.
                    SAPbouiCOM.UserDataSource loadDs = userDataSources.Item("Load");
                    try { loadDs.ValueEx = "1"; }
                    catch { }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDs); }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    // Ends the hold on the form that began in OnFormDataUpdateBefore. The field
                    // still points at the released object until the next update-before overwrites
                    // it.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Cancels the delete with the document's error description when CanDelete returns false.
        /// Otherwise it clears BatchSize and BomCode and lets the delete continue.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CostsComparison) as
                    CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison;


                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ((this.TemporaryData) as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!this.TemporaryData.CanDelete() )
                        this.SetBubbleEvent(false, this.TemporaryData.ErrorDescription);
                    else
                    {
                        // These data source objects are released in the inner finally, while the
                        // form itself is released in the outer one.
                        SAPbouiCOM.DataSource dataSource = form.DataSources;
                        SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                        SAPbouiCOM.UserDataSource BatchSizeUDS = userDataSources.Item("BatchSize");
                        SAPbouiCOM.UserDataSource BomCodeUDS = userDataSources.Item("BomCode");
                        try
                        {
                            BatchSizeUDS.ValueEx = "";
                            BomCodeUDS.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(BomCodeUDS);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(BatchSizeUDS);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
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
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Nothing is done after a delete; the catch only rethrows.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
       
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Resets the "Load" flag to "0" before a document is loaded. Any exception from Item,
        /// including one for a missing source, sends control to the catch, which creates the source
        /// with length 5.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
         
                var form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    var loadDs = userDataSources.Item("Load");
                    try
                    {
                        loadDs.ValueEx = "0";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDs);
                    }
                }
                catch
                {
                    // An exception from Add is not caught here. It passes through the outer
                    // finally, which releases the objects, and is then rethrown.
                    var loadDs = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        try
                        {
                            loadDs.ValueEx = "0";
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDs);
                    }
                }

                finally
                {    
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }



        /// <summary>
        /// Rebuilds the document from the loaded form, writes it back with LoadToForm, and locks
        /// the default batch size row. Errors are displayed, but the load is not vetoed because
        /// SetBubbleEvent is never called.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.TemporaryData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CostsComparison) as
                    CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison;
     
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ((this.TemporaryData) as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);


                    ((this.TemporaryData) as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // Works on the document loaded just above, so the row it locks matches the
                    // data now shown.
                    SetBatchSizeMatrix(form,TemporaryData);

                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {

                    // Runs in finally, so even after an error a form left in update mode is put
                    // back into OK mode before it is unfrozen.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);

                }



            }
            catch (Exception ex)
            {

                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_CostsComp" are handled, which matches the EnableEvent
            // attribute on this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }
        /// <summary>
        /// Finds the first ExampleBatchSizes line whose U_IsDefault is "Y" and makes cells 3 and 4
        /// of the matching row of matrix "DORBEFEN_CMP1" read-only. When no line is marked, nothing
        /// changes, and the other rows are never touched.
        /// </summary>
        [Log]
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison udo)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DORBEFEN_CMP1");
            SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting oCommonSetting = mtx.CommonSetting;
            try
            {
                // The loop runs over all lines of ExampleBatchSizes. With a count of 4, for
                // example, lines 0 to 3 are checked.
                int count = udo.ExampleBatchSizes.Count;
                for (int i = 0; i < count; i++)
                {
                    // SetCurrentLine moves the cursor so that U_IsDefault below reads line i.
                    udo.ExampleBatchSizes.SetCurrentLine(i);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        oCommonSetting.SetCellEditable(i + 1, 3, false);
                        oCommonSetting.SetCellEditable(i + 1, 4, false);
                        // Stopping here means that only the first default line is locked, even
                        // when more than one line is marked "Y".
                        break;
                    }

                }
            }
            finally
            {
                // The COM objects are released in the reverse order in which they were taken from
                // the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oCommonSetting);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
