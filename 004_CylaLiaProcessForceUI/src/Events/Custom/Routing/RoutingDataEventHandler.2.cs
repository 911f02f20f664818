/*
 * Handles data events for the routing form. Before add and update, it copies three in-memory data
 * tables into their DB data sources and loads a routing document from the form. It then runs the
 * document's checks and cancels the event with SetBubbleEvent(false, ...) when they fail. After
 * add, update, delete and load, it pushes document state back to the form or clears the operation
 * code combo box. Update-before and update-after share the tmpForm and tmpRtgUdo fields, so the
 * after handler works on the document built in the before handler.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Documents.WorkInstruction;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);
                //DataBind Lines

                var dtProcess = form.DataSources.DataTables.Item("OprRPrDT");
                // Each data table goes with one DB data source and a list of column names. All
                // three copies finish before LoadFromForm runs, so whatever they write to the DB
                // data sources is in place when the document reads the form.
                var dbProcess = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> strListProcess = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtProcess, dbProcess, strListProcess);

                var dtResource = form.DataSources.DataTables.Item("OprRscDT");
                var dbResource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> strListResource = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtResource, dbResource, strListResource);

                var dtProperty = form.DataSources.DataTables.Item("OprPrpDT");
                var dbProperty = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> strListProperty = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtProperty, dbProperty, strListProperty);

                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add and shows the document's
                // ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                // Returning inside try still runs the finally block, so the form is unfrozen on
                // every path.
                return;
            }
            catch (ResourceTimesNotValidException ex1)
            {
                // Each catch cancels the add with the exception's own message. The two
                // routing-specific exceptions and UDOException are handled the same way as the
                // general catch.
                SetBubbleEvent(false, ex1.Message);
                return;
            }
            catch (OperationResourceInvalidCycleValueException ex2)
            {
                SetBubbleEvent(false, ex2.Message);
                return;
            }
            catch (CylaLia.ProcessForce.API.Core.UDOException ex3)
            {
                SetBubbleEvent(false, ex3.Message);
                return;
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
            // Work runs only after a successful add. The unfreeze at the end runs either way.
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);
                try
                {
                    (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                    // AfterAdd is called only when LoadToFormBeforeUpdate returns true.
                    if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    {
                        (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                }
                catch (Exception ex)
                {
                    // The add has already been committed, so errors here are only shown on the
                    // status bar and cancel nothing.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            // This is the same form frozen above, reached through businessObjectInfo rather than
            // tmpForm.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                // The document is stored in tmpRtgUdo so that OnFormDataUpdateAfter can call
                // AfterUpdate on this same instance.
                tmpRtgUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);

                var dtProcess = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var dbProcess = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> strListProcess = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtProcess, dbProcess, strListProcess);

                var dtResource = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var dbResource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> strListResource = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtResource, dbResource, strListResource);

                var dtProperty = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var dbProperty = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> strListProperty = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtProperty, dbProperty, strListProperty);

                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                // A false result from LoadToFormBeforeUpdate cancels the update with the
                // document's ErrorDescription.
                if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                {
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
                return;
            }
            catch (ResourceTimesNotValidException ex1)
            {
                SetBubbleEvent(false, ex1.Message);
                return;
            }
            catch (OperationResourceInvalidCycleValueException ex2)
            {
                SetBubbleEvent(false, ex2.Message);
                return;
            }
            catch (Exception ex)
            {
                // Unexpected errors get the translated "DORBEFEN_UpdateError" text as a prefix,
                // for example "<translated text>: <exception message>". The update is then
                // cancelled without a bubble message.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form is unfrozen here only when the update is cancelled. Otherwise it stays
                // frozen until OnFormDataUpdateAfter unfreezes it at its end.
                if (!GetBubbleEvent())
                {
                    tmpForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Depends on tmpRtgUdo having been set by OnFormDataUpdateBefore. The ActionSuccess flag
        /// is passed to AfterUpdate whether or not the update succeeded.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

            ((tmpRtgUdo as CylaLia.ProcessForce.API.Documents.Routing.Routing)).LoadToForm(form);
            // Sets the "Load" user data source to "1". If reading it throws, it is created as a
            // short number field of size 5 and then set.
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            // Releases the freeze that OnFormDataUpdateBefore left in place on success.
            form.Freeze(false);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IRouting udoDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
            try
            {
                form.Freeze(true);
                (udoDocument as UIUDOBean).LoadFromForm(form);
                // A false CanDelete cancels the delete and shows the document's ErrorDescription.
                // Any exception also cancels it with its message.
                if (!udoDocument.CanDelete())
                {
                    SetBubbleEvent(false, udoDocument.ErrorDescription);
                }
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
            // The combo box is cleared only when the delete actually happened.
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Reads the loaded record into a fresh routing document and lets it update the form
        /// through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch
            {
                // The exception is rethrown unchanged. The finally block still fixes the mode and
                // unfreezes the form first.
                throw;
            }
            finally
            {
                // If loading left the form in update mode, it is switched back to OK mode.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                { form.Mode = BoFormMode.fm_OK_MODE; }
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles events only for forms whose FormTypeEx is exactly "DORBEFEN_Routing".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Used after a successful add or delete. It looks the form up by UID, empties the
        /// rtgOprCbx combo box and clears its OprCdCbxDS user data source.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            ComboBox cb = form.Items.Item("rtgOprCbx").Specific as ComboBox;
            // Always removes index 0 until none are left. For example, with three values it makes
            // three removals, each taking the current first entry.
            while (cb.ValidValues.Count != 0)
            {
                cb.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }

            // Clears the bound value too, so no operation code stays selected once the list is
            // empty.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
