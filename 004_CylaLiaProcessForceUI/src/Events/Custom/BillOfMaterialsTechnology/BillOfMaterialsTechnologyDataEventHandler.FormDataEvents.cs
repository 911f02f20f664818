/*
 * Runs the add, update, delete and load data events of forms whose type is "DORBEFEN_OBOMTech",
 * using a bill of materials document object made by the factory. Before add and update, the form's
 * data tables and technical instructions are copied into its data sources, the document is loaded
 * from the form and checked, and the result decides through SetBubbleEvent whether the action goes
 * on. The matching after-events call AfterAdd, AfterUpdate or AfterDelete on the same object,
 * which the before-event stored in the shared udo field, so each before-event must run before its
 * after-event. Load events blank the form's data sources first, then refill the form and select
 * the first routing.
 */
using System;
using System.Linq;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology;
using CylaLia.Core.Connection;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyDataEventHandler : ApplicationDataEvent
    {
        #region MyRegion

        /// <summary>
        /// Does no setup; the udo field is assigned later, by OnFormDataAddBefore,
        /// OnFormDataUpdateBefore and OnFormDataDeleteBefore.
        /// </summary>
        public BillOfMaterialsTechnologyDataEventHandler()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Blanks three selection values. RefreshRoutingOperationsGrid reads "OprGrdSR" as the
        /// selected operation id and treats an empty value as -1.
        /// </summary>
        internal void ClearSelection_UDF(SAPbouiCOM.Form frm)
        {
            frm.DataSources.UserDataSources.Item("OprGrdSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("RoutingsSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("OBOpGrdSR").Value = string.Empty;
        }

        #region Data Events    

        /// <summary>
        /// Validates a new record before it is added. If LoadToFormBeforeAdd returns false or any
        /// step throws, the add is cancelled and the error text is shown. Freeze(false) is in the
        /// finally block so the form is never left frozen. The outer catch only rethrows, so a
        /// failure in getting the form goes to the caller and does not cancel the event.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;
            try
            {
                frm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    frm.Freeze(true);

                    // The new document replaces the udo field so that OnFormDataAddAfter calls
                    // AfterAdd on this same instance.
                    udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;

                    // Both copies must run before LoadFromForm so the document reads the current
                    // grid and instruction values, not the values left in the data sources.
                    BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(frm, true);
                    BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(frm);
                    
                    udo.LoadFromForm(frm);

                    if (!udo.LoadToFormBeforeAdd(frm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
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
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// AfterAdd gets ActionSuccess, and the form is reset whether or not the add succeeded. An
        /// error from AfterAdd is logged and shown but does not stop the reset.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;
            try
            {
                try
                {
                   udo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                // The form is looked up by FormUID here, while the update and delete handlers use
                // CurrentForm.
                frm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    frm.Freeze(true);
                    // Clears every data table's rows and every user data source by index, then
                    // empties nine combo boxes, so no values from the saved record remain for the
                    // next entry.
                    for (int i = 0; i < frm.DataSources.DataTables.Count; i++)
                    {
                        frm.DataSources.DataTables.Item(i).Rows.Clear();
                    }
                    for (int i = 0; i < frm.DataSources.UserDataSources.Count; i++)
                    {
                        frm.DataSources.UserDataSources.Item(i).Value = string.Empty;
                    }
                    UITools.ClearComboBox(frm.Items.Item("rtgOBCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                    UITools.ClearComboBox(frm.Items.Item("OBItmCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                    UITools.ClearComboBox(frm.Items.Item("OBPoprCbx").Specific as SAPbouiCOM.ComboBox, "0", "");

                    UITools.ClearComboBox(frm.Items.Item("operOPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                    UITools.ClearComboBox(frm.Items.Item("rtgOPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");

                    UITools.ClearComboBox(frm.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                    UITools.ClearComboBox(frm.Items.Item("resRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                    UITools.ClearComboBox(frm.Items.Item("rtgRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");

                    UITools.ClearComboBox(frm.Items.Item("rtgInCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Works like OnFormDataAddBefore, but passes false to SaveAllDataTablesToDbDataSource and
        /// true to LoadFromForm. It also sets WithoutComBoBox before LoadToFormBeforeUpdate decides
        /// whether the update may go on.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;
            try
            {
                frm = businessObjectInfo.CurrentForm;

                try
                {
                    frm.Freeze(true);
                    udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;

                    BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(frm, false);
                    BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(frm);

                    udo.LoadFromForm(frm, true);
                    (udo as BillOfMaterial).WithoutComBoBox = true;
                    // WithoutComBoBox stays true through the update; only the finally block of
                    // OnFormDataUpdateAfter sets it back to false.
                    if (!udo.LoadToFormBeforeUpdate(frm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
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
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Calls AfterUpdate on the udo from OnFormDataUpdateBefore, then writes the document back
        /// to the form with LoadToForm and sets the "Load" user data source to "6". Errors are
        /// logged and shown, not rethrown.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;
            try
            {
                frm = businessObjectInfo.CurrentForm;

                try
                {
                    frm.Freeze(true);
                   udo.AfterUpdate(businessObjectInfo.ActionSuccess);

                    udo.LoadToForm(frm);

                    // The try/catch checks whether the source exists. If Item throws because there
                    // is no "Load" source, the source is added as a short number of size 5 and
                    // then set.
                    try
                    {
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
                    // This runs in finally, so WithoutComBoBox is reset and the operations grid is
                    // refreshed even when AfterUpdate or LoadToForm failed.
                    this.RefreshRoutingOperationsGrid(frm, businessObjectInfo.CurrentForm.UniqueID);
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes the operations grid only when both "FolderDS" and "RoutingsDS" hold "1". The
        /// selected operation id comes from "OprGrdSR": for example, "12" gives
        /// SelectionChanged(12, -1, "OprGrd", formUniqueID), and an empty value gives an id of -1.
        /// A non-numeric value makes Convert.ToInt32 throw. The COM objects are released in
        /// finally, so they are freed on the early return and when an exception is thrown.
        /// </summary>
        private void RefreshRoutingOperationsGrid(SAPbouiCOM.Form form, string formUniqueID)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

            SAPbouiCOM.UserDataSource folderDS = userDataSources.Item("FolderDS");
            SAPbouiCOM.UserDataSource routingsDS = userDataSources.Item("RoutingsDS");
            SAPbouiCOM.UserDataSource operationSelectedSrc = userDataSources.Item("OprGrdSR");
            try
            {
                if (folderDS.Value != "1" || routingsDS.Value != "1")
                    return;

                int selectedOpId = Convert.ToInt32(((operationSelectedSrc == null) || string.IsNullOrEmpty(operationSelectedSrc.Value)) ? "-1" : operationSelectedSrc.Value);

                BillOfMaterialsTechnologyEventHandler.SelectionChanged(selectedOpId, -1, "OprGrd", formUniqueID);
            }
            finally
            {
                Memory.ReleaseComObject(operationSelectedSrc, routingsDS, folderDS, userDataSources, dataSource);
            }
        }

        /// <summary>
        /// Cancels the delete only when CanDelete returns false or loading throws; otherwise the
        /// bubble state is not set here. The document is created outside the inner try, so a
        /// factory failure is rethrown instead of cancelling the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;
            try
            {
                frm = businessObjectInfo.CurrentForm;

                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;

                try
                {
                    frm.Freeze(true);

                    udo.LoadFromForm(frm);

                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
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
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Uses the udo stored by OnFormDataDeleteBefore. Errors from AfterDelete are logged and
        /// shown but not rethrown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    udo.AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before a record is read into the form, so values from the previous record are
        /// cleared first. No Freeze is used here.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;
            try
            {
                frm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);

                // clear data tables
                for (int i = 0; i < frm.DataSources.DataTables.Count; i++)
                {
                    frm.DataSources.DataTables.Item(i).Rows.Clear();
                }

                // clear user data sources
                for (int i = 0; i < frm.DataSources.UserDataSources.Count; i++)
                {
                    frm.DataSources.UserDataSources.Item(i).Value = string.Empty;
                }

                // the property tabs' operation and resource lists are filled again when a routing of this record is chosen
                UITools.ClearComboBox(frm.Items.Item("operOPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(frm.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(frm.Items.Item("resRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Uses a local document, so the udo field shared by the add, update and delete pairs is
        /// not changed. When at least one routing has a non-empty U_RtgCode, it clicks the first
        /// matrix row (Matrix cells are 1-based) and the RowsHeader of grid row 0 to select the
        /// first routing and its first operation.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;
            try
            {
                frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.Freeze(true);

                    IBillOfMaterial oBom = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;

                    oBom.LoadFromForm(frm);
                    oBom.LoadToFormAfterLoad(frm);

                    // Select first Operation in Routings Header
                    if (oBom.Routings.Count(p => !string.IsNullOrEmpty(p.U_RtgCode)) > 0)
                    {
                        ((SAPbouiCOM.Matrix)frm.Items.Item("Routings").Specific).Columns.Item(0).Cells.Item(1).Click(SAPbouiCOM.BoCellClickType.ct_Regular, 0);
                        ((SAPbouiCOM.Grid)frm.Items.Item("OprGrd").Specific).Columns.Item("RowsHeader").Click(0, false, 0);
                    }

                    // The programmatic fill and clicks can change the form mode, so it is set back
                    // to OK unless the form is in view mode.
                    if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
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
            catch (Exception)
            {
                throw;
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals here is ordinal and case-sensitive, so a form type that differs only
            // in case is not handled.
            bool result;
            // The handler only processes events whose form type is "DORBEFEN_OBOMTech", the same type
            // named in the EnableEvent attribute.
            result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OBOMTech");
            return result;
        }

        #endregion

        #endregion
    }
}
