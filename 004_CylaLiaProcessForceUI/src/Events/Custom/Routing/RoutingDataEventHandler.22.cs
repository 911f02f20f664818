/*
 * Validates and refreshes routing documents on the DORBEFEN_Routing form. Before an add or update,
 * it copies three grid data tables into their child database sources, fills a new Routing UDO from
 * the form and validates it, cancelling the action with the error message if validation fails.
 * After an add, update or load, it reloads the UDO and writes its data back to the form.
 * OnFormDataUpdateBefore stores the form and UDO in the shared tmpForm and tmpRtgUdo fields, and
 * OnFormDataUpdateAfter reuses them and releases the freeze that a successful update-before leaves
 * on the form. After a successful add or delete, the operation-code combo box is emptied.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Events.Custom;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    /// <summary>
    /// Handles data events of the DORBEFEN_Routing form. tmpForm and tmpRtgUdo are fields because
    /// OnFormDataUpdateBefore sets them and OnFormDataUpdateAfter reuses them, so update before and
    /// after must run as a pair.
    /// </summary>
    [EnableEvent("DORBEFEN_Routing")]
    class RoutingDataEventHandler : ApplicationDataEvent
    {
        public RoutingDataEventHandler() { }

        /// <summary>
        /// Validates a new routing before it is added. The grid contents are copied into the
        /// matching database sources before LoadFromForm, so the form's database sources hold the
        /// same rows as the grids when the UDO is filled and when the add proceeds.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = (Form)businessObjectInfo.CurrentForm;
                form.Freeze(true);
                var rtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                var dataTable = form.DataSources.DataTables.Item("OprRPrDT");
                var dataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // Each copy transfers only the named columns. The RTG4 and RTG3 copies include
                // U_RtgOprRscCode, and the RTG2 copy does not.
                var dataTableColumnsToCopy = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, dataSource, dataTableColumnsToCopy);
                var dataTable1 = form.DataSources.DataTables.Item("OprRscDT");
                var dataSource1 = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var dataTableColumnsToCopy1 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable1, dataSource1, dataTableColumnsToCopy1);
                var dataTable2 = form.DataSources.DataTables.Item("OprPrpDT");
                var dataSource2 = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var dataTableColumnsToCopy2 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable2, dataSource2, dataTableColumnsToCopy2);
                ((UIUDOBean)rtgUdo).LoadFromForm(form, true);
                try
                {
                    // A false result cancels the add with the UDO's ErrorDescription. Any thrown
                    // exception cancels it with its own message, so the specific catches behave
                    // the same as the general one.
                    if (!((UIUDOBean)rtgUdo).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, rtgUdo.ErrorDescription);
                }
                catch (ResourceTimesNotValidException rtnve)
                {
                    SetBubbleEvent(false, rtnve.Message);
                }
                catch (OperationResourceInvalidCycleValueException tnve)
                {
                    SetBubbleEvent(false, tnve.Message);
                }
                catch (UDOException udoe)
                {
                    SetBubbleEvent(false, udoe.Message);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezes the form in every outcome of the validation, whether the add goes
                    // on or is cancelled.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Reached when reading a data source or copying fails before the inner try. The
                // form is unfrozen before rethrowing so it stays usable.
                businessObjectInfo.CurrentForm.Freeze(false);
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Nothing is rebuilt when the add failed. On success the combo box is emptied, the
                // UDO is reloaded from the saved form, and AfterAdd runs only when
                // LoadToFormBeforeUpdate returns true. Errors go to the status bar instead of
                // propagating.
                if (businessObjectInfo.ActionSuccess)
                {
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                    // The shared fields are overwritten here too, so an add replaces whatever an
                    // earlier update-before stored.
                    tmpForm = businessObjectInfo.CurrentForm;
                    tmpForm.Freeze(true);
                    tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                    try
                    {
                        ((UIUDOBean)tmpRtgUdo).LoadFromForm(tmpForm);
                        if (((UIUDOBean)tmpRtgUdo).LoadToFormBeforeUpdate(tmpForm))
                            ((UIUDOBean)tmpRtgUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                // Runs whether or not the add succeeded, although the freeze above is only taken
                // on success.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Does the same copy and validation as OnFormDataAddBefore, but keeps the form and UDO in
        /// tmpForm and tmpRtgUdo for OnFormDataUpdateAfter. Unlike the add path, a general
        /// exception is shown on the status bar, prefixed with the translated DORBEFEN_UpdateError
        /// text, and the update is cancelled without passing a message to SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                var dataTable = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var dataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var dataTableColumnsToCopy = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, dataSource, dataTableColumnsToCopy);
                var dataTable1 = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var dataSource1 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var dataTableColumnsToCopy1 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable1, dataSource1, dataTableColumnsToCopy1);
                var dataTable2 = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var dataSource2 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var dataTableColumnsToCopy2 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable2, dataSource2, dataTableColumnsToCopy2);
                ((UIUDOBean)tmpRtgUdo).LoadFromForm(tmpForm, true);
                try
                {
                    if (!((UIUDOBean)tmpRtgUdo).LoadToFormBeforeUpdate(tmpForm))
                        SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
                catch (ResourceTimesNotValidException rtnve)
                {
                    SetBubbleEvent(false, rtnve.Message);
                }
                catch (OperationResourceInvalidCycleValueException tnve)
                {
                    SetBubbleEvent(false, tnve.Message);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError") + ": " + ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The form is unfrozen here only when the update was cancelled. When the
                    // update goes ahead, the form stays frozen until OnFormDataUpdateAfter calls
                    // Freeze(false).
                    if (!GetBubbleEvent())
                        tmpForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on the tmpRtgUdo last set by OnFormDataUpdateBefore or OnFormDataAddAfter.
        /// AfterUpdate receives ActionSuccess, and its exceptions go to the status bar so that the
        /// form is still refreshed and unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    ((UIUDOBean)tmpRtgUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                (tmpRtgUdo as API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(form);
                try
                {
                    // Item throws when the user data source does not exist yet. The first update
                    // therefore creates "Load" as a short number of size 5 and sets it to "1", and
                    // later updates only set the value.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }

                form.Freeze(false);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete with the UDO's ErrorDescription when CanDelete returns false, or with
        /// the exception message when loading or checking throws. The finally unfreezes the form in
        /// both cases.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IRouting rtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)rtgUdo).LoadFromForm(form);
                    if (!rtgUdo.CanDelete())
                        SetBubbleEvent(false, rtgUdo.ErrorDescription);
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a successful delete the combo box is emptied, as after an add.
                if (businessObjectInfo.ActionSuccess)
                {
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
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
        /// Fills a new UDO from the loaded form and lets it write its values back. Exceptions
        /// propagate, but the finally still resets the mode and unfreezes the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var routingUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)routingUDO).LoadFromForm(form);
                    ((UIUDOBean)routingUDO).LoadToFormAfterLoad(form);

                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Writing values after the load can leave the form in update mode. Switching
                    // back to OK mode shows the just-loaded record as unchanged.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Only events from the DORBEFEN_Routing form type are handled here.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Empties the combo box by removing index 0 until Count reaches 0, because each removal
        /// shifts the remaining values down; with three values, index 0 is removed three times. The
        /// bound OprCdCbxDS source is also cleared so that no stale selection remains.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            var oprCbx = form.Items.Item("rtgOprCbx").Specific as ComboBox;
            while (oprCbx.ValidValues.Count != 0)
            {
                oprCbx.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
