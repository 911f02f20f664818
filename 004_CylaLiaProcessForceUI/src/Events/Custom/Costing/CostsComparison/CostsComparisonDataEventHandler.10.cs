/*
 * Handles the SAPbouiCOM data events of the costs comparison form (form type DORBEFEN_CostsComp).
 * Before add, update and delete, it builds a fresh costs comparison document through the UDO
 * factory, fills it from the form and lets the document decide whether the action goes ahead; a
 * refusal or an exception cancels the event through SetBubbleEvent. TemporaryData and
 * TemporaryForm are shared between handlers, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having run first. A "Load" user data source is set to 0 before a record
 * loads and to 1 after an update. After a load, the default batch-size row of the matrix is
 * locked.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Composition.Description;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    public partial class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
            : base()
        { }

        /// <summary>
        /// Reads the current form into a new document and asks LoadToFormBeforeAdd to validate it;
        /// a false result cancels the add with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new document replaces whatever an earlier event left in TemporaryData, so
                // values from another record are not validated here.
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OCSTS) as ICostsComparison;
                
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while values are read and written;
                    // the finally block always unfreezes it, even when validation throws.
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception during loading or validation also cancels the add, and the
                    // message is registered and shown to the user.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The form is not used after this handler, so its COM reference is released
                    // here rather than kept in TemporaryForm.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful add, empties the BatchSize and BomCode user data sources so the added
        /// document's values do not stay on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources sources = dataSource.UserDataSources;
                // These lookups sit outside the inner try, so a failure here is rethrown; only
                // failures of the assignments below are ignored.
                SAPbouiCOM.UserDataSource BatchSizeSource = sources.Item("BatchSize");
                SAPbouiCOM.UserDataSource BomCodeSource = sources.Item("BomCode");
               
                try
                {
                    // Any error while clearing is swallowed; the finally block then releases all
                    // five COM objects, innermost first.
                    BatchSizeSource.ValueEx = "";
                    BomCodeSource.ValueEx = "";
                }
                catch { }
                finally { Memory.ReleaseComObject(BomCodeSource); Memory.ReleaseComObject(BatchSizeSource); Memory.ReleaseComObject(sources); Memory.ReleaseComObject(dataSource); Memory.ReleaseComObject(form);}
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates an update in the same way as an add, through LoadToFormBeforeUpdate, but keeps
        /// the form open for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OCSTS) as ICostsComparison;

                // The form is kept in TemporaryForm instead of a local variable.
                // OnFormDataUpdateAfter reuses it and releases it, so this handler releases it
                // only when the update is cancelled. Running the update-after handler without this one first would find
                // no form.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Records whether the update was refused, because that decides whether the form is
                // released here or left for the after-update handler.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!(TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                    {
                        cancelled = true;
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // An exception counts as a cancellation, so the form is released below instead
                    // of being left for OnFormDataUpdateAfter.
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The form is unfrozen in every case; it is released only on cancellation,
                    // since a cancelled update never reaches the after-update handler.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Ignores businessObjectInfo and works on the TemporaryForm and TemporaryData set by
        /// OnFormDataUpdateBefore: it makes sure a "Load" source exists, writes the document back
        /// to the form, sets Load to "1" and releases the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.DataSource localDataSource = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources localsources = localDataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Any failure of Add is ignored, for example when the source already
                        // exists from an earlier load, and the Item lookup below then finds the
                        // existing one.
                        localsources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch (Exception ex) { }
                    try
                    {
                        (TemporaryData as UIUDOBean).LoadToForm(TemporaryForm);
                        // The form is unfrozen whether LoadToForm succeeds or fails; an error is
                        // only registered, not shown, and the update is not cancelled because it
                        // has already been saved.
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception ex)
                    {
                        TemporaryForm.Freeze(false);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    // Load becomes "1" after an update, while OnFormDataLoadBefore puts it back to
                    // "0" before the next record loads.
                    SAPbouiCOM.UserDataSource dt = localsources.Item("Load");
                    try 
                    {
                          dt.ValueEx = "1";
                    }
                    catch { }
                    finally { Memory.ReleaseComObject(dt); }
                }
                finally { Memory.ReleaseComObject(localsources); Memory.ReleaseComObject(localDataSource); Memory.ReleaseComObject(TemporaryForm);}
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete with ErrorDescription when CanDelete refuses it; otherwise it clears
        /// BatchSize and BomCode before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OCSTS) as ICostsComparison;

                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    if (!TemporaryData.CanDelete())
                        SetBubbleEvent(false, TemporaryData.ErrorDescription);
                    else
                    {
                        // These data source objects are released in the inner finally, while the
                        // form is released only by the outer finally.
                        SAPbouiCOM.DataSource dataSource = form.DataSources;
                        SAPbouiCOM.UserDataSources sources = dataSource.UserDataSources;
                        SAPbouiCOM.UserDataSource BatchSizeSource = sources.Item("BatchSize");
                        SAPbouiCOM.UserDataSource BomCodeSource = sources.Item("BomCode");
                        
                        try 
                        {
                            BatchSizeSource.ValueEx = "";
                            BomCodeSource.ValueEx = "";
                        }
                        catch { }
                        finally { Memory.ReleaseComObject(BomCodeSource); Memory.ReleaseComObject(BatchSizeSource); Memory.ReleaseComObject(sources); Memory.ReleaseComObject(dataSource); }
                    }
                }
                catch (Exception ex)
                {
                    // An exception while checking or clearing cancels the delete and is shown to
                    // the user.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// No work is needed after a delete, because the form values were already cleared in
        /// OnFormDataDeleteBefore.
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
        /// Sets the "Load" user data source to "0" before a record is loaded, creating it when the
        /// Item lookup fails.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources sources = dataSource.UserDataSources;
                
                try 
                {
                    // If "Load" is missing, Item throws and control goes to the catch block, which
                    // creates the source there.
                    SAPbouiCOM.UserDataSource dt = sources.Item("Load");
                    try 
                    {
                        dt.ValueEx = "0";
                    }
                   finally { Memory.ReleaseComObject(dt); }
                 }
                 catch
                 { 
                    // Here the source is created with size 5, while OnFormDataUpdateAfter creates
                    // it with size 1; whichever handler runs first fixes its size for the form.
                    SAPbouiCOM.UserDataSource ds =  sources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); 
                    try 
                    {
                        ds.ValueEx = "0";
                    }
                    catch { }
                    finally { Memory.ReleaseComObject(ds); }
                 }
                 finally { Memory.ReleaseComObject(sources); Memory.ReleaseComObject(dataSource); Memory.ReleaseComObject(form);}
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// Refills the form from a fresh document after a record loads, then locks the default
        /// batch-size row through SetBatchSizeMatrix.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryData = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OCSTS) as ICostsComparison;
                
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (TemporaryData as UIUDOBean).LoadFromForm(form);
                    (TemporaryData as UIUDOBean).LoadToForm(form);

                    // Runs after LoadToForm so the matrix holds the document's lines when the
                    // cells are locked; an error here is shown but does not stop the mode reset
                    // below.
                    SetBatchSizeMatrix(form, TemporaryData);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Writing values back can move the form into Update mode; setting it to OK
                    // mode keeps a freshly loaded record from appearing as changed.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the DORBEFEN_CostsComp form type are processed by this handler.
                var retValue = businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";

                return retValue;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Locks the batch-size and quantity cells (columns 3 and 4) of the first row flagged as
        /// default in DORBEFEN_CMP1, so that row cannot be edited from the form. Only one row is
        /// locked, because the loop stops at the first match.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            try
            {
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item("DORBEFEN_CMP1");
                SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;

                SAPbouiCOM.CommonSetting CommonSettings = matrix.CommonSetting;
                try 
                {
                    // i is fixed at the last index and j walks from 0 to i; with no lines, i is -1
                    // and the loop does not run. For example, with 3 lines and the default at
                    // index 1, row 2 is locked.
                    for(int i=udo.ExampleBatchSizes.Count - 1, j = 0;j<= i;j++)
                    {
                        // Moves the document's line cursor, so U_IsDefault below reads line j.
                        udo.ExampleBatchSizes.SetCurrentLine(j);
                        if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                        {
                            // Matrix rows are numbered from 1, while document lines start at 0,
                            // hence j + 1.
                            CommonSettings.SetCellEditable((j + 1), 3, false);
                            CommonSettings.SetCellEditable((j + 1), 4, false);
                            break;
                        }
                    }

                }
                finally { Memory.ReleaseComObject(CommonSettings); Memory.ReleaseComObject(matrix); Memory.ReleaseComObject(item); Memory.ReleaseComObject(items); }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
