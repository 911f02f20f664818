/*
 * Handles the add, update, delete and load data events of the DORBEFEN_OBOMTech form in SAP
 * Business One, using a Technology-type bill of materials document as the bridge between the form
 * and the business logic. Each before-event for add, update and delete creates a new document in
 * the shared udo field and copies the form into it. It then cancels the event through
 * SetBubbleEvent when validation fails or an exception occurs. The matching after-event uses that
 * same field, so it depends on its before-event having run first. Form changes are wrapped in
 * Freeze(true) and Freeze(false), with the unfreeze in finally blocks.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    /// <summary>
    /// This form type string is the same one HandleEvent compares against, so the two must change
    /// together.
    /// </summary>
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyDataEventHandler : ApplicationDataEvent
	{
        #region Form Data Events
        public BillOfMaterialsTechnologyDataEventHandler()
           : base()
        {
            MtxUpdateselectedvalue = -1;

        }
        /// <summary>
        /// Builds a new document and copies the form into it in a fixed order: data tables to the
        /// DB data source (flag true), then technical instructions to user data sources, then
        /// LoadFromForm. LoadToFormBeforeAdd then decides whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This lookup is before the try, so if it fails the exception is not turned into a
            // vetoed event by the catch below.
            var form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

            try
            {
                form.Freeze(true);
                this.udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Technology) as IBillOfMaterial;
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, true);
                BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(form);
                (this.udo as UIUDOBean).LoadFromForm(form);
                if (!(this.udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, this.udo.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);

                }
            }
            catch (Exception ex)
            {
                // Any exception while preparing the document cancels the add and reports the
                // exception message.
                this.SetBubbleEvent(false, ex.Message);

            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Uses the document that OnFormDataAddBefore stored in udo. Errors from AfterAdd are
        /// logged and shown, but the form reset below still runs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                (this.udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exp)
            {
                ExceptionHandler.RegisterError(exp.Message, true, exp);
                StatusBarTools.DisplayErrorMessage(exp.Message);
            }

            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
                form.Freeze(true);

                // Empties every data table and user data source so the form starts blank after a
                // record is added.
                for (int i = 0; i < form.DataSources.DataTables.Count; i++)
                    form.DataSources.DataTables.Item(i).Rows.Clear();


                for (int i = 0; i < form.DataSources.UserDataSources.Count; i++)
                    form.DataSources.UserDataSources.Item(i).Value = string.Empty;

                // Each listed combo box is reset through UITools.ClearComboBox with the same
                // arguments.
                UITools.ClearComboBox(form.Items.Item("rtgOBCbx").Specific as ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("OBItmCbx").Specific as ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("OBPoprCbx").Specific as ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("operOPCbx").Specific as ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("rtgOPCbx").Specific as ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("operRPCbx").Specific as ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("resRPCbx").Specific as ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("rtgRPCbx").Specific as ComboBox, "0", "");
                UITools.ClearComboBox(form.Items.Item("rtgInCbx").Specific as ComboBox, "0", "");
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Follows the same steps as the add path, but passes false when saving data tables and
        /// true to LoadFromForm. It also sets WithoutComBoBox before validating through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                
                form.Freeze(true);
                this.udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Technology) as IBillOfMaterial;
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);
                BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(form);
                (this.udo as UIUDOBean).LoadFromForm(form, true);
                (this.udo as BillOfMaterial).WithoutComBoBox = true;
                // WithoutComBoBox, set just above, stays true until the finally block of
                // OnFormDataUpdateAfter resets it to false.
                if (!(this.udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                { 
                    this.SetBubbleEvent(false, this.udo.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);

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
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // After AfterUpdate, LoadToForm writes the document back into the form.
                form.Freeze(true);
                (this.udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (this.udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // If the "Load" user data source cannot be read, the catch creates it as a
                    // short number of size 5 and then sets the same value.
                    form.DataSources.UserDataSources.Item("Load").Value = "6";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "6";
                }
            }
            catch (Exception exp)
            {
                // Errors are logged and shown, but the update itself is not cancelled, because it
                // has already happened.
                ExceptionHandler.RegisterError(exp.Message, true, exp);
                StatusBarTools.DisplayErrorMessage(exp.Message);
            }
            finally
            {
                (this.udo as BillOfMaterial).WithoutComBoBox = false;
                // This runs even when AfterUpdate or LoadToForm throws, so the form is never left
                // frozen.
                form.Freeze(false);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a failure here is not caught by this
            // method.
            this.udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Technology) as IBillOfMaterial;
            try
            {
                form.Freeze(true);
                (this.udo as UIUDOBean).LoadFromForm(form);
                // If CanDelete passes, the bubble state is left as it was; only a failed check or
                // an exception cancels the delete.
                if (!this.udo.CanDelete())
                {
                    this.SetBubbleEvent(false, this.udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the document that OnFormDataDeleteBefore stored in udo.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                (this.udo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exp)
            {
                ExceptionHandler.RegisterError(exp.Message, true, exp);
                StatusBarTools.DisplayErrorMessage(exp.Message);
            }
        }
        /// <summary>
        /// Clears all data tables and user data sources before a record loads, so values from the
        /// record shown earlier do not remain. Unlike the other handlers, it does not freeze the
        /// form.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            for (int i = 0; i < form.DataSources.DataTables.Count; i++)
                form.DataSources.DataTables.Item(i).Rows.Clear();


            for (int i = 0; i < form.DataSources.UserDataSources.Count; i++)
                form.DataSources.UserDataSources.Item(i).Value = string.Empty;
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // Uses a local document rather than the udo field, so loading does not replace the
                // document held for a later after-event.
                IBillOfMaterial udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Technology) as IBillOfMaterial;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // If at least one routing has a non-empty U_RtgCode, the code clicks the first
                // cell of the Routings matrix and then the OprGrd row header. For example, with
                // codes "" and "R1", the count is 1, so both clicks happen. If every code is
                // empty, no click is made.
                if (udo.Routings.Count(p => !string.IsNullOrEmpty(p.U_RtgCode)) > 0)
                {
                    ((Matrix)form.Items.Item("Routings").Specific).Columns.Item(0).Cells.Item(1).Click(BoCellClickType.ct_Regular, 0);
                    ((Grid)form.Items.Item("OprGrd").Specific).Columns.Item("RowsHeader").Click(0, false, 0);

                }

                // Switches to OK mode unless the form is in view mode, so a record that has just
                // loaded is not shown as having unsaved changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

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

        #endregion
        /// <summary>
        /// Empties the OprGrdSR, RoutingsSR and OBOpGrdSR user data sources.
        /// </summary>
        internal void ClearSelection_UDF(Form frm)
        {



            frm.DataSources.UserDataSources.Item("OprGrdSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("RoutingsSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("OBOpGrdSR").Value = string.Empty;


        }

        /// <summary>
        /// Only forms of type DORBEFEN_OBOMTech are handled; every other form's data events are
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an ordinal, case-sensitive comparison, so a form type that differs
            // only in letter case is not handled. A null FormTypeEx would throw a
            // NullReferenceException.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OBOMTech");
        }
    }
}
