/*
 * Handles the add, update, delete and load data events of forms whose type is "DORBEFEN_OBOMTech"
 * by copying form contents into a bill-of-materials document built by UdoFactoryClass. The Before
 * handlers create that document, push grid DataTables and technical instructions into the form's
 * data sources, and validate. They cancel the action with SetBubbleEvent(false, message) when
 * validation fails or an exception occurs. The document is kept in the shared udo field, so each
 * After handler relies on the matching Before handler having run first to call AfterAdd,
 * AfterUpdate or AfterDelete with ActionSuccess. Every handler that freezes the form unfreezes it
 * in a finally block.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ItemEventArgs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    /// <summary>
    /// The attribute registers this handler for the form type, and HandleEvent checks the same type
    /// string again at dispatch.
    /// </summary>
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        ///     To svuotta le UDS delle "selezioni" dalle griglie
        /// </summary>
        internal void ClearSelection_UDF(SAPbouiCOM.Form frm)
        {
            //svuoto il conteneitore delle selezioni 
            frm.DataSources.UserDataSources.Item("OprGrdSR").Value = string.Empty;
            // After this, RefreshRoutingOperationsGrid reads an empty OprGrdSR and passes -1 as
            // the selected row.
            frm.DataSources.UserDataSources.Item("RoutingsSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("OBOpGrdSR").Value = string.Empty;
        }

        /// <summary>
        /// Occurs before the data add event if the form is standard, CFL's event or user data event.
        /// </summary>
        /// <param name="businessObjectInfo">contains informations about event.</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is fetched by FormUID from the application here, while the update and
            // delete handlers use CurrentForm instead.
            var form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

            try
            {
                // Freezing suppresses redraws during the bulk copy, and the finally block
                // unfreezes the form even when a step throws.
                form.Freeze(true);
                // A fresh document is created for each add and stored in udo, so
                // OnFormDataAddAfter calls AfterAdd on this same instance.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                // Grid tables and technical instructions must reach the data sources before
                // LoadFromForm, or the document would read stale values. The flag is true here and
                // false on update.
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, true);
                BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(form);
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result from the pre-add check cancels the add and shows the document's
                // ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception during preparation also cancels the add and reports its message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Errors from AfterAdd are logged and shown, but they do not stop the form reset below.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }

            // Every DataTable row and every user data source value is cleared by index so the form
            // is blank for the next entry.
            var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                //clear all tables
                for (int i = 0; i < form.DataSources.DataTables.Count; i++)
                {
                    form.DataSources.DataTables.Item(i).Rows.Clear();
                }
                //clear all UDS
                for (int i = 0; i < form.DataSources.UserDataSources.Count; i++)
                {
                    form.DataSources.UserDataSources.Item(i).Value = string.Empty;
                }
                // Nine combo boxes are cleared with identical arguments. An unknown item ID throws
                // out of this method after the form is unfrozen, because there is no catch block.
                UITools.ClearComboBox(form.Items.Item("rtgOBCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("OBItmCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("OBPoprCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("operOPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("rtgOPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("resRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("rtgRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("rtgInCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// This mirrors the add flow, but LoadFromForm receives true and WithoutComBoBox is set.
        /// That flag stays set until the finally block of OnFormDataUpdateAfter clears it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;

            try
            {
                frm.Freeze(true);
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(frm, false);
                BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(frm);
                (udo as UIUDOBean).LoadFromForm(frm, true);
                (udo as BillOfMaterial).WithoutComBoBox = true;
                
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        /// <summary>
        /// AfterUpdate runs on the udo prepared in OnFormDataUpdateBefore, and LoadToForm then
        /// writes the saved document back onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(frm);
                try
                {
                    // If the "Load" user data source is absent, Item throws. The catch creates it
                    // as a short number of length 5 and then sets it.
                    frm.DataSources.UserDataSources.Item("Load").Value = "6";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "6";
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                (udo as BillOfMaterial).WithoutComBoBox = false;

                // The refresh and unfreeze run in finally, so they happen even when AfterUpdate or
                // LoadToForm fails.
                RefreshRoutingOperationsGrid(frm, businessObjectInfo.CurrentForm.UniqueID);
                frm.Freeze(false);

            }
        }

        /// <summary>
        /// Re-fires the operations-grid selection only when FolderDS and RoutingsDS both hold "1".
        /// For example, if OprGrdSR is "3", this calls SelectionChanged(3, -1, "OprGrd",
        /// formUniqueID).
        /// </summary>
        private void RefreshRoutingOperationsGrid(SAPbouiCOM.Form form, string formUniqueID)
        {
            var _dataSources = form.DataSources;
            var _userDataSources = _dataSources.UserDataSources;
            var curTabFolderDS = _userDataSources.Item("FolderDS");
            var curRtgDS = _userDataSources.Item("RoutingsDS");
            var oprSelDS = _userDataSources.Item("OprGrdSR");
            try
            {
                var curTab = curTabFolderDS.Value;
                var curRtg = curRtgDS.Value;

                //if the Routings tab is current, refresh the selected routing operation in the grid
                if (curTab == "1" && curRtg == "1")
                {
                    // An empty selection maps to -1, but a non-numeric value would make
                    // Convert.ToInt32 throw.
                    BillOfMaterialsTechnologyEventHandler.SelectionChanged(Convert.ToInt32(oprSelDS == null || string.IsNullOrEmpty(oprSelDS.Value) ? "-1" : oprSelDS.Value), -1, "OprGrd", formUniqueID);
                }
            }
            finally
            {
                // The COM wrappers are released whether or not the selection call succeeded.
                Memory.ReleaseComObject(new object[] { oprSelDS, curRtgDS, curTabFolderDS, _userDataSources, _dataSources });
            }
        }

        /// <summary>
        /// The document is created before the try block, so a factory failure is not caught here. A
        /// false CanDelete cancels the delete with the document's error.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
            try
            {
                frm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(frm);
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        /// <summary>
        /// AfterDelete uses the udo set by OnFormDataDeleteBefore, and its errors are logged and
        /// displayed rather than rethrown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (udo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Grid tables and user data sources are emptied before the next record loads, so values
        /// from the previous record do not linger.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            
            //clear all tables
            for (int i = 0; i < frm.DataSources.DataTables.Count; i++)
            {
                frm.DataSources.DataTables.Item(i).Rows.Clear();
            }
            //clear all UDS
            for (int i = 0; i < frm.DataSources.UserDataSources.Count; i++)
            {
                frm.DataSources.UserDataSources.Item(i).Value = string.Empty;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                // A local document is used here, leaving the udo field untouched.
                IBillOfMaterial Obom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;

                (Obom as UIUDOBean).LoadFromForm(frm);
                (Obom as UIUDOBean).LoadToFormAfterLoad(frm);

                // When at least one routing has a code, simulated clicks select the first Routings
                // matrix row and the OprGrd row header.
                if (Obom.Routings.Count(p => !string.IsNullOrEmpty(p.U_RtgCode)) > 0)
                {
                    (frm.Items.Item("Routings").Specific as SAPbouiCOM.Matrix).Columns.Item(0).Cells.Item(1).Click();
                    (frm.Items.Item("OprGrd").Specific as SAPbouiCOM.Grid).Columns.Item("RowsHeader").Click(0, false, 0);
                }

                // Filling the form by code can switch it to update mode, so it is reset to OK
                // unless it is in view mode.
                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        /// <summary>
        /// Only events from forms of type DORBEFEN_OBOMTech are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matching uses an exact, case-sensitive comparison of FormTypeEx.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OBOMTech");
        }
    }
}
