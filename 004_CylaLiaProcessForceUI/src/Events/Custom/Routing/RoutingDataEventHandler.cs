/*
 * Checks and writes the routing document when the SAP Business One routing form adds, updates,
 * deletes or loads data. Before an add or update, three grid-bound data tables are copied into
 * their child DB data sources by key columns, and a routing bean then reads the form and validates
 * it. Any false result or exception cancels the event with a message. Update handling is split
 * across two events: the before-handler stores the form and bean in the tmpForm and tmpRtgUdo
 * fields and leaves the form frozen, and the after-handler uses that bean and unfreezes the form,
 * so the after-handler relies on the before-handler having run first.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Grid;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Handlers;
using CylaLia.Core.UI.Handlers.V01;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Menu.Commands;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Menu.Commands.CompoundCommands;
using CylaLia.ProcessForce.API.Resources;
using CylaLia.ProcessForce.API.Grid.GridParameters;
using CylaLia.Core.UDT;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Log;
using CylaLia.Core.DI.Database.Queries;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is frozen for the whole handler and unfrozen in finally, so a cancelled or
            // failed add does not leave it frozen.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                // A new routing bean is made for each add and is not kept in the shared fields,
                // unlike in the update path.
                var rtgDocObj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_RTG0) as IRouting;

                #region Initialize Data Sources
                DataTable OprDT = form.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource OprRPrDBDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // Key columns identifying a row of @DORBEFEN_RTG4: routing, operation, operation resource
                // and property.
                var keyList = new List<string>()
                {
                   "U_RtgCode",
                   "U_RtgOprCode",
                   "U_RtgOprRscCode",
                   "U_PrpCode"
                };
                // The grid copies run before LoadFromForm, so the bean reads the grid rows from
                // the DB data sources and not from the data tables.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprDT, OprRPrDBDS, keyList, "");

                DataTable OprRscDT = form.DataSources.DataTables.Item("OprRscDT");
                DBDataSource OprRscDBDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                // Key columns for @DORBEFEN_RTG3 rows: routing, operation, operation resource and
                // resource.
                var keyList1 = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_RscCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprRscDT, OprRscDBDS, keyList1, "");

                DataTable OprPrpDT = form.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource OprPrpDBDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                // Key columns for @DORBEFEN_RTG2 rows, which have no resource level: routing, operation
                // and property.
                var keyList2 = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_PrpCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprPrpDT, OprPrpDBDS, keyList2, "");

                #endregion
                (rtgDocObj as UIUDOBean).LoadFromForm(form, true);

                // A false result turns the add into a cancellation, with the bean's
                // ErrorDescription as the message.
                if (!(rtgDocObj as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, rtgDocObj.ErrorDescription);
            }
            catch(ResourceTimesNotValidException ex)
            {
                // Both specific exception types and UDOException get the same handling as the
                // general catch: the exception message becomes the cancellation reason.
                SetBubbleEvent(false, ex.Message);
            }
            catch(OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch(UDOException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // This runs only after a successful add, so the operation combo box is cleared
                // only once the new routing has been saved.
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                // The bean and form stored here overwrite whatever an earlier update left in
                // tmpRtgUdo and tmpForm.
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_RTG0) as IRouting;
                try
                {
                    (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);  
                    // AfterAdd runs only when LoadToFormBeforeUpdate returns true. A false result
                    // skips it and reports nothing.
                    if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    {
                        (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                }
                catch(Exception ex)
                {
                    // Errors after the add only reach the status bar, because the record is
                    // already saved and the event cannot be cancelled.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            // The unfreeze is outside the success check, so it also runs when the add failed.
            businessObjectInfo.CurrentForm.Freeze(false);
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_RTG0) as IRouting;

                #region Initialize Data Sources
                DataTable OprDT = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource OprRPrDBDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // These are the same three table-to-data-source copies, with the same key columns,
                // as in the add path.
                var keyList = new List<string>()
                {
                   "U_RtgCode",
                   "U_RtgOprCode",
                   "U_RtgOprRscCode",
                   "U_PrpCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprDT, OprRPrDBDS, keyList, "");

                DataTable OprRscDT = tmpForm.DataSources.DataTables.Item("OprRscDT");
                DBDataSource OprRscDBDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var keyList1 = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_RtgOprRscCode",
                    "U_RscCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprRscDT, OprRscDBDS, keyList1, "");

                DataTable OprPrpDT = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource OprPrpDBDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var keyList2 = new List<string>()
                {
                    "U_RtgCode",
                    "U_RtgOprCode",
                    "U_PrpCode"
                };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprPrpDT, OprPrpDBDS, keyList2, "");

                #endregion
                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                // LoadToFormBeforeUpdate is used here, where the add path uses
                // LoadToFormBeforeAdd.
                if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
            }
            catch (ResourceTimesNotValidException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                // Unlike the add path, unexpected errors go to the status bar with a translated
                // prefix, and the event is then cancelled without a message of its own.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                                BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // When the update goes ahead, the form stays frozen on purpose.
                // OnFormDataUpdateAfter unfreezes it once the bean has reloaded the form.
                if (!GetBubbleEvent()) // Cancel event.
                    tmpForm.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This depends on tmpRtgUdo having been set by OnFormDataUpdateBefore for this same
            // update.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // A failure in AfterUpdate is only reported. The form is still reloaded from the
                // bean and unfrozen afterwards.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            (tmpRtgUdo as API.Documents.Routing.Routing).LoadToForm(form);

            try
            {
                // If Item throws because the "Load" user data source does not exist yet, the catch
                // creates it as a short number of size 5 and then sets it to "1". On later updates
                // the first assignment succeeds.
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }

            form.Freeze(false);
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Unlike the other handlers, the bean is created before the try block, so an exception
            // from the factory is not turned into a cancellation.
            IRouting rtgDocObj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_RTG0);
            try
            {
                form.Freeze(true);
                (rtgDocObj as UIUDOBean).LoadFromForm(form);

                // CanDelete decides the deletion. When it returns false, the delete is cancelled
                // with the bean's ErrorDescription.
                if (!rtgDocObj.CanDelete())
                    SetBubbleEvent(false, rtgDocObj.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // After a successful delete, the operation combo box is emptied the same way as
                // after an add.
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Each load uses a new temporary bean, which leaves the update path's tmpRtgUdo
            // untouched.
            var rtgUdoTemp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_RTG0) as IRouting;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (rtgUdoTemp as UIUDOBean).LoadFromForm(form);
                (rtgUdoTemp as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch
            {
                // Exceptions are rethrown unchanged. The catch exists only so that the finally
                // block restores the mode and unfreezes the form.
                throw;
            }
            finally
            {
                // Filling the form after a load can leave it in update mode, and switching back to
                // OK mode shows the loaded routing as having no pending changes.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are handled only for forms whose FormTypeEx is exactly "DORBEFEN_Routing".
            // Every other form type is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }


        private void ResetOperationCodeComboBox(string formUid)
        {
            // The form is looked up by UID, because the after-add and after-delete callers pass
            // only the form UID.
            Form UDOForm = ConnectionHolder.Application.Forms.Item(formUid);
            ComboBox RtgOprCDCBox = UDOForm.Items.Item("rtgOprCbx").Specific as ComboBox;
            // Removing index 0 until Count reaches zero clears every valid value. For example,
            // three entries take three removals, and an empty list skips the loop.
            while (RtgOprCDCBox.ValidValues.Count != 0)
            {
                RtgOprCDCBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            // The bound user data source is cleared as well, so the combo box does not keep
            // showing a value that is no longer in its list.
            UDOForm.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }

    }
}
