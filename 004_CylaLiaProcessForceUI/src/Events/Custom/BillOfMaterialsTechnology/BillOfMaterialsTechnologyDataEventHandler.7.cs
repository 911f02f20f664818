/*
 * Handles add, update, delete and load events for forms of type DORBEFEN_OBOMTech by moving data
 * between the form and a bill-of-materials object from UdoFactoryClass. Each Before handler
 * freezes the form, writes the form's data tables and instructions into its data sources, and
 * reads them into the object. It then reports the object's check result through SetBubbleEvent,
 * which lets the action go ahead or cancels it with the error text. The udo field is set in the
 * add, update and delete Before handlers and read by the matching After handler, so each Before
 * must run first. The load handlers empty the form's data, refill it from a new object, and select
 * the first routing when one has a code.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.CoreBean;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Items;
using System;
using System.Linq;
using DataTable=SAPbouiCOM.DataTable;


namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyDataEventHandler : ApplicationDataEvent
    {
        public BillOfMaterialsTechnologyDataEventHandler()
            : base()
        {
            MtxUpdateselectedvalue = -1;
        }

        
       
        /// <summary>
        /// Empties the three user data sources OprGrdSR, RoutingsSR and OBOpGrdSR on the form
        /// passed in.
        /// </summary>
        internal void ClearSelection_UDF(Form frm)
        {
            frm.DataSources.UserDataSources.Item("OprGrdSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("RoutingsSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("OBOpGrdSR").Value = string.Empty;
        }
        
        
        /// <summary>
        /// The order matters: SaveAllDataTablesToDbDataSource (with true here) and
        /// SetTechInstructionsIntoUDS must fill the data sources before LoadFromForm reads them.
        /// Only then can LoadToFormBeforeAdd check the new document.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // The finally block always unfreezes, even when a step throws, so the form does
                // not stay frozen.
                form.Freeze(true);
                // Kept in the udo field so OnFormDataAddAfter can call AfterAdd on this same
                // object.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, true);
                BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(form);
                ((UIUDOBean) udo).LoadFromForm(form);
                if (!((UIUDOBean) udo).LoadToFormBeforeAdd(form))
                {
                    // A false result cancels the add and shows the object's ErrorDescription.
                    SetBubbleEvent(false, udo.ErrorDescription);
                                   
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above also cancels the add, showing its message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// AfterAdd receives whether the add succeeded. An error from it is logged and shown, but
        /// the form is still reset below, ready for a new entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean) udo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                StatusBarTools.DisplayErrorMessage(exc.Message);
            }

            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // Empties the rows of every data table, then the value of every user data source.
                for (int i = 0; i < form.DataSources.DataTables.Count; i++)
                {
                    form.DataSources.DataTables.Item(i).Rows.Clear();
                }

                for (int i = 0; i < form.DataSources.UserDataSources.Count; i++)
                {
                    form.DataSources.UserDataSources.Item(i).Value = string.Empty;
                }

                // Resets nine combo boxes in turn, each with the same ClearComboBox arguments. The
                // variable is reused for every box after the item box.
                SAPbouiCOM.ComboBox PRoutingCBsAdd = form.Items.Item("rtgOBCbx").Specific as SAPbouiCOM.ComboBox;
                UITools.ClearComboBox(PRoutingCBsAdd, "0", "");
                SAPbouiCOM.ComboBox PIteamCBsAdd = form.Items.Item("OBItmCbx").Specific as SAPbouiCOM.ComboBox;
                UITools.ClearComboBox(PIteamCBsAdd, "0", "");
                PRoutingCBsAdd = form.Items.Item("OBPoprCbx").Specific as SAPbouiCOM.ComboBox;
                UITools.ClearComboBox(PRoutingCBsAdd, "0", "");
                PRoutingCBsAdd = form.Items.Item("operOPCbx").Specific as SAPbouiCOM.ComboBox;
                UITools.ClearComboBox(PRoutingCBsAdd, "0", "");
                PRoutingCBsAdd = form.Items.Item("rtgOPCbx").Specific as SAPbouiCOM.ComboBox;
                UITools.ClearComboBox(PRoutingCBsAdd, "0", "");
                PRoutingCBsAdd = form.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox;
                UITools.ClearComboBox(PRoutingCBsAdd, "0", "");
                PRoutingCBsAdd = form.Items.Item("resRPCbx").Specific as SAPbouiCOM.ComboBox;
                UITools.ClearComboBox(PRoutingCBsAdd, "0", "");
                PRoutingCBsAdd = form.Items.Item("rtgRPCbx").Specific as SAPbouiCOM.ComboBox;
                UITools.ClearComboBox(PRoutingCBsAdd, "0", "");
                PRoutingCBsAdd = form.Items.Item("rtgInCbx").Specific as SAPbouiCOM.ComboBox;
                UITools.ClearComboBox(PRoutingCBsAdd, "0", "");
            }
            finally
            {
                // There is no catch here, so an exception during the reset still unfreezes the
                // form and then passes to the caller.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Follows the add path with three changes: it passes false to
        /// SaveAllDataTablesToDbDataSource, it passes true to LoadFromForm, and it sets
        /// WithoutComBoBox. That flag stays set until the finally block of OnFormDataUpdateAfter
        /// clears it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);
                BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(form);
                ((UIUDOBean) udo).LoadFromForm(form,true);
                (udo as BillOfMaterial).WithoutComBoBox = true;
                if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(form))
                {
                    // A false result cancels the update with the object's ErrorDescription, and
                    // any exception cancels it with its message.
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                    this.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Uses the object prepared in OnFormDataUpdateBefore. AfterUpdate gets the success flag,
        /// and the object is then written back into the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
               
                ((UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)udo).LoadToForm(form);
                // Sets the Load user data source to "6". When looking it up fails, the catch adds
                // it as a short number of size 5 and then sets it.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "6";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "6";
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                StatusBarTools.DisplayErrorMessage(exc.Message);
            }
            finally
            {
                (udo as BillOfMaterial).WithoutComBoBox = false;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The object is created and read from the form so CanDelete can decide. A false result
        /// cancels the delete, while a true result leaves the bubble state as it was.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Passes whether the delete succeeded to the object prepared in OnFormDataDeleteBefore. An
        /// error is logged and shown without being thrown on.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)udo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                StatusBarTools.DisplayErrorMessage(exc.Message);
            }
        }

        /// <summary>
        /// Empties all data tables and user data sources before a record loads, so values from the
        /// previous record do not stay in the form. Unlike the other handlers, this one does not
        /// freeze the form.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            for (int i = 0; i < form.DataSources.DataTables.Count; i++)
            {
                form.DataSources.DataTables.Item(i).Rows.Clear();
            }

            for (int i = 0; i < form.DataSources.UserDataSources.Count; i++)
            {
                form.DataSources.UserDataSources.Item(i).Value = string.Empty;
            }
        }

        /// <summary>
        /// A new object is read from the freshly loaded form and written back with
        /// LoadToFormAfterLoad. This one is local, so the udo field is not touched.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IBillOfMaterial oBom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                ((UIUDOBean) oBom).LoadFromForm(form);
                ((UIUDOBean) oBom).LoadToFormAfterLoad(form);
                // If at least one routing has a non-empty U_RtgCode, it clicks the first cell of
                // row 1 in the Routings matrix. It then clicks the row header of the OprGrd grid,
                // so the first routing and its operations are selected.
                if (oBom.Routings.Count(p => !string.IsNullOrEmpty(p.U_RtgCode)) > 0)
                {
                    ((Matrix) form.Items.Item("Routings").Specific).Columns.Item(0).Cells.Item(1).Click(BoCellClickType.ct_Regular, 0);
                    ((Grid) form.Items.Item("OprGrd").Specific).Columns.Item("RowsHeader").Click(0, false, 0);
                }
                // A form in view mode stays in view mode. Any other form goes to OK mode, so the
                // load does not show as an unsaved change.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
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
        /// Only events from forms of type DORBEFEN_OBOMTech reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OBOMTech");
        }
    }
}
