/*
 * Moves data between a SAPbouiCOM form of type "DORBEFEN_CostsComp" and a costs comparison
 * document object during add, update, delete and load events. Each handler that needs the document
 * creates a fresh one through the factory, stores it in TemporaryData and fills it from the frozen
 * form. The "before" handlers cancel the event with SetBubbleEvent(false, ...) when the document
 * reports a failure or an exception is caught. Update is split across two calls that share
 * TemporaryData and TemporaryForm, and a "Load" user data source is set to "0" before a load and
 * to "1" after an update.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Exceptions;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The form type string here must match the one HandleEvent compares against, or the handler
    /// would be enabled but never pick up events.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
        {
        }

        /// <summary>
        /// Fills a new document from the form, then lets LoadToFormBeforeAdd check and adjust it. A
        /// false result cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var temp = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.ctCostsComparison) as ICostsComparison;
                TemporaryData = temp;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The matching Freeze(false) is in the finally block, so the form is redrawn
                    // even when loading throws.
                    form.Freeze(true);
                    ((UIUDOBean)TemporaryData).LoadFromForm(form);
                    if (!((UIUDOBean)TemporaryData).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, TemporaryData?.ErrorDescription);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    // A caught exception both cancels the add and is shown to the user; it is not
                    // rethrown.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // Only exceptions from the factory call or from reading CurrentForm reach this
                // catch, and they are passed on to the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, empties the BatchSize and BomCode user data sources so the next
        /// entry starts blank.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var Datasources = form.DataSources;
                var UserDatasources = Datasources.UserDataSources;
                // These lookups sit outside the inner try, so a missing data source throws to the
                // caller instead of being ignored.
                var udsBatchSize = UserDatasources.Item("BatchSize");
                var udsBomCode = UserDatasources.Item("BomCode");
                try
                {
                    // Failures while clearing the values are ignored on purpose; the add has
                    // already completed.
                    udsBatchSize.ValueEx = "";
                    udsBomCode.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    // COM objects are released in reverse order of acquisition: child objects
                    // first, the form last.
                    Memory.ReleaseComObject(udsBomCode);
                    Memory.ReleaseComObject(udsBatchSize);
                    Memory.ReleaseComObject(UserDatasources);
                    Memory.ReleaseComObject(Datasources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills a new document from the form and runs LoadToFormBeforeUpdate; a false result or an
        /// exception cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var temp = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.ctCostsComparison) as ICostsComparison;
                TemporaryData = temp;
                // Unless the update is cancelled, the form is kept in TemporaryForm rather than
                // released here, because OnFormDataUpdateAfter reuses it.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Decides who releases the form: this method releases it when the update is
                // cancelled, otherwise OnFormDataUpdateAfter does.
                var cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryData).LoadFromForm(TemporaryForm);
                    if (!((UIUDOBean)TemporaryData).LoadToFormBeforeUpdate(TemporaryForm))
                    {
                        cancelled = true;
                        SetBubbleEvent(false, TemporaryData?.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    cancelled = true;
                    SetBubbleEvent(false, e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Requires OnFormDataUpdateBefore to have run for the same update without cancelling,
        /// because it reads TemporaryForm and TemporaryData instead of businessObjectInfo. It
        /// writes the document back to the form and then releases TemporaryForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Datasources = TemporaryForm.DataSources;
                var UserDatasources = Datasources.UserDataSources;
                try
                {
                    try
                    {
                        // Add throws when "Load" already exists; the empty catch lets an existing
                        // data source be reused, and Item below finds it either way.
                        UserDatasources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch
                    { }
                    try
                    {
                        ((UIUDOBean)TemporaryData).LoadToForm(TemporaryForm);
                        // Freeze(false) is called on both paths. Errors from LoadToForm are only
                        // logged through RegisterError, not the displaying variant, and do not
                        // stop the rest of the method.
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception e)
                    {
                        TemporaryForm.Freeze(false);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    }

                    var udsLoad = UserDatasources.Item("Load");
                    try
                    {
                        // Sets "Load" to "1" after the reload; OnFormDataLoadBefore sets it back
                        // to "0".
                        udsLoad.ValueEx = "1";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(udsLoad);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(UserDatasources);
                    Memory.ReleaseComObject(Datasources);
                    // Ends the ownership of TemporaryForm taken in OnFormDataUpdateBefore.
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills a new document from the form and asks CanDelete; a false result cancels the delete
        /// with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var temp = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.ctCostsComparison) as ICostsComparison;
                TemporaryData = temp;

                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)TemporaryData).LoadFromForm(form);
                    if (!TemporaryData.CanDelete())
                        SetBubbleEvent(false, TemporaryData?.ErrorDescription);
                    else
                    {
                        // BatchSize and BomCode are cleared only when the delete is allowed to go
                        // ahead.
                        var Datasources = form.DataSources;
                        var UserDatasources = Datasources.UserDataSources;
                        var udsBatchSize = UserDatasources.Item("BatchSize");
                        var udsBomCode = UserDatasources.Item("BomCode");
                        try
                        {
                            udsBatchSize.ValueEx = "";
                            udsBomCode.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            Memory.ReleaseComObject(udsBomCode);
                            Memory.ReleaseComObject(udsBatchSize);
                            Memory.ReleaseComObject(UserDatasources);
                            Memory.ReleaseComObject(Datasources);
                        }
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    // The form is released here on every path, whether the delete is allowed,
                    // refused or throws.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after a delete; the empty try only passes exceptions on to the caller.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the "Load" user data source to "0" before data loads, creating it if the form does
        /// not have it yet.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var Datasources = form.DataSources;
                var UserDatasources = Datasources.UserDataSources;

                try
                {
                    // Item throws when "Load" does not exist, which sends control to the catch
                    // block that adds it.
                    var ud = UserDatasources.Item("Load");
                    try
                    { ud.ValueEx = "0"; }
                    finally
                    {
                        Memory.ReleaseComObject(ud);
                    }
                }
                catch
                {
                    // Created here with length 5, while OnFormDataUpdateAfter adds it with length
                    // 1; whichever runs first fixes the size.
                    var ud = UserDatasources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        try
                        {
                            ud.ValueEx = "0";
                        }
                        catch { }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(ud);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(UserDatasources);
                    Memory.ReleaseComObject(Datasources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills a new document from the loaded form, writes it back with LoadToForm, then locks
        /// the default batch size row in the grid.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var temp = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.ctCostsComparison) as ICostsComparison;
                TemporaryData = temp;
                                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)TemporaryData).LoadFromForm(form);
                    ((UIUDOBean)TemporaryData).LoadToForm(form);
                    // Must run after LoadFromForm so that udo.ExampleBatchSizes holds the same
                    // lines, in the same order, as the grid.
                    SetBatchSizeMatrix(form, TemporaryData);
                }
                catch (Exception e)
                {
                    // Errors are only registered and shown; nothing is cancelled after a load.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Switches update mode back to OK mode so that values written during the load
                    // do not leave the form showing unsaved changes.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Limits every handler in this class to forms whose FormTypeEx is exactly
        /// "DORBEFEN_CostsComp".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Locks the cells of the default example batch size row in the "DORBEFEN_CMP1" grid. The udo
        /// must already hold the lines shown in that grid, in the same order.
        /// </summary>
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, ICostsComparison udo)
        {
            try
            {
                var Items = form.Items;
                var Item = Items.Item("DORBEFEN_CMP1");
                var Matrix = Item.Specific as SAPbouiCOM.Matrix;
                var CommonSetting = Matrix.CommonSetting;
                try
                {
                    // Count covers every line of ExampleBatchSizes. With 4 lines, indices 0 to 3
                    // are checked. Only the first line marked "Y" is locked.
                    var Count = udo.ExampleBatchSizes.Count;
                    // SetCurrentLine moves the document's current line, so U_IsDefault is read for
                    // line i.
                    for (int i = 0; i < Count; i++)
                    {
                        udo.ExampleBatchSizes.SetCurrentLine(i);
                        if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                        {
                            // Matrix rows are 1-based while document lines are 0-based; a default
                            // at index 2 locks row 3. Columns 3 and 4 are picked by index.
                            CommonSetting.SetCellEditable(i + 1, 3, false);
                            CommonSetting.SetCellEditable(i + 1, 4, false);
                            break;
                        }
                    }
                }
                finally
                {
                    // Releases in reverse order of acquisition; udo is not released here because
                    // the caller owns it.
                    Memory.ReleaseComObject(CommonSetting);
                    Memory.ReleaseComObject(Matrix);
                    Memory.ReleaseComObject(Item);
                    Memory.ReleaseComObject(Items);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
