/*
 * Handles the add, update, delete and load data events of DORBEFEN_Routing forms. It checks
 * routing documents before they are written and refreshes the form afterwards. Before an add or
 * update, rows from three form DataTables are copied into their matching DB data sources using
 * column whitelists. A routing UDO is then built from the form, and its result decides through
 * SetBubbleEvent whether the action goes ahead. The update pair shares the tmpForm and tmpRtgUdo
 * fields: OnFormDataUpdateBefore fills them and leaves the form frozen on success, and
 * OnFormDataUpdateAfter reuses that UDO and unfreezes the form.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Core;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new routing is added. It cancels the add with an error message when
        /// validation fails or throws, and lets it proceed otherwise.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IRouting udoRouting;

            try
            {
                form = businessObjectInfo.CurrentForm;
                form.Freeze(true);

                udoRouting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_RTG) as IRouting;

                // The three copies run before LoadFromForm, so the DB data sources already hold
                // the grid rows when the UDO is filled from the form.
                DataTable oprRPr = form.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource dbOprRPr = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // The whitelist limits the copy to key columns. For example, an OprRPrDT row
                // contributes only U_RtgCode, U_RtgOprCode, U_RtgOprRscCode and U_PrpCode to
                // @DORBEFEN_RTG4.
                List<string> columnsWhitelistOprRPr = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPr, dbOprRPr, columnsWhitelistOprRPr);

                DataTable oprResource = form.DataSources.DataTables.Item("OprRscDT");
                DBDataSource dbOprResource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> columnsWhitelistOprResource = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprResource, dbOprResource, columnsWhitelistOprResource);

                DataTable oprPrp = form.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource dbOprPrp = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> columnsWhitelistOprPrp = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrp, dbOprPrp, columnsWhitelistOprPrp);

                (udoRouting as UIUDOBean).LoadFromForm(form);
                try
                {
                    // A false result from LoadToFormBeforeAdd cancels the add, and the UDO's
                    // ErrorDescription becomes the message shown to the user.
                    if (!(udoRouting as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udoRouting.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (ResourceTimesNotValidException resourceTimesNotValidException)
                {
                    // The specific validation exceptions and the general fallback below all cancel
                    // the add with the exception's own message. Only the caught type differs.
                    SetBubbleEvent(false, resourceTimesNotValidException.Message);
                }
                catch (OperationResourceInvalidCycleValueException operationResourceInvalidCycleValueException)
                {
                    SetBubbleEvent(false, operationResourceInvalidCycleValueException.Message);
                }
                catch (UDOException udoException)
                {
                    SetBubbleEvent(false, udoException.Message);
                }
                catch (Exception ex)                
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // This unfreezes the form whether validation passed, failed or threw.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Reached when a lookup or copy before the inner try throws. The form is unfrozen
                // and the error is rethrown to the caller.
                businessObjectInfo.CurrentForm.Freeze(false);
                throw;
            }
        }

        /// <summary>
        /// Runs after an add. On success it empties the operation combo box, reloads a UDO from the
        /// saved form and runs its post-add step if LoadToFormBeforeUpdate passes. Errors there go
        /// to the status bar instead of cancelling, because the add has already happened.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                    // This overwrites the shared tmpForm and tmpRtgUdo fields that the update
                    // handlers also use.
                    tmpForm = businessObjectInfo.CurrentForm;
                    tmpForm.Freeze(true);
                    
                    // A fresh UDO is created here, because the one from the before-add step was a
                    // local variable.
                    tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_RTG) as IRouting;
                    try
                    {
                        (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                        if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                        {
                            (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                        }
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates an update. On success the form stays frozen and tmpRtgUdo is kept for
        /// OnFormDataUpdateAfter, which unfreezes the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);

                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_RTG) as IRouting;
                
                DataTable oprRPr = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource dbOprRPr = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> columnsWhitelistOprRPr = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPr, dbOprRPr, columnsWhitelistOprRPr);

                DataTable oprResource = tmpForm.DataSources.DataTables.Item("OprRscDT");
                DBDataSource dbOprResource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> columnsWhitelistOprResource = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprResource, dbOprResource, columnsWhitelistOprResource);


                DataTable oprPrp = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource dbOprPrp = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> columnsWhitelistOprPrp = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrp, dbOprPrp, columnsWhitelistOprPrp);

                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                try
                {
                    // As in the add path, a false result cancels the update with the UDO's
                    // ErrorDescription.
                    if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    {
                        SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (ResourceTimesNotValidException resourceTimesNotValidException)
                {
                    SetBubbleEvent(false, resourceTimesNotValidException.Message);
                }
                catch (OperationResourceInvalidCycleValueException operationResourceInvalidCycleValueException)
                {
                    SetBubbleEvent(false, operationResourceInvalidCycleValueException.Message);
                }
                catch (Exception ex)
                {
                    // Unexpected errors are shown on the status bar as "<translated
                    // DORBEFEN_UpdateError>: <message>". The update is then cancelled without a
                    // bubble message.
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The form is unfrozen only when the update is cancelled. A passing check
                    // leaves it frozen across the save until the after-update handler releases it.
                    if (!GetBubbleEvent())
                    {
                        tmpForm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on tmpRtgUdo having been set by OnFormDataUpdateBefore. It runs AfterUpdate, then
        /// redisplays the UDO through the concrete Routing type without repopulating combo boxes.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {                    
                    // A failing AfterUpdate is only reported, so the form is still reloaded,
                    // flagged and unfrozen below.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);                    
                }
                (tmpRtgUdo as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(form);

                try
                {
                    // Item throws when "Load" does not exist yet. The catch then creates it as a
                    // short number of size 5 before setting it to 1.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                // Releases the freeze left in place by OnFormDataUpdateBefore.
                form.Freeze(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels a delete with the UDO's error text when CanDelete returns false. When CanDelete
        /// returns true, this handler leaves the bubble state untouched.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IRouting udoRouting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_RTG) as IRouting;
                try
                {
                    form.Freeze(true);
                    (udoRouting as UIUDOBean).LoadFromForm(form);
                    if (!udoRouting.CanDelete())
                    {
                        SetBubbleEvent(false, udoRouting.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while loading or checking also cancels the delete, using the
                    // exception message.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    // After a successful delete, the operation combo box is emptied and its bound
                    // value is cleared.
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Sets "Load" to 0 before a record loads, creating the data source on first
                    // use. OnFormDataUpdateAfter sets it to 1.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Rebuilds the form view after a record is loaded. The UDO first reads the form,
                // then writes its own view back with LoadToForm.
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IRouting udoRouting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_RTG) as IRouting;
                    (udoRouting as UIUDOBean).LoadFromForm(form);
                    (udoRouting as UIUDOBean).LoadToForm(form);

                    // Outside view mode, the form is put into OK mode. The routing code field is
                    // then made editable only when CanDelete returns true, so a routing that
                    // cannot be deleted keeps its code locked.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        if (!udoRouting.CanDelete())
                        {
                            form.Items.Item("rtgCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                        }
                        else
                        {
                            form.Items.Item("rtgCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                        }
                    }
                }
                finally
                {
                    // The unfreeze sits in a finally block, so an exception from the UDO still
                    // releases the form before it is rethrown.
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are handled only for forms of type DORBEFEN_Routing.
            var isValidBusinessOpbject = businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
            return isValidBusinessOpbject;
        }

        /// <summary>
        /// Resets the operation code combo box - erases all the values and clears the corresponding user data source
        /// </summary>
        /// <param name="formUid">The form uid.</param>
        private void ResetOperationCodeComboBox(string formUid)
        {
            // The form is looked up by its UID through the application, not taken from the event
            // object.
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            ComboBox comboBoxOpCode = form.Items.Item("rtgOprCbx").Specific as ComboBox;
            // Index 0 is removed until the list is empty. The remaining entries shift down after
            // each removal, so three values take three passes.
            while (comboBoxOpCode.ValidValues.Count != 0)
            {
                comboBoxOpCode.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            // The bound value is cleared too, so the combo box ends with neither entries nor a
            // selected code.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
