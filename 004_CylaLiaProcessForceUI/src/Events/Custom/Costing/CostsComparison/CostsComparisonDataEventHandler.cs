/*
 * Handles SAP Business One form data events for the costs comparison form. Before an add, update
 * or delete, it builds a fresh costs comparison document from the factory and fills it from the
 * form. If that document's validation fails, it cancels the event with the document's error text.
 * After an add, and before an allowed delete, it clears the BatchSize and BomCode user data
 * sources. A "Load" user data source is set to "0" before a record loads and to "1" after an
 * update reloads the form. TemporaryData and TemporaryForm are shared between before and after
 * handlers, so OnFormDataUpdateAfter depends on the form that OnFormDataUpdateBefore stored.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.Infrastructure.Costing.CostsComparison;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The event key here is the same string that HandleEvent compares with FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // TemporaryData is replaced on every call, so it reflects only the form as it stands
            // for this add.
            TemporaryData = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PF_COSTS_COMPARISON) as ICostsComparison;

            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops repainting while the document reads and writes the form; the
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);

                (TemporaryData as UIUDOBean).LoadFromForm(form); 

                // A false result cancels the add by passing false to SetBubbleEvent, with the
                // document's ErrorDescription as the message.
                if (!(TemporaryData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add before it is logged and shown, so within this
                // method a failure never lets the add go ahead.
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The form is released here because no later handler in this class reads it after
                // an add.
                form.Freeze(false);                
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after the add and clears the two user data sources that OnFormDataDeleteBefore also
        /// clears.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                SAPbouiCOM.DataSource dataSource = form.DataSources;
                UserDataSources userDSources = dataSource.UserDataSources;
                // These lookups sit outside the inner try, so a failure here is not swallowed: it
                // reaches the outer catch, which rethrows it.
                UserDataSource userDS = userDSources.Item("BatchSize");
                UserDataSource userDataSource = userDSources.Item("BomCode");

                // Errors from setting the values are swallowed, so the releases in finally still
                // run.
                try
                {

                    userDS.ValueEx = "";
                    userDataSource.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    // COM objects are released in the reverse order of how they were obtained.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                // A bare throw keeps the original stack trace; this catch adds no handling of its
                // own.
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PF_COSTS_COMPARISON) as ICostsComparison;

            // The form is kept in TemporaryForm and not released here unless the update is
            // cancelled, because OnFormDataUpdateAfter still needs it.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // The flag decides in finally whether the form is released now or left for
            // OnFormDataUpdateAfter.
            bool cancelled = false;

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryData as UIUDOBean).LoadFromForm(this.TemporaryForm);

                // Returning false marks the update as cancelled and passes the document's error
                // text to SetBubbleEvent.
                if (!(TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                // An exception counts as a cancellation too, so the stored form is released
                // instead of being kept.
                cancelled = true;
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {                
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works on TemporaryForm and TemporaryData from OnFormDataUpdateBefore rather than on
        /// businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
                UserDataSources userDSources = dataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Add fails when "Load" already exists, for example after
                        // OnFormDataLoadBefore created it; the empty catch lets either case reach
                        // Item("Load") below.
                        userDSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch
                    {
                    }
                    // A failure in LoadToForm is only logged with RegisterError, not displayed,
                    // and the flag is still set afterwards.
                    try
                    {
                        ((UIUDOBean)TemporaryData).LoadToForm(TemporaryForm);
                        TemporaryForm.Freeze(false);
                    }
                    catch (Exception e)
                    {
                        TemporaryForm.Freeze(false);

                        Core.Exceptions.ExceptionHandler.RegisterError(e.Message,true,e);
                    }
                    UserDataSource userDS = userDSources.Item("Load");

                    try
                    {

                        // "1" marks that the form was reloaded after an update, in contrast to the
                        // "0" set before a load.
                        userDS.ValueEx = "1";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDS);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    // Releasing TemporaryForm ends the hand-over from OnFormDataUpdateBefore; the
                    // next update stores a new form there.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A fresh document is built so that CanDelete checks only the record now on the form.
            TemporaryData = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PF_COSTS_COMPARISON) as ICostsComparison;

            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                (TemporaryData as UIUDOBean).LoadFromForm(form);

                // When deletion is refused, the event is cancelled and the user data sources keep
                // their values.
                if (!(TemporaryData as UIUDOBean).CanDelete())
                {
                    this.SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    // The two user data sources are cleared only when CanDelete allowed the
                    // delete.
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    UserDataSources userDSources = dataSource.UserDataSources;
                    UserDataSource userDS = userDSources.Item("BatchSize");
                    UserDataSource userDataSource = userDSources.Item("BomCode");

                    try
                    {
                        userDS.ValueEx = "";
                        userDataSource.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {                        
                        // These releases run whether or not clearing the values succeeded, in the
                        // reverse order of lookup.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// No work is done after a delete; the catch only rethrows.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
              
            }
            catch (Exception e)
            {
                throw;  
            }
        }

        /// <summary>
        /// Resets the "Load" flag to "0" before a record is loaded, creating the data source if it
        /// does not exist yet.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                UserDataSources userDSources = dataSource.UserDataSources;

                try
                {
                    // If Item throws because "Load" is missing, control goes to the catch below,
                    // which creates it.
                    UserDataSource userDS = userDSources.Item("Load");
                    try
                    {
                        userDS.ValueEx = "0";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDS);
                    }
                }
                catch
                {
                    // This creates "Load" with a length of 5, while OnFormDataUpdateAfter adds it
                    // with a length of 1; whichever runs first sets the length.
                    var dSource = userDSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                    try
                    {
                        try {

                        dSource.ValueEx = "0";
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        // The new data source is released even if setting its value failed.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dSource);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the document from the loaded record, writes it back with LoadToForm, then locks
        /// the default batch size row.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PF_COSTS_COMPARISON) as ICostsComparison;
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                (TemporaryData as UIUDOBean).LoadFromForm(form);
                (TemporaryData as UIUDOBean).LoadToForm(form);
                SetBatchSizeMatrix(form, TemporaryData);
            }
            catch (Exception e)
            {
                // Errors are logged and shown, but the load is not cancelled, since SetBubbleEvent
                // is not called.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message,true, e);
            }
            finally
            {
                // If writing to the form left it in update mode, it is set back to OK mode, so a
                // record that was just loaded does not look edited.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx matches the costs comparison form type reach the
        /// handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Makes columns 3 and 4 read-only on the matrix row that matches the example batch size
        /// line with U_IsDefault set to "Y".
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            SAPbouiCOM.Items oItems = form.Items;
            SAPbouiCOM.Item oItem = oItems.Item("DORBEFEN_CMP1");
            // The as cast gives null if the item is not a matrix, and then reading CommonSetting
            // throws before the try block.
            SAPbouiCOM.Matrix matrix = oItem.Specific as SAPbouiCOM.Matrix;
                                  
            SAPbouiCOM.CommonSetting cSettings = matrix.CommonSetting;

            try
            {
                // The loop checks every line: with 4 example batch sizes it checks indexes 0 to 3;
                // with no lines the loop does not run. Only the first line marked "Y" is locked,
                // because of the break.
                for (int i = udo.ExampleBatchSizes.Count - 1, _i = 0; _i <= i; _i++)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(_i);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        cSettings.SetCellEditable(_i + 1, 3, false);
                        cSettings.SetCellEditable(_i + 1, 4, false);
                        break;
                    }                    
                }
            }
            finally
            {
                // Released in the reverse order of how they were obtained, even if the loop
                // throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cSettings);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oItems);
            }

        }

    }
}
