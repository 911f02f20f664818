/*
 * Handles the data events of the routing form (HandleEvent accepts only form type
 * DORBEFEN_Routing) for add, update, delete and load. Before an add or an update, rows from three
 * form data tables are copied into matching DB data sources. A routing object is then read from
 * the form and validated, and a false result or a caught exception cancels the event through
 * SetBubbleEvent(false, ...). The update events share state: OnFormDataUpdateBefore stores the
 * form and routing object in tmpForm and tmpRtgUdo, and OnFormDataUpdateAfter finishes the update
 * with that object and reloads the form, so the Before handler must run first. After a successful
 * add or delete, the operation code combo box is emptied.
 */
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Core;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Events.Attributes;
using CylaLia.ProcessForce.UI.Events.Custom;
using BoFormMode = SAPbouiCOM.BoFormMode;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Executable;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.CostAccounting;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before the add is committed. Every failure path calls SetBubbleEvent(false, ...)
        /// with a message, which cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            //BUSINESS LOGIC------------------------------------------------------------------------------
            Form form = businessObjectInfo.CurrentForm;
            // The form stays frozen while data is copied and validated. The finally block
            // unfreezes it whether or not an exception was caught.
            form.Freeze(true);
            try
            {
                // A new routing object is created for each add and kept in a local variable,
                // unlike the update path. The as-cast yields null if the created document is not
                // an IRouting.
                var rtgUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                //----------------------------------assigning data--------------------------------------------
                //operation resource properties
                var oprRscPrpDT = form.DataSources.DataTables.Item("OprRPrDT");
                // The copies run RTG4, then RTG3, then RTG2, and all of them finish before
                // LoadFromForm, so the DB data sources already hold the data table rows when the
                // form is read.
                var oprRscPrpDBDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // Only the listed columns are copied. The routing, operation and resource code
                // columns carry the keys that tie each property row to its parent rows.
                var oprRscPrpToCopy = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscPrpDT, oprRscPrpDBDS, oprRscPrpToCopy);

    			//operation resource
                var oprRscDT = form.DataSources.DataTables.Item("OprRscDT");
                var oprRscDBDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var oprRscToCopy = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDT, oprRscDBDS, oprRscToCopy);

                //operation properties
                var oprPrpDT = form.DataSources.DataTables.Item("OprPrpDT");
                var oprPrpDBDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var oprPrpToCopy = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDT, oprPrpDBDS, oprPrpToCopy);
                ((UIUDOBean)rtgUdo).LoadFromForm(form, setDefaults: true);
                //-------------------------------------------------------------------------------------------
            
                if (!((UIUDOBean)rtgUdo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false,
                        rtgUdo.ErrorDescription);
            }
            catch (ResourceTimesNotValidException exception)
            {
                // The three specific catches and the general one all cancel the add with the
                // exception message. They differ only in which exception type they match first.
                SetBubbleEvent(false,
                     exception.Message);
            }
            catch (OperationResourceInvalidCycleValueException exception)
            {
                SetBubbleEvent(false,
                     exception.Message);
            }
             catch (UDOException exception)
             {
                SetBubbleEvent(false,
                     exception.Message);
             }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after the add. The combo box is reset and the object reloaded only when
        /// ActionSuccess is true.
        /// </summary>
        public override void OnFormDataAddAfter(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                // Fills tmpForm and tmpRtgUdo here too. Errors are only shown in the status bar,
                // because the add has already been committed.
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);

                tmpRtgUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                try
                {

                    ((UIUDOBean)tmpRtgUdo)
                        .LoadFromForm(tmpForm);
                    // AfterAdd runs only when LoadToFormBeforeUpdate returns true. The
                    // ActionSuccess passed to it is always true inside this branch.
                    if (((UIUDOBean)tmpRtgUdo).LoadToFormBeforeUpdate
                        (tmpForm))
                        ((UIUDOBean)tmpRtgUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }
            }

            // Runs whether or not the add succeeded.
            businessObjectInfo.CurrentForm.Freeze(false);
        }
        
        /// <summary>
        /// Stores the form and routing object in tmpForm and tmpRtgUdo so that
        /// OnFormDataUpdateAfter can complete the same update with the same object.
        /// </summary>
        public override void OnFormDataUpdateBefore(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                tmpRtgUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                //----------------------------------assigning data--------------------------------------------
                //operation resource properties
                var oprRscPrpDT = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                // The same three copies as in the add path, in the same order and before
                // LoadFromForm.
                var oprRscPrpDBDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var oprRscPrpToCopy = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscPrpDT, oprRscPrpDBDS, oprRscPrpToCopy);

                //operation resource
                var oprRscDT = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var oprRscDBDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var oprRscToCopy = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDT, oprRscDBDS, oprRscToCopy);

                //operation properties
                var oprPrpDT = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var oprPrpDBDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var oprPrpToCopy = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDT, oprPrpDBDS, oprPrpToCopy);

                ((UIUDOBean)tmpRtgUdo).LoadFromForm(tmpForm, setDefaults: true);
                //-------------------------------------------------------------------------------------------
                if (!((UIUDOBean)tmpRtgUdo).LoadToFormBeforeUpdate(tmpForm))
                    SetBubbleEvent(false,
                        tmpRtgUdo.ErrorDescription);
            }
            catch (ResourceTimesNotValidException exception)
            {
                SetBubbleEvent(false,
                    exception.Message);
            }
            catch (OperationResourceInvalidCycleValueException exception)
            {
                SetBubbleEvent(false,
                    exception.Message);
            }
            catch (Exception exception)
            {
                // Unlike the add path, a general exception is shown in the status bar with a
                // translated prefix, and the event is cancelled without a message.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                    $"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exception.Message}",
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);

            }
            finally
            {
                // When the update goes ahead, the form is left frozen and OnFormDataUpdateAfter
                // unfreezes it at its end. It is unfrozen here only when the update was cancelled.
                if (!GetBubbleEvent())
                {
                    tmpForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Uses the tmpRtgUdo set by OnFormDataUpdateBefore. Errors from AfterUpdate only reach the
        /// status bar, and the form is still reloaded and unfrozen afterwards.
        /// </summary>
        public override void OnFormDataUpdateAfter(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ((UIUDOBean)tmpRtgUdo).AfterUpdate(businessObjectInfo
                    .ActionSuccess);
            }

            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }

            (tmpRtgUdo as API.Documents.Routing.Routing).LoadToForm(form);
            try
            {
                // Sets the user data source "Load" to "1". If Item throws because the source does
                // not exist yet, the catch adds it as a short number of size 5 and then sets it.
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }

            form.Freeze(false);
        }

        /// <summary>
        /// Reads the routing from the form and asks CanDelete. A false result cancels the delete
        /// with the object's ErrorDescription, and any exception cancels it with its message.
        /// </summary>
        public override void OnFormDataDeleteBefore(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The factory result is assigned directly to IRouting here, with no as-cast.
            IRouting rtgUdo =
                Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
            try
            {
                // The freeze is inside the try, but finally still unfreezes the form if
                // LoadFromForm or CanDelete throws.
                form.Freeze(true);
                ((UIUDOBean)rtgUdo).LoadFromForm(form);

                if (!(((IUDOBean)rtgUdo).CanDelete()))
                    SetBubbleEvent(false,
                        ((IUDOBean)rtgUdo).ErrorDescription);
            }

            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // Only a successful delete empties the combo box.
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }

        /// <summary>
        /// Nothing is done before a record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, rebuilds the routing object from the form and fills the form
        /// through LoadToFormAfterLoad. Exceptions are rethrown unchanged, but finally still runs
        /// first.
        /// </summary>
        public override void OnFormDataLoadAfter(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var rtgUdo =
                Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ((UIUDOBean)rtgUdo).LoadFromForm(form);
                ((UIUDOBean)rtgUdo).LoadToFormAfterLoad(form);
            }
            catch
            {
                throw;
            }

            finally
            {
                // If filling left the form in update mode, it is set back to OK mode, so a freshly
                // loaded record does not appear modified.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                form.Freeze(false);
            }
        }

        public override bool HandleEvent(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the form type named in the EnableEvent attribute, so other forms' data
            // events are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Looks up the form by UID, removes every valid value from combo box rtgOprCbx, and clears
        /// its bound user data source.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
            var oprDefCbx = (SAPbouiCOM.ComboBox)form.Items.Item("rtgOprCbx").Specific;

            // Removes index 0 until none remain, since each removal shifts the rest down. For
            // example, three values take three passes, and an empty list skips the loop.
            while (oprDefCbx.ValidValues.Count != 0)
                oprDefCbx.ValidValues.Remove(0, BoSearchKey.psk_Index);
            // Clears the bound value so that no operation code stays selected after its valid
            // values are gone.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
