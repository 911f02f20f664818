/*
 * Handles context-menu clicks on a bill-of-materials technology form, mainly adding, deleting and
 * opening rows of its routing, operation, resource and property grids. OnMenuClickAfter reads the
 * clicked menu UID; its prefix picks the action and its suffix carries a grid row number, or, for
 * the component report, a '|'-separated row and grid id. Most actions freeze the form and push
 * grid data tables into its DB data sources. They then load a bill-of-materials document with
 * LoadFromForm, edit one line collection, write it back with LoadToForm and refill the visible
 * grid from a filtered DB data source. Grid data tables, DB data sources and the user data sources
 * that remember selected rows are shared by every action, so saving comes before reading and stale
 * selections are cleared before rows shift. Every Freeze(true) is paired with Freeze(false) in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
   /// <summary>
   /// Context-menu handler for the form type named in EnableEvent, with the Log attribute applied.
   /// It keeps no fields of its own: every method works only on the form passed in with the menu
   /// event and on documents it creates for that one click.
   /// </summary>
   [Log()]
    [EnableEvent("DORBEFEN_OBOMTech")]
   internal class BillOfMaterialsTechnologyContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before the menu action is carried out. Only the one menu UID compared below is
        /// acted on here; every other menu passes through without any change to the form.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Add mode leaves the bill shown: its grid rows are kept in its data sources and the grids emptied,
            // so the add of the new bill copies none of them into its lines.
            if (menuEvent.MenuUID == "1282")
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(menuEvent.CurrentForm, true);
        }

        /// <summary>
        /// Dispatches on the clicked menu UID after the menu action. The first if/else-if chain
        /// handles generic matrix add and delete and the costed production process menu. The prefix
        /// checks that follow are separate if statements, so each is tested for every click,
        /// whichever branch of that chain ran. The prefixes are distinct, so in practice a UID
        /// reaches one prefix action.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only UDOException is caught here, and its message is shown as a short error in the
            // status bar. Any other exception leaves this method, although the finally blocks
            // below still unfreeze the form first.
            try
            {
                // GetContextMenuEventType classifies the event as an add, a delete or neither. Add
                // and delete both change a matrix row through MatrixContextMenuManager and then
                // dispose the context menu. The costed production process check is reached only
                // when the event is not an add.
                if ((MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add))
                {
                    // A new, empty bill-of-materials document is created for each click and handed
                    // to AddRow together with the menu event. No data is loaded into it here.
                    MatrixContextMenuManager.AddRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if( menuEvent.MenuUID.Equals("DORBEFEN_CostedProductionProcess"))
                {

                    // Opens the form registered under this UID through FormDispatcher. Nothing
                    // from the current form is passed to it.
                    FormDispatcher.Dispatch("DORBEFEN_CostedProductionProcess").LoadForm();
                    
                   
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // DeleteRow gets its own fresh document, as AddRow does above.
                    MatrixContextMenuManager.DeleteRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial);

                    // When the menu UID contains "Routings", the operations and
                    // operation-resources data tables are emptied, so those grids keep no rows
                    // that were shown before the delete.
                    if (menuEvent.MenuUID.Contains("Routings"))
                    {
                        SAPbouiCOM.Form form = menuEvent.CurrentForm;
                        form.DataSources.DataTables.Item("OprGrdDT").Rows.Clear();
                        form.DataSources.DataTables.Item("OprRscGrdDT").Rows.Clear();
                    }

                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                }

             
             
               
                        // The suffix after "_RtgOprRel" is a 1-based row of the routings matrix.
                        // The routing on that row is used to open the operation relation chart
                        // form.
                        if (menuEvent.MenuUID.StartsWith("_RtgOprRel"))
                        {
                            SAPbouiCOM.Form form = menuEvent.CurrentForm;
                            try
                            {
                                form.Freeze(true);
                                // Moving from OK mode to update mode makes the form treat itself
                                // as changed. The same step ends almost every action in this
                                // class.
                                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;

                                BillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
                                // Example: menu UID "_RtgOprRel3" gives editedRow 3.
                                int editedRow = Convert.ToInt32(menuEvent.MenuUID.Replace("_RtgOprRel", ""));
                                ((UIUDOBean)bom).LoadFromForm(form);
                                bom.Routings.SetCurrentLine(editedRow - 1);
                                string rtgCode = bom.Routings.U_RtgCode;
                                // A routing line without a routing code opens nothing. The method
                                // then only freezes and unfreezes the form, apart from the mode
                                // change above.
                                if (!string.IsNullOrEmpty(rtgCode))
                                {
                                    Form operationRelationPertForm = FormDispatcher.Dispatch("DORBEFEN_OpRlPrt").LoadForm();
                                    UserDataSources uds = operationRelationPertForm.DataSources.UserDataSources;
                                    // The chart form is set up from the document loaded from this
                                    // form and from the routing code of the clicked row.
                                    CylaLia.ProcessForce.UI.Forms.Custom.OperationRelationPert.OperationRelationPertForm.InitializePertChartOperations(operationRelationPertForm, bom, rtgCode);
                                }
                            }


                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                    
               
                    
                    // Deletes one routing line. As above, the suffix is a 1-based matrix row and
                    // editedRow - 1 is the document line removed.
                    if (menuEvent.MenuUID.StartsWith("_BMRtgDel"))
                    {
                        SAPbouiCOM.Form form = menuEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;

                          

                            CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.BillOfMaterial);

                            // Grid data tables are saved into the DB data sources before
                            // LoadFromForm. Without this, edits still held only in the grids would
                            // not be in the loaded document, and LoadToForm below would overwrite
                            // them.
                            BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, true);
                           ((CylaLia.ProcessForce.API.Documents.BillOfMaterials.IUIBillOfMaterial)bom).LoadFromForm(form);
                            int editedRow = Convert.ToInt32(menuEvent.MenuUID.Replace("_BMRtgDel", ""));
                            bom.Routings.DelRowAtPos(editedRow - 1);
                            // The three user data sources hold the indexes of selected rows in
                            // dependent grids. They are blanked because, once a routing line is
                            // removed, a stored index could point at a different routing's rows.
                            form.DataSources.UserDataSources.Item("OprGrdSR").Value = string.Empty;
                            form.DataSources.UserDataSources.Item("RoutingsSR").Value = string.Empty;
                            form.DataSources.UserDataSources.Item("OBOpGrdSR").Value = string.Empty;
                            ((CylaLia.ProcessForce.API.Documents.BillOfMaterials.IUIBillOfMaterial)bom).LoadToForm(form);

                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                    }

                    // Each prefix below hands the event to a private method that parses its own
                    // suffix. The _OBINProp and _OBOUTProp prefixes share In_OutOPropertyOpen and
                    // differ only in the direction passed.
                    if (menuEvent.MenuUID.StartsWith("_OperProp"))
                    {
                        PropertiesForOperationOpen(menuEvent);
                    }
                    if (menuEvent.MenuUID.StartsWith("_ResProp"))
                    {
                        ProperiesForResourceOpen(menuEvent);
                    }

                    if (menuEvent.MenuUID.StartsWith("_BMOperDel"))
                    {
                        DelRowOnOperationGrid(menuEvent);
                    }

                    if (menuEvent.MenuUID.StartsWith("_BMOperAdd"))
                    {

                        AddRowOnOperationGrid(menuEvent);

                    }


                    if (menuEvent.MenuUID.StartsWith("_BMResAdd"))
                    {
                        AddRowOnResourceGrid(menuEvent);
                    }
                    if (menuEvent.MenuUID.StartsWith("_BMResDel"))
                    {
                        DelRowOnResourceGrid(menuEvent);
                    }
                    if (menuEvent.MenuUID.StartsWith("_BMOperPrpAdd"))
                    {
                        AddRowOnOperationPropertiesGrid(menuEvent);
                    }
                    if (menuEvent.MenuUID.StartsWith("_BMOperPrpDel"))
                    {
                        DelRowOnOperationPropertiesGrid(menuEvent);
                    }
                    if (menuEvent.MenuUID.StartsWith("_BMResPrpAdd"))
                    {
                        AddRowOnResourcePropertiesGrid(menuEvent);
                    }
                    if (menuEvent.MenuUID.StartsWith("_BMResPrpDel"))
                    {
                        DelRowOnResourcePropertiesGrid(menuEvent);
                    }
                    // The suffix after "_BOMGrdSet" is a grid item UID, not a row number.
                    if (menuEvent.MenuUID.StartsWith("_BOMGrdSet"))
                    {
                        FormSettingsChange(menuEvent);
                    }
                    if (menuEvent.MenuUID.StartsWith("_OBINProp"))
                    {
                        In_OutOPropertyOpen(menuEvent, CylaLia.ProcessForce.API.Enumerators.ItemDirection.idInput);
                    }
                    // Opens the relation editor for one operation of the operations grid. The
                    // suffix is a grid row number, which is first mapped to a data table row and
                    // then to an operation line number.
                    if (menuEvent.MenuUID.StartsWith("_BOMPERReL"))
                    {
                        SAPbouiCOM.Form form = menuEvent.CurrentForm;
                        try
                        {

                        form.Freeze(true);
                        
                        IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;


                        // The selected routing is refreshed before the document is loaded, so the
                        // load below reads data sources that already reflect it.
                        BillOfMaterialsTechnologyEventHandler.RefreshSelectedRouting(form, true);
                        CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager.RoutingOperationRelationManager routingOperationRelationManager = new CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager.RoutingOperationRelationManager();

                        bom.LoadFromForm(menuEvent.CurrentForm, true);


                        // Example: "_BOMPERReL4" gives rowId "4" and rowIndex 4. If the suffix is
                        // not a number, int.TryParse sets rowIndex to 0, so the starting value of
                        // 1 does not remain.
                        string rowId = menuEvent.MenuUID.Replace("_BOMPERReL", "");

                        int rowIndex = 1;
                        int.TryParse(rowId, out rowIndex);

                        Grid grid = form.Items.Item("OprGrd").Specific as Grid;
                        // GetDataTableRowIndex turns the visible grid row into the row of its data
                        // table. The two can differ when the grid is grouped or collapsed, so
                        // U_LineNum and U_RtgCode are read from the data table row.
                        int dtRow = grid.GetDataTableRowIndex(rowIndex);

                        int selectedLineNumberInGrid = grid.DataTable.GetValue("U_LineNum", dtRow);
                        (bom as BillOfMaterial).SelectedRouting = grid.DataTable.GetValue("U_RtgCode", dtRow).Trim();

                        // SelectionChanged is told about the data table row, with -1 as the
                        // column, as if the row had been selected on the grid itself. This happens
                        // before the operation is looked up.
                        BillOfMaterialsTechnologyEventHandler.SelectionChanged(dtRow, -1, grid.Item.UniqueID, menuEvent.CurrentForm.UniqueID);


                        // The operation is matched by U_LineNum, not by position. If no operation
                        // has that line number, no relation form opens, and only the refresh and
                        // selection change above have taken effect.
                        var operation = bom.RoutingOperations.FirstOrDefault(p => p.U_LineNum == selectedLineNumberInGrid);
                        if (operation != null)
                        {
                            routingOperationRelationManager.Operation = operation;
                            routingOperationRelationManager.UDO = bom as UDOBean;
                            routingOperationRelationManager.RelationHolder = bom.RoutingsOperationRelation as CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IRoutingOperationRelationsHelper;

                            // The manager gets its operation, document and relation holder before
                            // the form is opened. ParentForm and U_FormUID are set after LoadForm,
                            // because U_FormUID needs the new form's UniqueID. Initialize runs
                            // last, once every field is in place.
                            SAPbouiCOM.Form singleFormInstance = FormDispatcher.Dispatch("DORBEFEN_MOR_OPR_REL").LoadForm();




                            routingOperationRelationManager.ParentForm = form.UniqueID;
                            routingOperationRelationManager.U_FormUID = singleFormInstance.UniqueID;


                            routingOperationRelationManager.Initialize(singleFormInstance);
                        }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    // This check has an else-if attached. The component report prefix is tested
                    // only when the UID does not start with "_OBOUTProp".
                    if (menuEvent.MenuUID.StartsWith("_OBOUTProp"))
                    {
                        In_OutOPropertyOpen(menuEvent, CylaLia.ProcessForce.API.Enumerators.ItemDirection.idOutput);
                    }
                    else if (menuEvent.MenuUID.StartsWith("_MOBindAOFCR"))
                    {
                        OpenAllOperationsForComponentReport(menuEvent);
                    }
                
            }
            catch (UDOException Ex)
            {
                ((SAPbouiCOM.IStatusBar)ConnectionHolder.Application.StatusBar).SetText(Ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
        /// <summary>
        /// Opens the "all operations for a component" report for one row of an operation-bind input
        /// or output grid. The grid id decides which column holds the component type and whether an
        /// operation code column exists. Only the four grid ids in the switch can open the report;
        /// any other id leaves dataTableIOType empty and nothing happens. Any exception, including
        /// a non-numeric rowId, is passed to ExceptionHandler.RegisterError instead of being
        /// thrown.
        /// </summary>
        private void OpenAllOperationsForComponentReport(SAPbouiCOM.Form form, string rowId, string gridId)
        {
            try
            {
                Items items = form.Items;
                SAPbouiCOM.Item item = items.Item(gridId);
                Grid grid = item.Specific;
               SAPbouiCOM.DataTable DataTable = grid.DataTable;
                try
                {
                    string dataTableIOType = "";
                    string dataTableIOOperCode = "";
                    // The input and output grids store the type in "ItemType" and have no
                    // operation code column. The selected-in and selected-out grids use
                    // "U_ItemType" and also carry "U_IOOprCode".
                    switch (gridId)
                    {
                        case "OBInptGrd":
                        case "OBOutGrd":
                            dataTableIOType = "ItemType";
                            break;
                        case "OBSelInGrd":
                        case "OBSelOutGr":
                            dataTableIOType = "U_ItemType";
                            dataTableIOOperCode = "U_IOOprCode";
                            break;
                    }
                    // The grid row from the menu UID is mapped to its data table row. A negative
                    // result opens nothing.
                    int row = grid.GetDataTableRowIndex((int)Convert.ToInt32(rowId));
                    if (!string.IsNullOrEmpty(dataTableIOType) && row >= 0)
                    {

                        int BaseLine = DataTable.GetValue("U_BaseLine", row);
                        string ItemType = DataTable.GetValue(dataTableIOType, row);
                        API.Enumerators.ManufacturingComponentType converted= API.Enumerators.ManufacturingComponentType.ResourceCapacity;
                        // The text type must convert to a ManufacturingComponentType, otherwise
                        // nothing opens. The initial ResourceCapacity value is always replaced,
                        // because an out argument is assigned by the callee.
                        if(API.Enumerators.ManufacturingComponentTypeConverter.Convert(ItemType,out converted))
                        {
                            
                            IBillOfMaterial billOfMaterial = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial);

                            billOfMaterial.LoadFromForm(form);

                            // The document is loaded from the form so the component's full
                            // quantity can be worked out from the type and the base line. A result
                            // of exactly zero stops the method with a status bar message, before
                            // any report form is opened.
                            decimal quantityForOneMOOperation = (decimal)billOfMaterial.GetFullQuantityOfMOComponent(ItemType, BaseLine);
                      if(quantityForOneMOOperation == decimal.Zero)
                            {
                                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_ComponentQuantityIsZero"),BoMessageTime.bmt_Short,false);

                                return;
                            }
                            string bomRouting = form.DataSources.UserDataSources.Item("OBRtgUDS").Value.Trim();
                            // ioOperCode stays -1 for the grids without an operation code column.
                            // The value is stored with the report, so -1 there means that no
                            // operation code came from the grid.
                            int ioOperCode = -1;
                            if (!string.IsNullOrEmpty(dataTableIOOperCode))
                            {
                                ioOperCode = DataTable.GetValue(dataTableIOOperCode, row);
                            }
                            // The report form is shared with the manufacturing order side. Setting
                            // "MOorBOM" to "BOM" records that this one is filled from a bill of
                            // materials.
                            Form billOfMaterialOperationReport = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();
                            billOfMaterialOperationReport.DataSources.UserDataSources.Item("MOorBOM").Value = "BOM";
                            ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(billOfMaterialOperationReport,billOfMaterial, converted,quantityForOneMOOperation, BaseLine,bomRouting);

                           
                            // These resources are keyed by the report form's UniqueID and record
                            // the parent form, the loaded document, the grid id, the data table
                            // row and the operation code. They let code handling the report form
                            // find where it was opened from.
                            FormDataHolder.SetResource(billOfMaterialOperationReport.UniqueID, "parentForm", form.UniqueID);
                            FormDataHolder.SetResource(billOfMaterialOperationReport.UniqueID, "BOM", billOfMaterial);
                            FormDataHolder.SetResource(billOfMaterialOperationReport.UniqueID, "gridId", gridId);
                            FormDataHolder.SetResource(billOfMaterialOperationReport.UniqueID, "editedRowGrid", row);
                            FormDataHolder.SetResource(billOfMaterialOperationReport.UniqueID, "ioOprCode", ioOperCode);
                        }
                    }
                }
                finally
                {
                    // Runs on both the normal path and the early return for a zero quantity. It
                    // releases the four COM objects taken from the form in this method.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[4] {  DataTable, grid, item, items });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// The menu UID has the form prefix|row|gridId. For example "_MOBindAOFCR|5|OBInptGrd"
        /// splits into three parts, giving row "5" and grid "OBInptGrd". A UID with fewer than
        /// three parts throws an IndexOutOfRangeException here, outside the error handling of the
        /// overload.
        /// </summary>
        private void OpenAllOperationsForComponentReport(PMenuEvent menuEvent)
        {

              var uidSplit = menuEvent.MenuUID.Split('|');

            string rowId = uidSplit[1];
            string gridId = uidSplit[2];
            OpenAllOperationsForComponentReport(menuEvent.CurrentForm, rowId, gridId);

        }

        /// <summary>
        /// Points the form's settings at the named grid and sets that grid's CollapseLevel to 1.
        /// There is no freeze or mode change here.
        /// </summary>
        private void FormSettingsChange(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            string gridname = menuEvent.MenuUID.Replace("_BOMGrdSet", "");
            form.Settings.MatrixUID = gridname;

            Grid grd;
            grd = form.Items.Item(gridname).Specific as Grid;

            grd.CollapseLevel = 1;
        }

        private void ProperiesForResourceOpen(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);

                UserDataSource rtgRsPrpDS = form.DataSources.UserDataSources.Item("RtgRsPrpDS");
                DataTable ResPropDT = form.DataSources.DataTables.Item("ResPropDT");
                UserDataSource operRTUID = form.DataSources.UserDataSources.Item("OprRsPrpDS");
                UserDataSource resRTUID = form.DataSources.UserDataSources.Item("RscRsPrpDS");
                ComboBox operRCombo = (form.Items.Item("operRPCbx").Specific as ComboBox);
                ComboBox resRCombo = (form.Items.Item("resRPCbx").Specific as ComboBox);
                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");
                Dictionary<string, string> filters = null;
                IBillOfMaterial bom = null;
                // The suffix is used as the OprRscGrdDT row index without any grid-to-data-table
                // mapping.
                int editedRow = Convert.ToInt32((menuEvent.MenuUID.Replace("_ResProp", "")));
                DataTable OprRscGrdDT = form.DataSources.DataTables.Item("OprRscGrdDT");
                string rtgCode = OprRscGrdDT.GetValue("U_RtgCode", editedRow);
                int rtgOprCode = OprRscGrdDT.GetValue("U_RtgOprCode", editedRow);
                int rtgOprRscCode = OprRscGrdDT.GetValue("U_RtgOprRscCode", editedRow);


                // Rows already in the properties grid belong to the previously shown resource;
                // they are saved to @DORBEFEN_BOM17 before clearing, otherwise their edits are lost.
                // The key columns are excluded and are not overwritten.
                if (ResPropDT.Rows.Count > 0)
                {
                    List<string> excludeStaticColumn = new List<string>() { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode", "U_RtOpRscCode" };
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(ResPropDT, dbDataSource, excludeStaticColumn, "");
                    ResPropDT.Rows.Clear();
                }
                // Both combo boxes are emptied before they are refilled from the document, so
                // options of a previously shown routing or operation are not kept.
                UITools.ClearComboBox(operRCombo, "0", "");
                UITools.ClearComboBox(resRCombo, "0", "");
                rtgRsPrpDS.Value = rtgCode;

                bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;
                bom.LoadFromForm(form);
                // Only operations of the clicked routing with a positive operation number are
                // offered. The value is the operation number and the description is the operation
                // code.
                for (int i = 0; i < bom.RoutingOperations.Count; i++)
                {
                    bom.RoutingOperations.SetCurrentLine(i);
                    if (bom.RoutingOperations.U_RtgCode == rtgCode && bom.RoutingOperations.U_RtgOprCode > 0)
                    {
                        operRCombo.ValidValues.Add(bom.RoutingOperations.U_RtgOprCode.ToString(), bom.RoutingOperations.U_OprCode); 
                    }
                }
                operRTUID.Value = rtgOprCode.ToString();

                // Resources are offered only when they have a resource code, belong to the same
                // routing and operation number, and have a positive resource number.
                for (int i = 0; i < bom.RoutingOperationResources.Count; i++)
                {
                    bom.RoutingOperationResources.SetCurrentLine(i);
                    if (!string.IsNullOrEmpty(bom.RoutingOperationResources.U_RscCode) && bom.RoutingOperationResources.U_RtgCode == rtgCode && bom.RoutingOperationResources.U_RtgOprCode == rtgOprCode && bom.RoutingOperationResources.U_RtgOprRscCode > 0)
                    {
                        resRCombo.ValidValues.Add(bom.RoutingOperationResources.U_RtgOprRscCode.ToString(), bom.RoutingOperationResources.U_RscCode);
                    }
                }
                // The user data sources are set after the combo boxes are filled, so each holds a
                // value that is among the options just added.
                resRTUID.Value = rtgOprRscCode.ToString();

                // The properties grid is rebuilt from @DORBEFEN_BOM17, filtered on routing, operation
                // and resource numbers.
                filters = new Dictionary<string, string>();
                filters.Add("U_RtgCode", rtgCode);
                filters.Add("U_RtgOprCode", rtgOprCode.ToString());
                filters.Add("U_RtOpRscCode", rtgOprRscCode.ToString());
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(ResPropDT, dbDataSource, filters, null);
                // PrpName is not stored in @DORBEFEN_BOM17. It is filled row by row by passing
                // each U_PrpCode to GetResourcePropertyName.
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(ResPropDT, "U_PrpCode", "PrpName", this.GetResourcePropertyName);
                
               ((IItem)form.Items.Item("RtTab3")).Click(BoCellClickType.ct_Regular);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Name lookup for resource property codes, passed as a delegate when filling PrpName. The
        /// first argument is always string.Empty.
        /// </summary>
        private string GetResourcePropertyName(string prpCode)
        {
            return ProcessForce.API.Tools.ItemUtils.Technology.GetResourcePropertyName(string.Empty, prpCode);

        }
        private void PropertiesForOperationOpen(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);

                DataTable OperPrpDT = form.DataSources.DataTables.Item("OperPrpDT");
                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");
               
                UserDataSource rtgOpPrpDS = form.DataSources.UserDataSources.Item("RtgOpPrpDS");
                UserDataSource oprOpPrpDs = form.DataSources.UserDataSources.Item("OprOpPrpDS");
                string rtgCode = "";
                IBillOfMaterial bom = null;
                int editedRow = Convert.ToInt32((menuEvent.MenuUID.Replace("_OperProp", "")));
                DataTable OprGrdDT = form.DataSources.DataTables.Item("OprGrdDT");

                // The routing code is trimmed here. It is then used for the combo box match and,
                // as TG, for the @DORBEFEN_BOM13 filter.
                string TG = OprGrdDT.GetValue("U_RtgCode", editedRow).ToString().Trim();


                int rtgOprCode = OprGrdDT.GetValue("U_RtgOprCode", editedRow);

                // Pending edits of the previously shown operation are saved to @DORBEFEN_BOM13 before
                // the grid is cleared.
                if (OperPrpDT.Rows.Count > 0)
                {
                    List<string> excludeStaticColumn = new List<string>() { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OperPrpDT, dbDataSource, excludeStaticColumn, "");
                    OperPrpDT.Rows.Clear();
                }
              

                ComboBox operComboBox = (form.Items.Item("operOPCbx").Specific as ComboBox);
                UITools.ClearComboBox(operComboBox, "0", "");
                // The bound value is reset to "0" while the combo box is refilled, and set to the
                // clicked operation number afterwards.
                if (oprOpPrpDs.Value != "0")
                {
                    oprOpPrpDs.Value = "0";
                }
                rtgOpPrpDS.Value = TG;
                rtgCode = rtgOpPrpDS.Value.Trim();

                

                bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                bom.LoadFromForm(form);

                for (int i = 0; i < bom.RoutingOperations.Count; i++)
                {
                    bom.RoutingOperations.SetCurrentLine(i);
                    if (bom.RoutingOperations.U_RtgCode == rtgCode && bom.RoutingOperations.U_RtgOprCode > 0)
                    {
                        operComboBox.ValidValues.Add(bom.RoutingOperations.U_RtgOprCode.ToString(), bom.RoutingOperations.U_OprCode);
                    }
                }
                oprOpPrpDs.Value = rtgOprCode.ToString();
                Dictionary<string, string> filters = new Dictionary<string, string>();
             
                


                // Unlike the add and delete paths for operation properties, this filter does not
                // include U_OprCode. The rows shown are picked by routing and operation number
                // only.
                filters.Add("U_RtgCode", TG);
                
                filters.Add("U_RtgOprCode",rtgOprCode.ToString());

                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(OperPrpDT, dbDataSource, filters, null);
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(OperPrpDT, "U_PrpCode", "PrpName", this.GetOperationPropertyName);
                ((IItem)form.Items.Item("RtTab2")).Click(BoCellClickType.ct_Regular);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE; 
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Name lookup for operation property codes, used to fill PrpName in the operation
        /// properties grid.
        /// </summary>
        private string GetOperationPropertyName(string prp)
        {
            return ProcessForce.API.Tools.ItemUtils.Technology.GetOperationPropertyName(string.Empty, prp);
        }
        /// <summary>
        /// Moves to the operation-bind detail tab and preselects, in three combo boxes, the
        /// operation, the direction and the item of one row in the selected input or output grid.
        /// Direction decides both the menu prefix removed and the data table read: idInput uses
        /// "_OBINProp" and "OBSelIN", anything else uses "_OBOUTProp" and "OBSelOut".
        /// </summary>
        private void In_OutOPropertyOpen(PMenuEvent menuEvent, CylaLia.ProcessForce.API.Enumerators.ItemDirection Direction)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                // The operation-bind tables are saved before the form is frozen or any value is
                // read. Changing the combo selections below can then start from data that already
                // holds the grids' edits.
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SaveOperationBindDataTablesToDbDataSource(form, false);
                form.Freeze(true);
                // Example: "_OBOUTProp2" with idOutput gives editedRow 2. That index is used
                // directly on OBSelOut.
                int editedRow = Convert.ToInt32((menuEvent.MenuUID.Replace(Direction == CylaLia.ProcessForce.API.Enumerators.ItemDirection.idInput ? "_OBINProp" : "_OBOUTProp", "")));
                DataTable dt_InOut = form.DataSources.DataTables.Item(Direction == CylaLia.ProcessForce.API.Enumerators.ItemDirection.idInput ? "OBSelIN" : "OBSelOut");
                string rtgCode = dt_InOut.GetValue("U_RtgCode", editedRow).Trim();
                int ioOprCode = dt_InOut.GetValue("U_IOOprCode", editedRow);
                int rtgOprCode = dt_InOut.GetValue("U_RtgOprCode", editedRow);
                

                ((IItem)form.Items.Item("OBTab2")).Click(BoCellClickType.ct_Regular);
                ((IComboBox)(form.Items.Item("OBPoprCbx").Specific as ComboBox)).Select(rtgOprCode.ToString(), BoSearchKey.psk_ByValue);

                ((IComboBox)(form.Items.Item("OBDirCbx").Specific as ComboBox)).Select( Direction == CylaLia.ProcessForce.API.Enumerators.ItemDirection.idInput ? "I" : "O", BoSearchKey.psk_ByValue);

                ((IComboBox)(form.Items.Item("OBItmCbx").Specific as ComboBox)).Select(ioOprCode.ToString(), BoSearchKey.psk_ByValue);
            
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Inserts a new operation property line next to the clicked one and refreshes the
        /// operation properties grid. The clicked row is identified by routing, operation number,
        /// property code and operation code. If no document line matches all four, nothing is
        /// inserted, but the grid is still rebuilt.
        /// </summary>
        private void AddRowOnOperationPropertiesGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                // All grids are saved into the DB data sources first, so the document loaded below
                // already contains the properties grid's current edits.
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);

                int editedRow = int.Parse(menuEvent.MenuUID.Replace("_BMOperPrpAdd", ""));
                IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                bom.LoadFromForm(form);

                DataTable OperPrpDT = form.DataSources.DataTables.Item("OperPrpDT");
                // The four key values must be read before OperPrpDT is cleared, because the row
                // they come from is removed by the clear.
                string rtgCode = OperPrpDT.GetValue("U_RtgCode", editedRow);
                int rtgOprCode = OperPrpDT.GetValue("U_RtgOprCode", editedRow);
                string prpCode = OperPrpDT.GetValue("U_PrpCode", editedRow);
                string oprCode = OperPrpDT.GetValue("U_OprCode", editedRow);

                OperPrpDT.Rows.Clear();

                for (int i = 0; i < bom.RoutingOperationProperties.Count; i++)
                {
                    bom.RoutingOperationProperties.SetCurrentLine(i);
                    if (bom.RoutingOperationProperties.U_RtgCode == rtgCode && bom.RoutingOperationProperties.U_RtgOprCode == rtgOprCode && bom.RoutingOperationProperties.U_PrpCode == prpCode && bom.RoutingOperationProperties.U_OprCode == oprCode)
                    {
                        // The new line is inserted at the matched position. The routing, operation
                        // number and operation code of the clicked row are then assigned through
                        // the collection's current-line properties. The property code is left
                        // unset.
                        bom.RoutingOperationProperties.AddRowAtPos(i);
                        bom.RoutingOperationProperties.U_RtgCode = rtgCode;
                        bom.RoutingOperationProperties.U_RtgOprCode = rtgOprCode;
                        bom.RoutingOperationProperties.U_OprCode = oprCode;
                        break;
                    }

                }
                // LoadToForm writes the changed document back to the form's data sources. The grid
                // is then refilled from @DORBEFEN_BOM13 on routing, operation code and operation
                // number, so it lists the new line with its siblings.
                bom.LoadToForm(form);

                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");
                Dictionary<string, string> filters = new Dictionary<string, string>();
                filters.Add("U_RtgCode", rtgCode);
                filters.Add("U_OprCode", oprCode);
                filters.Add("U_RtgOprCode", rtgOprCode.ToString());
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(OperPrpDT, dbDataSource,filters, null);
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(OperPrpDT, "U_PrpCode", "PrpName", this.GetOperationPropertyName);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }

        }
        /// <summary>
        /// Removes the first operation property line matching the clicked row's four keys and
        /// refreshes the operation properties grid. If no line matches, nothing is removed, but the
        /// grid is still cleared and rebuilt.
        /// </summary>
        private void DelRowOnOperationPropertiesGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);

                int editedRow = int.Parse(menuEvent.MenuUID.Replace("_BMOperPrpDel", ""));
                IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                bom.LoadFromForm(form);

                DataTable OperPrpDT = form.DataSources.DataTables.Item("OperPrpDT");
                string rtgCode = OperPrpDT.GetValue("U_RtgCode", editedRow);
                int rtgOprCode = OperPrpDT.GetValue("U_RtgOprCode", editedRow);
                string prpCode = OperPrpDT.GetValue("U_PrpCode", editedRow);
                string oprCode = OperPrpDT.GetValue("U_OprCode", editedRow);

                OperPrpDT.Rows.Clear();

                for (int i = 0; i < bom.RoutingOperationProperties.Count; i++)
                {
                    bom.RoutingOperationProperties.SetCurrentLine(i);
                    if (bom.RoutingOperationProperties.U_RtgCode == rtgCode && bom.RoutingOperationProperties.U_RtgOprCode == rtgOprCode && bom.RoutingOperationProperties.U_PrpCode == prpCode && bom.RoutingOperationProperties.U_OprCode == oprCode)
                    {
                        // Only the first match is deleted, because of the break. Duplicate lines
                        // with identical keys need one delete each.
                        bom.RoutingOperationProperties.DelRowAtPos(i);
                        break;
                    }

                }
                ((IUIBillOfMaterial)bom).LoadToFormWithourRefreshingComboBoxes(form);

                // The refill uses the same three filters as the add path. The grid therefore shows
                // the remaining properties of the same operation.
                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");
                Dictionary<string, string> filters = new Dictionary<string, string>();
                filters.Add("U_RtgCode", rtgCode);
                filters.Add("U_OprCode", oprCode);
                filters.Add("U_RtgOprCode", rtgOprCode.ToString());
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(OperPrpDT, dbDataSource, filters, null);
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(OperPrpDT, "U_PrpCode", "PrpName", this.GetOperationPropertyName);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }

        }
        private void AddRowOnResourcePropertiesGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);
                int editedRow = int.Parse(menuEvent.MenuUID.Replace("_BMResPrpAdd", ""));
                IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                bom.LoadFromForm(form);

                DataTable ResPropDT = form.DataSources.DataTables.Item("ResPropDT");
                string rtgCode = ResPropDT.GetValue("U_RtgCode", editedRow);
                int rtgOprCode = ResPropDT.GetValue("U_RtgOprCode", editedRow);
                int rtOpRscCode = ResPropDT.GetValue("U_RtOpRscCode", editedRow);
                string prpCode = ResPropDT.GetValue("U_PrpCode", editedRow);
                string oprCode = ResPropDT.GetValue("U_OprCode", editedRow);

                // If no line matches, no line is added. The grid is still cleared and refilled
                // from @DORBEFEN_BOM17.
                for (int i = 0; i < bom.RoutingsOperationResourceProperties.Count; i++)
                {
                    bom.RoutingsOperationResourceProperties.SetCurrentLine(i);
                    if (bom.RoutingsOperationResourceProperties.U_RtgCode == rtgCode && 
                        bom.RoutingsOperationResourceProperties.U_RtgOprCode == rtgOprCode && 
                        bom.RoutingsOperationResourceProperties.U_PrpCode == prpCode && 
                        bom.RoutingsOperationResourceProperties.U_RtOpRscCode == rtOpRscCode)
                    {
                        // Apart from the routing and operation numbers, the new line gets the
                        // clicked row's resource number and operation code. The property code is
                        // left empty.
                        bom.RoutingsOperationResourceProperties.AddRowAtPos(i);
                        bom.RoutingsOperationResourceProperties.U_RtgCode = rtgCode;
                        bom.RoutingsOperationResourceProperties.U_RtgOprCode = rtgOprCode;
                        bom.RoutingsOperationResourceProperties.U_RtOpRscCode = rtOpRscCode;
                        bom.RoutingsOperationResourceProperties.U_OprCode = oprCode;
                        break;
                    }

                }
                bom.LoadToForm(form);

                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");
                Dictionary<string, string> filters = new Dictionary<string, string>();
                filters.Add("U_RtgCode", rtgCode);
                filters.Add("U_OprCode", oprCode);
                filters.Add("U_RtgOprCode", rtgOprCode.ToString());
                filters.Add("U_RtOpRscCode", rtOpRscCode.ToString());
                // ResPropDT is cleared only after LoadToForm, just before the refill. The keys
                // were read from it earlier.
                ResPropDT.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(ResPropDT, dbDataSource,filters, null);
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(ResPropDT, "U_PrpCode", "PrpName", this.GetResourcePropertyName);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        private void DelRowOnResourcePropertiesGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);
                int editedRow = int.Parse(menuEvent.MenuUID.Replace("_BMResPrpDel", ""));
                IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                bom.LoadFromForm(form);

                DataTable ResPropDT = form.DataSources.DataTables.Item("ResPropDT");
                string rtgCode = ResPropDT.GetValue("U_RtgCode", editedRow);
                int rtgOprCode = ResPropDT.GetValue("U_RtgOprCode", editedRow);
                int rtOpRscCode = ResPropDT.GetValue("U_RtOpRscCode", editedRow);
                string prpCode = ResPropDT.GetValue("U_PrpCode", editedRow);
                string oprCode = ResPropDT.GetValue("U_OprCode", editedRow);


                for (int i = 0; i < bom.RoutingsOperationResourceProperties.Count; i++)
                {
                    bom.RoutingsOperationResourceProperties.SetCurrentLine(i);
                    if (bom.RoutingsOperationResourceProperties.U_RtgCode == rtgCode && bom.RoutingsOperationResourceProperties.U_RtgOprCode == rtgOprCode && bom.RoutingsOperationResourceProperties.U_PrpCode == prpCode && bom.RoutingsOperationResourceProperties.U_RtOpRscCode == rtOpRscCode)
                    {
                        // Only the first matching line is deleted, because the loop stops at the
                        // first match.
                        bom.RoutingsOperationResourceProperties.DelRowAtPos(i);
                        break;
                    }

                }
                ((IUIBillOfMaterial)bom).LoadToFormWithourRefreshingComboBoxes(form);

                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");
                Dictionary<string, string> filters = new Dictionary<string, string>();
                filters.Add("U_RtgCode", rtgCode);
                filters.Add("U_OprCode", oprCode);
                filters.Add("U_RtgOprCode", rtgOprCode.ToString());
                filters.Add("U_RtOpRscCode", rtOpRscCode.ToString());
                ResPropDT.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(ResPropDT, dbDataSource, filters, null);
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(ResPropDT, "U_PrpCode", "PrpName", this.GetResourcePropertyName);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }

        }
        private void AddRowOnResourceGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);
                // The save runs before the two clears and the document load. Edits in the property
                // grids therefore reach the data sources before their selections are dropped.
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.ClearSelectionOnOperPropertiesTab(form,false);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.ClearSelectionOnResourceProperties(form, false);

                int editedRow = int.Parse(menuEvent.MenuUID.Replace("_BMResAdd", ""));
                IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                bom.LoadFromForm(form);

                DataTable OprRscGrdDT = form.DataSources.DataTables.Item("OprRscGrdDT");
                string rtgCode = OprRscGrdDT.GetValue("U_RtgCode", editedRow);
                string oprCode = OprRscGrdDT.GetValue("U_OprCode", editedRow);
                int rtgOprCode = OprRscGrdDT.GetValue("U_RtgOprCode", editedRow);
                int rtgOprRscCode = OprRscGrdDT.GetValue("U_RtgOprRscCode", editedRow);

                // newItemPosition starts at 0. If no resource line matches all four keys, the new
                // line is inserted at the start of the collection.
                int newItemPosition = 0;
                for (int i = 0; i < bom.RoutingOperationResources.Count; i++)
                {
                    bom.RoutingOperationResources.SetCurrentLine(i);
                    if (bom.RoutingOperationResources.U_RtgCode == rtgCode && bom.RoutingOperationResources.U_RtgOprCode == rtgOprCode && bom.RoutingOperationResources.U_RtgOprRscCode == rtgOprRscCode && bom.RoutingOperationResources.U_OprCode == oprCode)
                    {
                        newItemPosition = i;
                        break;
                    }
                }

                bom.RoutingOperationResources.AddRowAtPos(newItemPosition);


                // The new line takes the operation code, routing and operation number of the
                // clicked row. Its resource number is not set here.
                bom.RoutingOperationResources.U_OprCode = oprCode;
                bom.RoutingOperationResources.U_RtgCode = rtgCode;
                bom.RoutingOperationResources.U_RtgOprCode = rtgOprCode;
                bom.LoadToForm(form);

                // The filter has no resource number, so the refilled grid lists every resource of
                // the same routing and operation, including the new one.
                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                Dictionary<string, string> filters = new Dictionary<string, string>();
                filters.Add("U_RtgCode", rtgCode);
                filters.Add("U_OprCode", oprCode);
                filters.Add("U_RtgOprCode", rtgOprCode.ToString());
                // The grid is refilled with the resources of this operation only, read from
                // @DORBEFEN_BOM16.
                OprRscGrdDT.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(OprRscGrdDT, dbDataSource, filters, null);
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(OprRscGrdDT, "U_RscCode", "RresourceName", this.GetResourceName);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }

        }
        /// <summary>
        /// Deletes the first resource line matching the clicked row's routing, operation number,
        /// resource number and operation code. The operation resources grid is then refilled for
        /// the same operation. The property selections are cleared first, for the same reason as in
        /// AddRowOnResourceGrid.
        /// </summary>
        private void DelRowOnResourceGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);

                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.ClearSelectionOnOperPropertiesTab(form, false);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.ClearSelectionOnResourceProperties(form, false);

                int editedRow = int.Parse(menuEvent.MenuUID.Replace("_BMResDel", ""));
                IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                bom.LoadFromForm(form);

                DataTable OprRscGrdDT = form.DataSources.DataTables.Item("OprRscGrdDT");
                string rtgCode = OprRscGrdDT.GetValue("U_RtgCode", editedRow);
                string oprCode = OprRscGrdDT.GetValue("U_OprCode", editedRow);
                int rtgOprCode = OprRscGrdDT.GetValue("U_RtgOprCode", editedRow);
                int rtgOprRscCode = OprRscGrdDT.GetValue("U_RtgOprRscCode", editedRow);

                for (int i = 0; i < bom.RoutingOperationResources.Count; i++)
                {
                    bom.RoutingOperationResources.SetCurrentLine(i);
                    if (bom.RoutingOperationResources.U_RtgCode == rtgCode && bom.RoutingOperationResources.U_RtgOprCode == rtgOprCode && bom.RoutingOperationResources.U_RtgOprRscCode == rtgOprRscCode && bom.RoutingOperationResources.U_OprCode == oprCode)
                    {
                        bom.RoutingOperationResources.DelRowAtPos(i);
                        break;
                    }

                }
                // Here OprRscGrdDT is cleared before LoadToForm, while the add path clears it
                // after. In both, the refill comes after LoadToForm.
                OprRscGrdDT.Rows.Clear();
                bom.LoadToForm(form);

                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                Dictionary<string, string> filters = new Dictionary<string, string>();
                filters.Add("U_RtgCode", rtgCode);
                filters.Add("U_OprCode", oprCode);
                filters.Add("U_RtgOprCode", rtgOprCode.ToString());

                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(OprRscGrdDT, dbDataSource, filters, null);
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(OprRscGrdDT, "U_RscCode", "RresourceName", this.GetResourceName);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Name lookup for resource codes, used to fill the RresourceName column of the operation
        /// resources grid.
        /// </summary>
        private string GetResourceName(string rscCode)
        {
            return ProcessForce.API.Tools.ItemUtils.Technology.GetResourceName(string.Empty,rscCode);
        }


        /// <summary>
        /// Inserts a new operation line before the clicked one in its routing, matching on routing
        /// code and operation number. The new line gets only the routing code. If nothing matches,
        /// no line is added, but the document is still written back and the routing refreshed.
        /// </summary>
        private void AddRowOnOperationGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.ClearSelectionOnOperPropertiesTab(form, false);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.ClearSelectionOnResourceProperties(form, false);
                int editedRow = int.Parse(menuEvent.MenuUID.Replace("_BMOperAdd", ""));
                IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                   CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                bom.LoadFromForm(form);

                DataTable OprGrdDT = form.DataSources.DataTables.Item("OprGrdDT");
                UserDataSource oprGrdSR = form.DataSources.UserDataSources.Item("OprGrdSR");
                // When the clicked row is the selected operation, its resource rows are saved to
                // @DORBEFEN_BOM16 and the selection is dropped. Otherwise the resource grid would
                // keep showing, and later save, resources under a shifted row.
                if (oprGrdSR.Value == editedRow.ToString())
                {
                    (form.Items.Item("OprGrd").Specific as Grid).Rows.SelectedRows.Clear();
                    oprGrdSR.Value = "-1";
                   List<string> excludeStaticColumn = new List<string>() { "U_RtgCode", "U_OprCode", "U_RscCode", "U_RtgOprCode", "U_RtgOprRscCode" };
                  DBDataSource  dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                   DataTable OprRscGrdDT = form.DataSources.DataTables.Item("OprRscGrdDT");
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprRscGrdDT, dbDataSource, excludeStaticColumn, "");
                    OprRscGrdDT.Rows.Clear(); 
                }
                // The key values are read after the selection handling above. That step clears
                // only OprRscGrdDT and the selection, not OprGrdDT, so the clicked row is still
                // present.
                string rtgCode = OprGrdDT.GetValue("U_RtgCode", editedRow);
                int rtgOprCode = OprGrdDT.GetValue("U_RtgOprCode", editedRow);
                string oprCode = OprGrdDT.GetValue("U_OprCode", editedRow);

                
                for(int i = 0;i<bom.RoutingOperations.Count;i++)
                {
                    bom.RoutingOperations.SetCurrentLine(i);
                    if(bom.RoutingOperations.U_RtgCode == rtgCode && bom.RoutingOperations.U_RtgOprCode == rtgOprCode)
                    {
                        // Inserting at position i places the new operation where the clicked one
                        // was, ahead of it.
                        bom.RoutingOperations.AddRowAtPos(i);

                        bom.RoutingOperations.U_RtgCode = rtgCode;
                        break;
                    }
                }


               
                // The document is written back first. RefreshSelectedRouting then runs on the
                // updated data sources, so the operations grid is rebuilt with the inserted line.
                bom.LoadToForm(form);
                BillOfMaterialsTechnologyEventHandler.RefreshSelectedRouting(form, false);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Deletes the clicked operation and every input/output line bound to it. If the operation
        /// is the selected one, its resource rows are saved and the selection is dropped first. The
        /// document is written back only when an operation line was actually removed.
        /// </summary>
        private void DelRowOnOperationGrid(PMenuEvent menuEvent)
        {
            
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form, false);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.ClearSelectionOnOperPropertiesTab(form, false);
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.ClearSelectionOnResourceProperties(form, false);

                int editedRow = int.Parse(menuEvent.MenuUID.Replace("_BMOperDel", ""));
                IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.BillOfMaterial) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                // This load passes true as the second argument, as the _BOMPERReL path does. The
                // other row methods call LoadFromForm without it.
                bom.LoadFromForm(form, true);
                DataTable OprGrdDT = form.DataSources.DataTables.Item("OprGrdDT");
                UserDataSource oprGrdSR = form.DataSources.UserDataSources.Item("OprGrdSR");
                // OprGrdSR holds the selected operation row as text, for example "3". When it
                // equals the clicked row, the resource grid is saved and cleared before that
                // operation disappears.
                if (oprGrdSR.Value == editedRow.ToString())
                {
                    (form.Items.Item("OprGrd").Specific as Grid).Rows.SelectedRows.Clear();
                    oprGrdSR.Value = "-1";
                    List<string> excludeStaticColumn = new List<string>() { "U_RtgCode", "U_OprCode", "U_RscCode", "U_RtgOprCode", "U_RtgOprRscCode" };
                    DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                    DataTable OprRscGrdDT = form.DataSources.DataTables.Item("OprRscGrdDT");
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprRscGrdDT, dbDataSource, excludeStaticColumn, "");
                    OprRscGrdDT.Rows.Clear();
                }
                string rtgCode = OprGrdDT.GetValue("U_RtgCode", editedRow);
                int rtgOprCode = OprGrdDT.GetValue("U_RtgOprCode", editedRow);
                string oprCode = OprGrdDT.GetValue("U_OprCode", editedRow);
                // A row without an operation code deletes nothing and returns at once. In that
                // case the routing refresh and the mode change at the end are skipped, although
                // the saves and selection clears above have already run.
                if(string.IsNullOrEmpty(oprCode))
                {
                    return;
                }
                bool changesWereMade = false;
                for (int i = 0; i < bom.RoutingOperations.Count; i++)
                {
                    bom.RoutingOperations.SetCurrentLine(i);
                    if (bom.RoutingOperations.U_RtgCode == rtgCode && bom.RoutingOperations.U_RtgOprCode == rtgOprCode)
                    {
                       List<int> rows = new List<int>();


                        // Input/output lines are matched on routing, operation code and operation
                        // number. Their positions are collected first and deleted after the scan,
                        // so no deletion shifts a position the scan has yet to visit.
                        for (int ic = 0; ic < bom.RoutingsOperationInputOutput.Count; ic++)
                        {
                            bom.RoutingsOperationInputOutput.SetCurrentLine(ic);
                            if (bom.RoutingsOperationInputOutput.U_RtgCode == rtgCode && bom.RoutingsOperationInputOutput.U_OprCode == oprCode && bom.RoutingsOperationInputOutput.U_RtgOprCode == rtgOprCode)
                            {
                                rows.Add(ic);

                            }

                        }
                        // Deleting from the highest index down keeps the lower indexes valid. For
                        // example, rows [2, 5, 7] are deleted in the order 7, 5, 2, so removing 7
                        // does not move 5 or 2.
                        rows.Reverse();
                        for (int ri = 0; ri < rows.Count; ri++)
                        {
                            bom.RoutingsOperationInputOutput.DelRowAtPos(rows[ri]);

                        }
                        // Both selected input and output tables are emptied whatever they showed,
                        // so neither keeps rows of the deleted operation.
                        DataTable dt_InOut = form.DataSources.DataTables.Item("OBSelIN");
                        DataTable dtdt_InOut = form.DataSources.DataTables.Item("OBSelOut");
                        dt_InOut.Rows.Clear();
                        dtdt_InOut.Rows.Clear();
                        // The operation line is removed after its input/output lines. The break
                        // stops the scan, so at most one operation line is deleted per click.
                        bom.RoutingOperations.DelRowAtPos(i);
                        changesWereMade = true;
                        break;
                    }
                }
                // When no operation line matched, the document is not written back. The refresh
                // below still runs on the saved data sources.
                if(changesWereMade)
                    bom.LoadToForm(form);
               
                CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.RefreshSelectedRouting(form, false);
                if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);

            }
        }
    }
}
