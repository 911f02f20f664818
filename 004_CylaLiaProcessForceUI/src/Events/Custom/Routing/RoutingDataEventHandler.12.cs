/*
 * Handles add, update, delete and load data events for forms of type DORBEFEN_Routing. Before an
 * add or update, it copies three form data tables into their DB data sources, loads a routing
 * object from the form and cancels the event with a message if validation fails. An update spans
 * two events that share the tmpForm and tmpRtgUdo fields. The before-handler creates and fills the
 * object and leaves the form frozen when the update goes ahead. The after-handler reuses that
 * object, writes it back to the form and unfreezes it. A successful add or delete clears the
 * operation code combo box.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Queries;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent   
    {
        public RoutingDataEventHandler() 
        {
        }

        /// <summary>
        /// Freezes the form, syncs the grids into the DB data sources and validates. Every caught
        /// exception, typed or general, cancels the add with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                IRouting rtg = UdoFactoryClass.CreateDocument(string.Empty,API.Core.ObjectTypes.ptRouting) as IRouting;
            
                // The copies run before LoadFromForm, so the DB data sources already hold the data
                // table rows when the form is read.
                var dt = form.DataSources.DataTables.Item("OprRPrDT");
                var dbd = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // Only these named columns are passed to the copy: four for RTG4 and RTG3, and
                // three for RTG2.
                List<string> columns = new List<string>() { "U_RtgCode", "U_RtgOprCode","U_RtgOprRscCode","U_PrpCode" };
                dt.CopyDataTableToDBDataSource(dbd, columns);


                dt = form.DataSources.DataTables.Item("OprRscDT");
                dbd = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");//DORBEFEN_RTG3
                columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                dt.CopyDataTableToDBDataSource(dbd, columns);


                dt = form.DataSources.DataTables.Item("OprPrpDT");
                dbd = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode"};
                dt.CopyDataTableToDBDataSource(dbd, columns);

                (rtg as UIUDOBean).LoadFromForm(form,true);
                // A false result cancels the add, and the object's ErrorDescription becomes the
                // message.
                if(! (rtg as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, rtg.ErrorDescription);
                }
            }
            catch (ResourceTimesNotValidException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false,  ex.Message);
            }
            catch (UDOException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezes whether the add went ahead, was cancelled or threw.
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Runs only when the add succeeded. The add has already happened, so errors go to the
        /// status bar instead of cancelling the event.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
               
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);

               // Overwrites tmpRtgUdo, so whichever handler ran last decides what that field
               // holds.
               tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty,API.Core.ObjectTypes.ptRouting) as IRouting;
                try
                {
                    (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                    // AfterAdd runs only if LoadToFormBeforeUpdate returns true.
                    if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                        (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            // Unfreezes even when ActionSuccess is false; in that case this method never froze the
            // form.
            businessObjectInfo.CurrentForm.Freeze(false);
        }
        /// <summary>
        /// Same data table sync and validation as the add path, but the object is kept in tmpRtgUdo
        /// for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty,API.Core.ObjectTypes.ptRouting) as IRouting;
                var dt = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var dbd = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                dt.CopyDataTableToDBDataSource(dbd, columns);


                dt = tmpForm.DataSources.DataTables.Item("OprRscDT");
                dbd = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");//DORBEFEN_RTG3
                columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                dt.CopyDataTableToDBDataSource(dbd, columns);


                dt = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                dbd = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                dt.CopyDataTableToDBDataSource(dbd, columns);




                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                {
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
            }
            catch(ResourceTimesNotValidException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                // Shows the translated update error prefix before the exception text, then cancels
                // the update with no bubble message.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezes only when the update was cancelled. On success the form stays frozen
                // until OnFormDataUpdateAfter calls Freeze(false).
                if (!GetBubbleEvent())
                {
                    tmpForm.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Depends on tmpRtgUdo having been set by OnFormDataUpdateBefore. An AfterUpdate failure
        /// is only reported, and LoadToForm still runs afterwards.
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
            (tmpRtgUdo as API.Documents.Routing.Routing).LoadToForm(form);

            try
            {
                // Sets the "Load" user data source to "1". If Item throws, the catch adds the
                // source as a short number of size 5 and then sets it.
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
        /// Loads the routing from the form and cancels the delete with ErrorDescription when
        /// CanDelete returns false. Any exception also cancels with its message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IRouting rtg = UdoFactoryClass.CreateDocument(string.Empty,API.Core.ObjectTypes.ptRouting);
            try
            {
                form.Freeze(true);
                (rtg as UIUDOBean).LoadFromForm(form);
                if (!rtg.CanDelete())
                {
                    SetBubbleEvent(false, rtg.ErrorDescription);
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
        /// Fills the form from the routing object after a record loads. The catch rethrows, so
        /// exceptions still reach the caller after the finally block runs.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            IRouting rtgUDO = UdoFactoryClass.CreateDocument(string.Empty,API.Core.ObjectTypes.ptRouting) as IRouting;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (rtgUDO as UIUDOBean).LoadFromForm(form);
                (rtgUDO as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch 
            {
                throw;
            }
            finally
            {
                // If loading left the form in update mode, it is set back to OK mode so the loaded
                // record is not shown as changed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Routing form type are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }
        #region Routing functions
        
        /// <summary>
        /// Looks the form up by UID, empties the rtgOprCbx valid values and clears the OprCdCbxDS
        /// user data source bound to it.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            Form activeForm = ConnectionHolder.Application.Forms.Item(formUid);
            ComboBox cmb = activeForm.Items.Item("rtgOprCbx").Specific as ComboBox;
            // Removing index 0 on each pass works because the remaining values shift down. An
            // already empty list skips the loop, and three values take three passes.
            while (cmb.ValidValues.Count != 0)
            {
                cmb.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            activeForm.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
        #endregion
    }
}
