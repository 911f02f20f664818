/*
 * Handles the data events of the form type named in EnableEvent and HandleEvent. Before an add,
 * update or delete, each handler builds a new costs comparison document from the factory, fills it
 * from the form, and checks it, calling SetBubbleEvent(false, ...) with the document's error text
 * if the check fails. The update pair shares state: OnFormDataUpdateBefore stores the form and
 * document in TemporaryForm and TemporaryData, and OnFormDataUpdateAfter reads both and releases
 * the form. The load pair sets the "Load" user data source to "0" before a load, and the
 * update-after handler sets it to "1". After a load, the form is refilled from the document and
 * the default batch size row is locked.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Contracts.Aop;
using CylaLia.Core.UI.Events;

using CylaLia.Core.Utils.Diagnostic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Customization;
using CylaLia.ProcessForce.API.Documents.BillOfOperations;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Documents.Orders;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.Reporting.Progress;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Application.Documents.Costing;
using CylaLia.ProcessForce.BL;
using CylaLia.ProcessForce.CostAccounting.Factories;
using CylaLia.ProcessForce.Dependencies.Custom.Parameters.ProcesForce;
using CylaLia.ProcessForce.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison.Dialogs;
using CylaLia.ProcessForce.UI.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Windows.Forms;
using sbo = CylaLia.ProcessForce.Application.ApplicationObject;

using Application = SAPbouiCOM.Framework.Application;
using CostsComparisonUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using cs = CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// Every data event for this form type passes through this class. HandleEvent filters on the
    /// same form type string given to EnableEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    [PerformanceMonitor(Category = "CostsComparisonDataEventHandler", Level = LoggingLevel.Full)]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler() : base()
        {
            
        }
        

        /// <summary>
        /// Validation before an add. A failed check or any exception calls SetBubbleEvent(false,
        /// ...), and the form is always unfrozen and released.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);


            try
            {
                // A new document is created on every before-event, so TemporaryData never holds
                // values from an earlier record.
                TemporaryData = (CostsComparisonUDO.CreateDocument("", cs.ObjectTypes.CostsComparison) as CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison);

                var mf = businessObjectInfo.CurrentForm;

                try
                {
                    // The form is frozen while the document reads it and writes back to it. The
                    // document must be loaded from the form first so that LoadToFormBeforeAdd
                    // checks the values now on screen.
                    mf.Freeze(true);
                    (TemporaryData as cs.UIUDOBean).LoadFromForm(mf);
                    if (!(TemporaryData as cs.UIUDOBean).LoadToFormBeforeAdd(mf))
                    {
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    }


               
                }
                catch (Exception err)
                {
                    SetBubbleEvent(false, err.Message);
                    // An exception is shown to the user and also sets the bubble-event flag.
                    // noExit keeps the application running.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(err.Message, noExit: true, exc: err);
                }
                finally
                {
                    mf.Freeze(false);
                    // These steps run in finally, so the form is unfrozen and its COM reference
                    // released whether the add passed, failed validation or threw.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mf);
                }
            }
            catch (Exception exp)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, the BatchSize and BomCode user data sources are emptied so their
        /// values do not carry over to the next record.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);

            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var batchSize = userDataSources.Item("BatchSize");
                var bomCode = userDataSources.Item("BomCode");
                // Errors while setting the values are swallowed. The finally block still releases
                // every COM object fetched above.
                try
                {
                    batchSize.ValueEx = "";
                    bomCode.ValueEx = "";
                }
                catch { }
                finally
                {
                    // References are released in the reverse order of how they were obtained, so
                    // inner objects go before the collections and form they came from.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCode);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSize);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception exp)
            {
                throw;
            }
        }

        /// <summary>
        /// Validation before an update. Unlike the add path, the form stays in TemporaryForm and is
        /// not released here when the update goes ahead, because OnFormDataUpdateAfter still needs
        /// it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
            try
            {
                TemporaryData = (CostsComparisonUDO.CreateDocument("", cs.ObjectTypes.CostsComparison) as CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison);
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Whether this handler or the after-handler releases TemporaryForm depends on this
                // flag.
                var cancelled = false;

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryData as cs.UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!(TemporaryData as cs.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                    {
                        cancelled = true;
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    }



                }
                catch (Exception err)
                {
                    cancelled = true;
                    SetBubbleEvent(false, err.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(err.Message, noExit: true, exc: err);
                }
                finally
                {
                    // Unfreezes here. When the update goes ahead, the form is released in
                    // OnFormDataUpdateAfter; when it is cancelled, it is released here.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on TemporaryForm and TemporaryData having been set by OnFormDataUpdateBefore for
        /// the same update, so it must run after that handler and not be called on its own.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);

            try
            {

                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Add throws if "Load" already exists. That exception is ignored, so after
                        // this step the source exists either way.
                        userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch { }
                    // The checked document is written back into the form. On error the form is
                    // unfrozen and the error is logged with RegisterError, not shown to the user,
                    // and the method goes on to set Load.
                    try
                    {
                        (TemporaryData as cs.UIUDOBean).LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception exp)
                    {
                        TemporaryForm.Freeze(false);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exp.Message, true, exp);
                    }


                    var load = userDataSources.Item("Load");
                    try
                    {
                        // After an update, Load is set to "1". OnFormDataLoadBefore sets it back
                        // to "0" at the next load.
                        load.ValueEx = "1";
                    }
                    catch { }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    // TemporaryForm is released here. This ends the ownership that began in
                    // OnFormDataUpdateBefore.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        /// <summary>
        /// Check before a delete. The document is filled from the form and CanDelete decides
        /// whether the delete is allowed. If it is not, the bubble-event flag is set with the
        /// document's error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteBefore(ref businessObjectInfo);

            try
            {
                TemporaryData = (CostsComparisonUDO.CreateDocument("", cs.ObjectTypes.CostsComparison) as CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison);

                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    (TemporaryData as cs.UIUDOBean).LoadFromForm(form);
                    if (!TemporaryData.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                        // The return happens inside the try, so the outer finally still unfreezes
                        // and releases the form.
                        return;
                    }
                    else
                    {
                        // BatchSize and BomCode are cleared only when the delete is allowed. A
                        // refused delete leaves the form's values as they were.
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var batchSize = userDataSources.Item("BatchSize");
                        var bomCode = userDataSources.Item("BomCode");
                        try
                        {
                            batchSize.ValueEx = "";
                            bomCode.ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bomCode);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSize);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }

                    }



                }
                catch (Exception err)
                {
                    SetBubbleEvent(false, err.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(err.Message, noExit: true, exc: err);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }
        /// <summary>
        /// After a delete, only the base handler runs.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);

            try
            {
               
            }
            catch (Exception exp)
            {
                throw;
            }
        }

       

        /// <summary>
        /// Before a record loads, the "Load" user data source is set to "0". If the source does not
        /// exist yet, it is created first.
        /// </summary>
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);

            try
            {

                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;


                var userDataSources = dataSources.UserDataSources;
                try
                {
                    var load = userDataSources.Item("Load");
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
                    // Item throws when "Load" is missing, which sends control here. The source is
                    // then added with length 5. A failure while setting its value is ignored.
                    var load = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        try 
                        { 
                            load.ValueEx = "0"; 
                        } 
                        catch { }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // The user data sources, the data sources and the form are released in finally
                    // on both the found and the created paths.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception exp)
            {
                throw;
            }
        }
        /// <summary>
        /// After a load, a document is built from the loaded form, written back to the form, and
        /// used to lock the default batch size row.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);

            try
            {
                TemporaryData = (CostsComparisonUDO.CreateDocument("", cs.ObjectTypes.CostsComparison) as CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison);

                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    (TemporaryData as cs.UIUDOBean).LoadFromForm(form);
                    (TemporaryData as cs.UIUDOBean).LoadToForm(form);
                    SetBatchSizeMatrix(form, TemporaryData);
                }
                catch (Exception exp)
                {
                    // Errors are shown to the user but the bubble-event flag is not set. The
                    // record has already been loaded at this point.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exp.Message, noExit: true, exc: exp);
                }
                finally
                {

                    // If the reload left the form in update mode, it is put back into OK mode so
                    // the record just loaded is not shown as changed.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch(Exception exp)
            {
                throw;
            }
        }
        
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Only forms of type "DORBEFEN_CostsComp" are passed to these handlers. This matches
                // the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        /// <summary>
        /// Makes the matrix cells in columns 3 and 4 read-only for the first line of the document's
        /// ExampleBatchSizes that has U_IsDefault set to "Y". The matrix is found by its item id
        /// "DORBEFEN_CMP1".
        /// </summary>
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, ICostsComparison udo)
        {
            try
            {

                var items = form.Items;
                var matrixItm = items.Item("DORBEFEN_CMP1");
                var matrix = matrixItm.Specific as SAPbouiCOM.Matrix;
                var matrixCs = matrix.CommonSetting;
                try
                {
                    // Checks lines from index 0 up to Count - 1. With 3 lines, lines 0 to 2 are
                    // checked. With no line the loop does not run and nothing is locked.
                    for (int i = udo.ExampleBatchSizes.Count - 1, cnt = 0; cnt <= i; cnt++)
                    {
                        // SetCurrentLine moves the collection's cursor, so U_IsDefault on the next
                        // line reads the value of line cnt.
                        udo.ExampleBatchSizes.SetCurrentLine(cnt);
                        if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                        {

                            // Document lines start at 0 but matrix rows start at 1. For example,
                            // if the default is at line index 1, row 2 is locked in columns 3 and
                            // 4.
                            matrixCs.SetCellEditable(cnt + 1, 3, false);
                            matrixCs.SetCellEditable(cnt + 1, 4, false);
                            // The loop stops at the first default line. Any later line also marked
                            // "Y" stays editable, and no row is made editable again.
                            break;
                        }

                    }
                }
                finally
                {
                   
                    // The COM references are released in finally, so they are freed even if a cell
                    // call throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixCs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixItm);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }
        
    }
}
