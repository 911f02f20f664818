/*
 * Handles SAP Business One data events for forms of type DORBEFEN_Routing, checking and syncing
 * routing documents around add, update, delete and load. Before an add or update, rows from three
 * form data tables are copied into their DB data sources. A routing object is then filled from the
 * form and checked, and a failed check or a caught exception cancels the event with a message. An
 * update spans two events: the before handler stores the form and routing object in tmpForm and
 * tmpRtgUdo, and the after handler reuses that object, so the before handler must run first. After
 * a successful add or delete, the operation code combo box is emptied.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;


namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        public RoutingDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add is saved. A false result from LoadToFormBeforeAdd, or any exception,
        /// stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                // The factory returns an empty routing object, which is filled from the form
                // further down.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                var dataTable = form.DataSources.DataTables.Item("OprRPrDT");
                var pDbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // These field names are passed to the copy as fields to skip. Each of the three
                // copies has its own list, and each list holds U_RtgCode and U_RtgOprCode.
                List<String> skipFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, pDbDataSource, skipFields);

                var dataTable2 = form.DataSources.DataTables.Item("OprRscDT");
                var pDbDataSource2 = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<String> skipFields2 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable2, pDbDataSource2, skipFields2);

                // All three copies finish before LoadFromForm runs, so rows edited in the grids
                // are already in the DB data sources when the object reads the form.
                var dataTable3 = form.DataSources.DataTables.Item("OprPrpDT");
                var pDbDataSource3 = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<String> skipFields3 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable3, pDbDataSource3, skipFields3);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // check validation
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // Setting bubble to false cancels the add and shows the routing object's error
                    // description.
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }

            }
            catch (ResourceTimesNotValidException ex)
            {
                // Each of these specific catches does the same thing as the general Exception
                // catch: it cancels the add and shows the exception message.
                this.SetBubbleEvent(false, ex.Message);

            }
            catch(OperationResourceInvalidCycleValueException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            catch (CylaLia.ProcessForce.API.Core.UDOException ex)
            {
                this.SetBubbleEvent(false, ex.Message);

            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is unfrozen in every case, whether the add was cancelled or not.
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Runs after an add. Follow-up work happens only if the add succeeded, but the form is
        /// unfrozen either way.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if(businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                // The new object and the form are stored in tmpRtgUdo and tmpForm, replacing
                // whatever an earlier event left in those fields.
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                try
                {
                    (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                    // AfterAdd is called only when LoadToFormBeforeUpdate returns true. Errors
                    // here go to the status bar instead of cancelling, because the add has already
                    // happened.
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

        /// <summary>
        /// Runs before an update is saved. The routing object is kept in tmpRtgUdo so that
        /// OnFormDataUpdateAfter can call AfterUpdate on it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            // The finally block unfreezes the form only when the event was cancelled. When the
            // update goes ahead, the form stays frozen until OnFormDataUpdateAfter unfreezes it.
            try
            {
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                var dataTable = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var pDbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<String> skipFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, pDbDataSource, skipFields);

                var dataTable2 = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var pDbDataSource2 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<String> skipFields2 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable2, pDbDataSource2, skipFields2);

                var dataTable3 = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var pDbDataSource3 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<String> skipFields3 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable3, pDbDataSource3, skipFields3);


                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                // check validation
                if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                {
                    // Cancels the update and shows the error description from the failed
                    // LoadToFormBeforeUpdate check.
                    this.SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }

            }
            catch (ResourceTimesNotValidException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                

            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                // For an unexpected exception, the status bar shows a translated update-error
                // prefix followed by the exception message. The update is then cancelled with no
                // message of its own.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage(Translation.Message.DORBEFEN_UpdateError.ToString()), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
            finally { if (!this.GetBubbleEvent()) { tmpForm.Freeze(false); } }

        }

        /// <summary>
        /// Uses the tmpRtgUdo object stored by OnFormDataUpdateBefore. AfterUpdate receives the
        /// success flag, and an exception from it only shows in the status bar. The object is then
        /// written back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            try
            {
                (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

            (tmpRtgUdo as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToForm(pForm);

            // Sets the Load user data source to "1". If reading the item throws, the catch adds
            // Load as a short number of size 5 and then sets the value.
            try
            {
                pForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                pForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                pForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }

            // Releases the freeze that OnFormDataUpdateBefore left on the form when the update
            // went ahead.
            pForm.Freeze(false);
        }

        /// <summary>
        /// Fills a routing object from the form and cancels the delete, showing its error
        /// description, when CanDelete returns false. Any exception also cancels the delete with
        /// its message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            IRouting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
            try
            {
                pForm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(pForm);
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                pForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful delete, the operation code combo box is cleared.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Fills a routing object from the loaded form and calls LoadToFormAfterLoad. Exceptions
        /// are rethrown unchanged after the inner finally has run.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);

                }
                catch
                {
                    throw;
                }
                finally
                {
                    // If the form ends up in update mode after loading, it is set back to OK mode,
                    // so a document that was just loaded shows as unchanged.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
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
            // Only events from forms of type DORBEFEN_Routing are handled.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Routing");
        }
        /// <summary>
        /// Empties the rtgOprCbx combo box on the form with the given UID and clears its OprCdCbxDS
        /// user data source.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(formUid);
            ComboBox oprCodeComboBox = (form.Items.Item("rtgOprCbx").Specific as ComboBox);
            // Each pass removes the value at index 0, and the values after it move down by one, so
            // the loop runs once per value: three values take three removals.
            while(oprCodeComboBox.ValidValues.Count != 0)
                 oprCodeComboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;


        }
    }
}
