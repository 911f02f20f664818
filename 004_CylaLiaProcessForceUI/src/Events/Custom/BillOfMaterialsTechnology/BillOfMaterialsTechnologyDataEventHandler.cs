/*
 * Runs the data events (add, update, delete, load) of the bill of materials technology form,
 * identified as form type DORBEFEN_OBOMTech. Each Before handler for add, update and delete builds
 * a new bill of materials object from the form's contents and stores it in the udo field. It then
 * validates that object and cancels the event through SetBubbleEvent with the object's error
 * description or the exception message. The matching After handler calls AfterAdd, AfterUpdate or
 * AfterDelete on that same stored object, so the Before handler must have run first. The load,
 * add-after and update-after handlers reset or refresh the form's grids, data sources and combo
 * boxes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CylaLia.ProcessForce.Exceptions;
using CylaLia.ProcessForce.Checks;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.ProcessForce.CustomReports;
using CylaLia.ProcessForce.CustomReports.Components;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Events;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Data;
using CylaLia.Core.Menu;
using CylaLia.Core.Common;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Exceptions.Base;
using CylaLia.Core.Authorization;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.License;
using CylaLia.Core.Exceptions.Db;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.Evaluations;
using CylaLia.Core.UI.Description;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyDataEventHandler : ApplicationDataEvent
    {
        public BillOfMaterialsTechnologyDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Empties the three selection user data sources OprGrdSR, RoutingsSR and OBOpGrdSR. The
        /// catch rethrows with the original stack, so any exception from a lookup by name reaches
        /// the caller unchanged.
        /// </summary>
        internal void ClearSelection_UDF(SAPbouiCOM.Form frm)
        {
            try
            {
                frm.DataSources.UserDataSources.Item("OprGrdSR").Value = string.Empty;
                frm.DataSources.UserDataSources.Item("RoutingsSR").Value = string.Empty;
                frm.DataSources.UserDataSources.Item("OBOpGrdSR").Value = string.Empty;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The form stays frozen while it is read and is unfrozen in the finally block even when
        /// validation throws. Any exception cancels the add and shows its message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                frm.Freeze(true);
            // A new object is created on every add and kept in udo, so that OnFormDataAddAfter
            // works on the object that was validated here.
            udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
            // Grid contents and technical instructions are first written into the form's data
            // sources, so that LoadFromForm on the next lines sees the user's unsaved edits.
            // Passing true here, and false on the update path, is the only difference between the
            // two calls.
            BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(frm,true);
            BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(frm);
            ((UIUDOBean)udo).LoadFromForm(frm);
            // A false result from LoadToFormBeforeAdd cancels the add with the object's
            // ErrorDescription. A true result lets the add go ahead.
            if (!((UIUDOBean)udo).LoadToFormBeforeAdd(frm))
                SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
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
        /// An exception from AfterAdd is logged and shown on the status bar but does not stop the
        /// reset below. The form is then emptied for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)udo).AfterAdd(businessObjectInfo.ActionSuccess);

            }
            catch (Exception aa)
            {
                ExceptionHandler.RegisterError(aa.Message, true, aa);
                StatusBarTools.DisplayErrorMessage(aa.Message);
            }

            SAPbouiCOM.Form f = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                f.Freeze(true);
                // Every data table loses its rows and every user data source is set to an empty
                // string, regardless of name.
                for (int i = 0; i < f.DataSources.DataTables.Count; ++i)
                {
                    f.DataSources.DataTables.Item(i).Rows.Clear();
                }
                for (int i = 0; i < f.DataSources.UserDataSources.Count; ++i)
                {
                    f.DataSources.UserDataSources.Item(i).Value = string.Empty;
                }
                // Nine combo boxes are reset through ClearComboBox, each with the same two
                // arguments.
                UITools.ClearComboBox(f.Items.Item("rtgOBCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(f.Items.Item("OBItmCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(f.Items.Item("OBPoprCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(f.Items.Item("operOPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(f.Items.Item("rtgOPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(f.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(f.Items.Item("resRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(f.Items.Item("rtgRPCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
                UITools.ClearComboBox(f.Items.Item("rtgInCbx").Specific as SAPbouiCOM.ComboBox, "0", "");
            }
            finally
            {
                f.Freeze(false);
            }
        }

        /// <summary>
        /// This differs from the add path. The form comes from CurrentForm, the data tables are
        /// saved with false, LoadFromForm gets true, and WithoutComBoBox is switched on before
        /// validation.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(frm,false);
                BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(frm);
                ((UIUDOBean)udo).LoadFromForm(frm, true);
                ((BillOfMaterial)udo).WithoutComBoBox = true;
                if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(frm))
                    SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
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
        /// The object from OnFormDataUpdateBefore receives the result and writes itself back to the
        /// form. The Load source is then set to "6".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                ((UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)udo).LoadToForm(frm);
                // If Item("Load") throws, the source is assumed absent. It is created as a short
                // number of size 5 and then set.
                try
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = "6";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "6";
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and displayed instead of cancelling, because the update has
                // already happened.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                ((BillOfMaterial)udo).WithoutComBoBox = false;
                RefreshRoutingOperationsGrid(frm, businessObjectInfo.CurrentForm.UniqueID);
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Refreshes the operations grid selection only when both FolderDS and RoutingsDS hold "1".
        /// Otherwise it returns without any call.
        /// </summary>
        private void RefreshRoutingOperationsGrid(SAPbouiCOM.Form form, string formUniqueID)
        {
            SAPbouiCOM.DataSource dSources = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            SAPbouiCOM.UserDataSource folderDS = null;
            SAPbouiCOM.UserDataSource routingDS = null;
            SAPbouiCOM.UserDataSource selectedOperationUDS = null;

            dSources = form.DataSources;
            userDataSources = dSources.UserDataSources;
            folderDS = userDataSources.Item("FolderDS");
            routingDS = userDataSources.Item("RoutingsDS");
            selectedOperationUDS = userDataSources.Item("OprGrdSR");

            try
            {
                // Example: FolderDS "1" and RoutingsDS "0" returns at once. The finally block
                // still releases the COM objects.
                if (folderDS.Value != "1" || routingDS.Value != "1")
                {
                    return;
                }

                // The stored selected row is passed on as an integer, and an empty or null
                // OprGrdSR becomes -1. For example, OprGrdSR "3" gives SelectionChanged(3, -1,
                // "OprGrd", formUniqueID). A non-numeric value makes Convert.ToInt32 throw.
                BillOfMaterialsTechnologyEventHandler.SelectionChanged(Convert.ToInt32(string.IsNullOrEmpty(selectedOperationUDS?.Value) ? "-1" : selectedOperationUDS.Value), -1, "OprGrd", formUniqueID);
            }
            finally
            {
                // The five COM wrappers obtained above are released on every path, including the
                // early return.
                Memory.ReleaseComObject(
                    selectedOperationUDS,
                    routingDS,
                    folderDS,
                    userDataSources,
                    dSources
                    );
            }
        }

        /// <summary>
        /// The deletion is cancelled only when CanDelete returns false or an exception occurs. On
        /// success the bubble flag is not set here at all, unlike the add and update handlers.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            // The object is stored in udo for OnFormDataDeleteAfter to use.
            udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
            try
            {
                frm.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(frm);
                if (!((IUDOBean)udo).CanDelete())
                    SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Reports success or failure of the delete to the object created in
        /// OnFormDataDeleteBefore. Errors are only logged and shown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)udo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Wipes every data table and user data source before a record is loaded, so that values
        /// from the previous record cannot mix with the new one. This runs without freezing the
        /// form and without a try block.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            for (int i = 0; i < frm.DataSources.DataTables.Count; ++i)
            {
                frm.DataSources.DataTables.Item(i).Rows.Clear();
            }
            for (int i = 0; i < frm.DataSources.UserDataSources.Count; ++i)
            {
                frm.DataSources.UserDataSources.Item(i).Value = string.Empty;
            }
        }

        /// <summary>
        /// Builds a separate local object rather than using udo, so the object stored for a pending
        /// add, update or delete is not replaced by a load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                IBillOfMaterial incomBillOfMaterial = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                ((UIUDOBean)incomBillOfMaterial).LoadFromForm(frm);
                ((UIUDOBean)incomBillOfMaterial).LoadToFormAfterLoad(frm);

                // The routing grid is initialised only when at least one routing has a non-empty
                // U_RtgCode.
                if (incomBillOfMaterial.Routings.Count(p => !string.IsNullOrEmpty(p.U_RtgCode)) > 0)
                {
                    ((SAPbouiCOM.Matrix)frm.Items.Item("Routings").Specific).Columns.Item(0).Cells.Item(1).Click();
                    SAPbouiCOM.Grid OperationsGrid = (SAPbouiCOM.Grid)frm.Items.Item("OprGrd").Specific;


                    // U_BindPhantom can be edited only when CostingTools.IsPhantom reports the
                    // header item as a phantom. For any other item it is locked.
                    if (CylaLia.ProcessForce.API.Documents.Costing.CostingTools.IsPhantom(string.Empty,incomBillOfMaterial.U_ItemCode))
                    {
                        OperationsGrid.Columns.Item("U_BindPhantom").Editable = true;
                    }
                    else
                    {
                        OperationsGrid.Columns.Item("U_BindPhantom").Editable = false;
                    }
                    OperationsGrid.Columns.Item("RowsHeader").Click();
                }
                // A form in view mode stays read-only. Any other mode is set to OK mode, so the
                // freshly loaded record is not treated as modified.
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OBOMTech reach the data handlers above.
            return ((businessObjectInfo.FormTypeEx).Equals("DORBEFEN_OBOMTech"));
        }
    }
}
