/*
 * Handles the data events of the "DORBEFEN_OBOMTech" form, running add, update, delete and load
 * through a bill of materials business object. Each "Before" handler builds that object into the
 * shared field udo, copies the form's grids and user data into it, and vetoes the action through
 * SetBubbleEvent when the object rejects the data. The matching "After" handler then passes the
 * outcome to that same object, so each Before call must come before its After call. After an add
 * and before a load, every data table row and user data source value is cleared. Forms are frozen
 * during bulk changes and unfrozen in finally blocks.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyDataEventHandler : ApplicationDataEvent
    {
        public BillOfMaterialsTechnologyDataEventHandler()
        {
            MtxUpdateselectedvalue = -1;
        }

        /// <summary>
        /// Blanks the three user data sources OprGrdSR, RoutingsSR and OBOpGrdSR on the given form
        /// and leaves every other data source as it was.
        /// </summary>
        internal void ClearSelection_UDF(Form frm)
        {
            frm.DataSources.UserDataSources.Item("OprGrdSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("RoutingsSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("OBOpGrdSR").Value = string.Empty;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                frm.Freeze(true);
                // A fresh bill of materials object replaces udo on each add, so OnFormDataAddAfter
                // reports to the object that checked this add and not to one left from an earlier
                // action.
                udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterial) as API.Documents.BillOfMaterials.IBillOfMaterial;
                // Grid data tables are written into the DB data sources and the technical
                // instructions are copied into user data sources before LoadFromForm, so the
                // object reads the current grid contents. Here the flag is true; the update path
                // passes false.
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(frm, true);
                BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(frm);
                (udo as API.Core.UIUDOBean).LoadFromForm(frm);
                // LoadToFormBeforeAdd returns false when the object rejects the data. Its
                // ErrorDescription then goes with the veto and the add is cancelled.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception also vetoes the add and shows the exception message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form redrawing even when the checks throw.
                frm.Freeze(false);

            }

        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd receives ActionSuccess, so the object can tell a completed add from a
            // failed one. Errors here are logged and shown, but they do not stop the form reset
            // below.
            try
            {
                (udo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            var frm = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                frm.Freeze(true);
                // Every data table loses its rows and every user data source is blanked, so the
                // form is empty for the next entry after an add.
                for (int tablecounter = 0; tablecounter < frm.DataSources.DataTables.Count; tablecounter++)
                {
                    frm.DataSources.DataTables.Item(tablecounter).Rows.Clear();
                }

                for (int usercounter = 0; usercounter < frm.DataSources.UserDataSources.Count; usercounter++)
                {
                    frm.DataSources.UserDataSources.Item(usercounter).Value = string.Empty;
                }
                // All nine combo boxes are reset through UITools with the same arguments, "0" and
                // an empty string.
                UITools.ClearComboBox((frm.Items.Item("rtgOBCbx").Specific as SAPbouiCOM.ComboBox), "0", "");
                UITools.ClearComboBox((frm.Items.Item("OBItmCbx").Specific as SAPbouiCOM.ComboBox), "0", "");
                UITools.ClearComboBox((frm.Items.Item("OBPoprCbx").Specific as SAPbouiCOM.ComboBox), "0", "");
                UITools.ClearComboBox((frm.Items.Item("operOPCbx").Specific as SAPbouiCOM.ComboBox), "0", "");
                UITools.ClearComboBox((frm.Items.Item("rtgOPCbx").Specific as SAPbouiCOM.ComboBox), "0", "");
                UITools.ClearComboBox((frm.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox), "0", "");
                UITools.ClearComboBox((frm.Items.Item("resRPCbx").Specific as SAPbouiCOM.ComboBox), "0", "");
                UITools.ClearComboBox((frm.Items.Item("rtgRPCbx").Specific as SAPbouiCOM.ComboBox), "0", "");
                UITools.ClearComboBox((frm.Items.Item("rtgInCbx").Specific as SAPbouiCOM.ComboBox), "0", "");
            }
            finally
            {
                frm.Freeze(false);

            }
            
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // CurrentForm is used here instead of looking the form up by its UID.
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);

                udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterial) as API.Documents.BillOfMaterials.IBillOfMaterial;
                // The preparation matches the add path, except that false is passed for the data
                // table save and LoadFromForm gets an extra true flag.
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(frm, false);
                BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(frm);
                (udo as API.Core.UIUDOBean).LoadFromForm(frm, true);
                (udo as API.Documents.BillOfMaterials.BillOfMaterial).WithoutComBoBox = true;
                // WithoutComBoBox is set on udo just above and stays true until the finally block
                // of OnFormDataUpdateAfter sets it back to false.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(frm))
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);

            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                (udo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as API.Core.UIUDOBean).LoadToForm(frm);
                // After the result is reported, LoadToForm writes the object's data back into the
                // form and "Load" is set to "6". If that user data source does not exist, Item
                // throws, and the catch adds it as a short number of size 5 before setting the
                // value.
                try
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = "6";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "6";
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown to the user. No veto is raised, because the update
                // has already happened.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                (udo as API.Documents.BillOfMaterials.BillOfMaterial).WithoutComBoBox = false;
                // WithoutComBoBox is reset in finally, so it returns to false even when reloading
                // the form fails.
                frm.Freeze(false);

            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;

            // The object is created outside the try, so a failure in CreateDocument is not turned
            // into a veto message.
            udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterial) as API.Documents.BillOfMaterials.IBillOfMaterial;
            try
            {
                frm.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(frm);
                // Only a false CanDelete vetoes the delete. Otherwise the bubble flag is not
                // touched here.
                if (!udo.CanDelete())
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);

            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete reports the result to the object built in OnFormDataDeleteBefore.
            try
            {
                (udo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Before a record loads, all data table rows and user data source values are cleared,
            // as after an add, so values from the previous record do not carry over. This step
            // runs without freezing the form.
            var frm = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            for (int tablecounter = 0; tablecounter < frm.DataSources.DataTables.Count; tablecounter++)
            {
                frm.DataSources.DataTables.Item(tablecounter).Rows.Clear();
            }
            for (int usercounter = 0; usercounter < frm.DataSources.UserDataSources.Count; usercounter++)
            {
                frm.DataSources.UserDataSources.Item(usercounter).Value = string.Empty;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                // A local udo hides the field, so a load never replaces the object that a pending
                // add, update or delete After handler will use.
                API.Documents.BillOfMaterials.IBillOfMaterial udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterial) as API.Documents.BillOfMaterials.IBillOfMaterial;
                (udo as API.Core.UIUDOBean).LoadFromForm(frm);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(frm);
                // When at least one routing has a non-empty U_RtgCode, a regular click is raised
                // on row 1 of column 0 in the Routings matrix, followed by a click on the
                // RowsHeader column of OprGrd. The form then reacts as if the user had picked the
                // first routing.
                if (udo.Routings.Count(p => !string.IsNullOrEmpty(p.U_RtgCode)) > 0)
                {
                    ((frm.Items.Item("Routings").Specific as SAPbouiCOM.Matrix).Columns.Item(0) as SAPbouiCOM.Column).Cells.Item(1).Click(BoCellClickType.ct_Regular, 0);
                    (frm.Items.Item("OprGrd").Specific as SAPbouiCOM.Grid).Columns.Item("RowsHeader").Click(0, false, 0);
                }
                // View mode is kept. Any other mode becomes OK mode, which marks the loaded record
                // as unchanged.
                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    frm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);

            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OBOMTech" are handled, the same type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OBOMTech");
        }
    }

    
}
