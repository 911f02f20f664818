/*
 * Handles the data events of the DORBEFEN_CostsComp form for the costs comparison document. Before
 * an add, update or delete, it builds a fresh ICostsComparison through UdoFactoryClass, fills it
 * from the form and lets it check itself; when a check fails, SetBubbleEvent is called with false
 * and the document's error text. After an add, and before an allowed delete, the BatchSize and
 * BomCode user data sources are cleared, and around a load a user data source named Load is set to
 * 0. An update is split over two calls that share TemporaryData and TemporaryForm, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter, which reuses that form and
 * releases it.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    // UDO DORBEFEN_CostsComp
    [EnableEvent("DORBEFEN_CostsComp")]
    public partial class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        
        /// <summary>
        /// Runs before a new record is saved. A new document object is filled from the form, and
        /// LoadToFormBeforeAdd both checks it and may write values back, so a false result stops
        /// the add with the document's own error text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.BatchCostingReport_CostsComparison) as ICostsComparison;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while the document reads and writes it; the finally block
                // unfreezes and releases it even when loading throws.
                form.Freeze(true);
                TemporaryData.LoadFromForm(form);
                if(!TemporaryData.LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
            }
            catch (Exception ee)
            {
                // Any exception also cancels the add, and its message is both logged and shown to
                // the user.
                SetBubbleEvent(false, ee.Message);
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ee.Message, true, ee);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a successful add, the BatchSize and BomCode user data sources are emptied, so the
        /// form no longer holds the values entered for the record just saved.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var ds = form.DataSources;
                var uds = ds.UserDataSources;
                UserDataSource userDataSource = uds.Item("BatchSize");
                UserDataSource userDataSource2 = uds.Item("BomCode");

                try
                {
                    // Failures while clearing are ignored; the finally block still releases the
                    // data sources and then the form, innermost object first.
                    userDataSource.ValueEx = "";
                    userDataSource2.ValueEx = "";
         }
                catch { }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSource2);
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    Core.DI.Tools.Memory.ReleaseComObject(uds);
                    Core.DI.Tools.Memory.ReleaseComObject(ds);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
                
            }
            catch (Exception)
            {
                throw;
            }
           
        }
        /// <summary>
        /// This is the first half of an update. A false result from LoadToFormBeforeUpdate or an
        /// exception sets cancelled, which stops the update and releases TemporaryForm at once,
        /// since no completed update follows to reuse it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.BatchCostingReport_CostsComparison) as ICostsComparison;
            // The form is kept in TemporaryForm and not released here unless the update is cancelled, because
            // OnFormDataUpdateAfter uses it again and releases it there.
            TemporaryForm = businessObjectInfo.CurrentForm;
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryData.LoadFromForm(TemporaryForm);
                if (!TemporaryData.LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception ee)
            {
                cancelled = true;
                SetBubbleEvent(false, ee.Message);
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ee.Message, true, ee);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// This is the second half of an update. It reuses the TemporaryData and TemporaryForm left
        /// by OnFormDataUpdateBefore, so it depends on that call having run for the same form and
        /// not having been cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                DataSource ds = TemporaryForm.DataSources;
                UserDataSources uds = ds.UserDataSources;

                try
                {
                    try
                    {
                        // Any error from adding Load, such as when it already exists, is ignored;
                        // uds.Item below then fetches whichever Load data source the form holds.
                        uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch { }

                    try
                    {
                        // Writes the saved document back to the form. The form is unfrozen on both
                        // success and failure, and a failure is only logged, not shown, so the
                        // update already made stands.
                        TemporaryData.LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception ee)
                    {
                        TemporaryForm.Freeze(false);
                        Core.Exceptions.ExceptionHandler.RegisterError(ee.Message, true, ee);                    
                    }

                    // Load is set to 1 once the form has been refilled after an update, in
                    // contrast to the 0 set by OnFormDataLoadBefore.
                    UserDataSource userDataSource2 = uds.Item("Load");
                    try
                    {
                        userDataSource2.ValueEx = "1";
                    }
                    catch { }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSource2);
                    }
                }
                finally
                {
                    // TemporaryForm is released here, ending the hold on the form taken over from
                    // OnFormDataUpdateBefore.
                    Core.DI.Tools.Memory.ReleaseComObject(uds);
                    Core.DI.Tools.Memory.ReleaseComObject(ds);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Before a delete, the document is loaded from the form and CanDelete decides. Only when
        /// deletion is allowed are BatchSize and BomCode cleared; a refusal or an exception cancels
        /// the delete with a message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.BatchCostingReport_CostsComparison) as ICostsComparison;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                TemporaryData.LoadFromForm(form);
                if (!TemporaryData.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    var ds = form.DataSources;
                    var uds = ds.UserDataSources;
                    UserDataSource userDataSource = uds.Item("BatchSize");
                    UserDataSource userDataSource2 = uds.Item("BomCode");

                    try
                    {
                        userDataSource.ValueEx = "";
                        userDataSource2.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSource2);
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        Core.DI.Tools.Memory.ReleaseComObject(uds);
                        Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception ee)
            {
                SetBubbleEvent(false, ee.Message);
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ee.Message, true, ee);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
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
        /// Marks Load as 0 before a record is read from the database. If fetching or setting Load
        /// fails, for example because the form has no such data source yet, the catch branch adds
        /// it with length 5 and sets it to 0 there instead.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var ds = form.DataSources;
                var uds = ds.UserDataSources;
                try
                {
                    UserDataSource userDataSource2 = uds.Item("Load");
                    try
                    {
                        userDataSource2.ValueEx = "0";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSource2);
                    }
                }
                catch
                {
                    var userDataSource = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource.ValueEx = "0";
                    }
                    catch { }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(uds);
                    Core.DI.Tools.Memory.ReleaseComObject(ds);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// After a record is read, a new document is filled from the form and written back through
        /// LoadToForm, and then SetBatchSizeMatrix locks the default batch size row. Errors are
        /// logged and shown but nothing is cancelled, because the load has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.BatchCostingReport_CostsComparison) as ICostsComparison;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                TemporaryData.LoadFromForm(form);
                TemporaryData.LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (Exception ee)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ee.Message, true, ee);
            }
            finally
            {
                // Writing values into the form can put it in update mode; switching back to OK
                // mode keeps the just-loaded record from appearing edited.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits these handlers to forms of type DORBEFEN_CostsComp.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            try
            {
                // Each COM object on the path from the form's items to the matrix common settings
                // is held in its own variable, so the finally block can release all of them in
                // reverse order.
                Items items = form.Items;
                Item item = items.Item("DORBEFEN_CMP1");
                Matrix matrix = item.Specific as Matrix;
                CommonSetting c = matrix.CommonSetting;
                try
                {
                    // Starts j at 0 and stops at Count - 1, so every line of ExampleBatchSizes is
                    // checked. With 4 lines, lines 0 to 3 are examined.
                    for (int i = udo.ExampleBatchSizes.Count - 1, j = 0; j <= i; j++)
                    {
                        udo.ExampleBatchSizes.SetCurrentLine(j);
                        if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                        {
                            c.SetCellEditable(j + 1, 3, false);
                            c.SetCellEditable(j + 1, 4, false);
                            break;
                        }
                    }

                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(c);
                    Core.DI.Tools.Memory.ReleaseComObject(matrix);
                    Core.DI.Tools.Memory.ReleaseComObject(item);
                    Core.DI.Tools.Memory.ReleaseComObject(items);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
