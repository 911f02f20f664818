/*
 * Handles the ChooseFromList "after" event on the bill of materials technology form, copying the
 * values picked in a selection list into the form's grids and data tables. The form is frozen
 * while it works and unfrozen in a finally block. A form in OK mode is first switched to update
 * mode. The list's UID then picks a branch. The word-code branches load the whole bill of
 * materials document from the form, change one property line, and load the document back into the
 * form. The other branches either write one value into a grid data table row or hand off to helper
 * methods such as RoutingCFL, CFLOperations and CFLResource.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    using System;
    using System.Linq;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Documents.DataModel;
    using CylaLia.ProcessForce.DataModel;
    using CylaLia.ProcessForce.UI.Modals;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the user confirms a choice in a ChooseFromList. cflEvent.Row is the grid row
        /// that opened the list, and only the first selected object (index 0) is ever read. When
        /// nothing was selected the method returns without touching the form mode, but the finally
        /// block still unfreezes the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Freezing inside the try means every exit path reaches Freeze(false), including
                // the early return and any exception thrown while filling grids.
                form.Freeze(true);
                var cflEvent = itemEvent.CFL_Event;
                var selectedObjects = cflEvent.SelectedObjects;
                if (selectedObjects == null) return;

                // Marks the form as changed so the picked value can be saved. Add mode and find
                // mode are left as they are, because only OK mode is switched.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;

                // Each case name is a ChooseFromList UID defined on the form. A UID not listed
                // here does nothing beyond the mode change above.
                switch (cflEvent.ChooseFromListUID)
                {
                    // Resource property word code: the grid and the document must agree. The
                    // chosen code is written to the matching RoutingsOperationResourceProperties
                    // entry and to the ResPropDT grid row, and then the document is pushed back
                    // into the form.
                    case "RscPrpCflWordCode":
                        {
                            // Builds an empty bill of materials document. The next line fills it
                            // from the form's current state, so edits not yet saved are kept.
                            var billOfMaterial = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                            billOfMaterial.LoadFromForm(form);
                            string wordCode = selectedObjects.GetValue("U_WordCode", 0).ToString();
                            string wordName = selectedObjects.GetValue("U_WordName", 0).ToString();
                            var dataTable = form.DataSources.DataTables.Item("ResPropDT");
                            // The property is matched by the grid row's U_LineNum, not by the row
                            // index. For example, if grid row 2 holds U_LineNum 5, the property
                            // with U_LineNum 5 is updated.
                            int lineNumForInsert = dataTable.GetValue("U_LineNum", cflEvent.Row);
                            var property = billOfMaterial.RoutingsOperationResourceProperties.FirstOrDefault(p => p.U_LineNum == lineNumForInsert);
                            // If no property has that line number, only the grid row receives the
                            // new code and name, and the document keeps its old values.
                            if (property != null)
                                property.U_WordCode = wordCode;
                            dataTable.SetValue("U_WordCode", cflEvent.Row, wordCode);
                            dataTable.SetValue("WordName", cflEvent.Row, wordName);
                            (billOfMaterial as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);
                            // Repeats the mode change after the document has been reloaded into
                            // the form, while keeping a new record in add mode.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        }
                    // Same steps as the resource property branch, but for operation properties,
                    // the OperPrpDT grid and the RoutingOperationProperties collection.
                    case "OprPrpCflWordCode":
                        {
                            var billOfMaterial = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                            billOfMaterial.LoadFromForm(form);
                            string wordCode = selectedObjects.GetValue("U_WordCode", 0).ToString();
                            string wordName = selectedObjects.GetValue("U_WordName", 0).ToString();
                            var dataTable = form.DataSources.DataTables.Item("OperPrpDT");
                            int lineNumForInsert = dataTable.GetValue("U_LineNum", cflEvent.Row);
                            var property = billOfMaterial.RoutingOperationProperties.FirstOrDefault(p => p.U_LineNum == lineNumForInsert);
                            if (property != null)
                                property.U_WordCode = wordCode;
                            dataTable.SetValue("U_WordCode", cflEvent.Row, wordCode);
                            dataTable.SetValue("WordName", cflEvent.Row, wordName);
                            (billOfMaterial as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        }
                    // Same steps again, for input/output properties, the OBPprpDT grid and the
                    // RoutingsOperationInputOutputProperties collection.
                    case "IOPrpCflWrC":
                        {
                            var billOfMaterial = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                            billOfMaterial.LoadFromForm(form);
                            string wordCode = selectedObjects.GetValue("U_WordCode", 0).ToString();
                            string wordName = selectedObjects.GetValue("U_WordName", 0).ToString();
                            var dataTable = form.DataSources.DataTables.Item("OBPprpDT");
                            int lineNumForInsert = dataTable.GetValue("U_LineNum", cflEvent.Row);
                            var property = billOfMaterial.RoutingsOperationInputOutputProperties.FirstOrDefault(p => p.U_LineNum == lineNumForInsert);
                            if (property != null)
                                property.U_WordCode = wordCode;
                            dataTable.SetValue("U_WordCode", cflEvent.Row, wordCode);
                            dataTable.SetValue("WordName", cflEvent.Row, wordName);
                            (billOfMaterial as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        }
                    // Project and dimension branches write straight into the operation-resource
                    // grid table OprRscGrdDT at the event row, without building a document.
                    case "CFL_Project":
                        {
                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                dataTable.SetValue("U_Project", cflEvent.Row, selectedObjects.GetValue("PrjCode", 0));
                            }
                            finally
                            {
                                // The data table, the data tables collection and the data sources
                                // are handed to Memory.ReleaseComObject in the reverse of the
                                // order they were obtained. This happens in finally, so it also
                                // runs when SetValue throws.
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                            break;
                        }
                    // The five dimension lists all read the chosen OcrCode. They differ only in
                    // the target column, U_OcrCode for dimension 1 through U_OcrCode5 for
                    // dimension 5.
                    case "CFL_Dim1":
                        {
                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                dataTable.SetValue("U_OcrCode", cflEvent.Row, selectedObjects.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                            break;
                        }
                    case "CFL_Dim2":
                        {
                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                dataTable.SetValue("U_OcrCode2", cflEvent.Row, selectedObjects.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                            break;
                        }
                    case "CFL_Dim3":
                        {
                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                dataTable.SetValue("U_OcrCode3", cflEvent.Row, selectedObjects.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                            break;
                        }
                    case "CFL_Dim4":
                        {
                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                dataTable.SetValue("U_OcrCode4", cflEvent.Row, selectedObjects.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                            break;
                        }
                    case "CFL_Dim5":
                        {
                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                dataTable.SetValue("U_OcrCode5", cflEvent.Row, selectedObjects.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                            break;
                        }
                    // Choosing a routing by code or by name goes through the same RoutingCFL path.
                    case "RtgCflC":
                    case "RtgCflN":
                        {
                            RoutingCFL(itemEvent, selectedObjects);
                            break;
                        }

                    // Choosing an operation by name or by code goes through the same CFLOperations
                    // path.
                    case "OprCflN":
                    case "OprCflC":
                        {
                            CFLOperations(itemEvent, selectedObjects);

                            break;
                        }

                    // Stores the chosen test protocol code in the operations grid table OprGrdDT
                    // at the event row.
                    case "OprCflPrcl":
                        {
                            var dataTable = (form.DataSources.DataTables.Item("OprGrdDT"));
                            dataTable.SetValue("U_TestProtocolNo", cflEvent.Row, cflEvent.SelectedObjects.GetValue("U_TestPrclCode", 0));
                            break;
                        }
                    // After CFLResource fills the resource row, SetMachineCodeEditable is called
                    // on the OprRscGrd grid so the machine code column reflects the new resource.
                    case "RscCflC":
                    case "RscCflN":
                        {
                            CFLResource(itemEvent, selectedObjects);
                            SetMachineCodeEditable(form.Items.Item("OprRscGrd").Specific as Grid);
                            break;
                        }
                    // Resource, operation and input/output property choices by code or name are
                    // passed to helpers that take the CFL event, not the item event.
                    case "RscPrpCflC":
                    case "RscPrpCflN":
                        {
                            CFLResourceProperties(cflEvent, selectedObjects);

                            break;
                        }

                    case "OprPrpCflC":
                    case "OprPrpCflN":
                        {
                            CFLOperationProperties(cflEvent, selectedObjects);
                            if (cflEvent.ChooseFromListUID == "OprOvlCflN")
                            {

                                CFLOperationOverlaping(cflEvent, selectedObjects);
                            }
                            break;
                        }
                    case "IOPrpCflC":
                    case "IOPrpCflN":
                        {
                            CFLInputOptutProperty(cflEvent, selectedObjects);
                            break;
                        }
                    // Machine selection: writes the chosen resource code into U_MachineCode of the
                    // event row, then looks for a grid row whose U_RscCode matches it, to copy
                    // that row's timing data.
                    case "RscMflC":
                        {
                            var dataTable = (form.DataSources.DataTables.Item("OprRscGrdDT"));
                            string machineCode = selectedObjects.GetValue("U_RscCode", 0);
                            dataTable.SetValue("U_MachineCode", cflEvent.Row, machineCode);
                            int machineFound = -1;
                            // Scans rows from index 0 up to, but not including, the last row, and
                            // stops at the first match. The match is case-insensitive: a chosen
                            // "M1" matches a row holding "m1".
                            for (int currentRow = 0; currentRow < dataTable.Rows.Count - 1; currentRow++)
                            {
                                if (machineCode.Equals(dataTable.GetValue("U_RscCode", currentRow), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    machineFound = currentRow;
                                    break;
                                };
                            }
                            // Only runs when a match was found. If no row matched, only
                            // U_MachineCode changes and the timing columns keep their earlier
                            // values.
                            if (machineFound >= 0)
                            {
                                // Copies eleven columns from the matched row into the event row:
                                // queue, setup, run and stock times and their rates, the cycle
                                // flag, the cycle capacity and the number of resources. For
                                // example, if row 3 matched, row 3's U_RunTime becomes the event
                                // row's U_RunTime.
                                dataTable.SetValue("U_QueueTime", cflEvent.Row, dataTable.GetValue("U_QueueTime", machineFound));
                                dataTable.SetValue("U_QueueRate", cflEvent.Row, dataTable.GetValue("U_QueueRate", machineFound));
                                dataTable.SetValue("U_SetupTime", cflEvent.Row, dataTable.GetValue("U_SetupTime", machineFound));
                                dataTable.SetValue("U_SetupRate", cflEvent.Row, dataTable.GetValue("U_SetupRate", machineFound));
                                dataTable.SetValue("U_RunTime", cflEvent.Row, dataTable.GetValue("U_RunTime", machineFound));
                                dataTable.SetValue("U_RunRate", cflEvent.Row, dataTable.GetValue("U_RunRate", machineFound));
                                dataTable.SetValue("U_StockTime", cflEvent.Row, dataTable.GetValue("U_StockTime", machineFound));
                                dataTable.SetValue("U_StockRate", cflEvent.Row, dataTable.GetValue("U_StockRate", machineFound));
                                dataTable.SetValue("U_HasCycles", cflEvent.Row, dataTable.GetValue("U_HasCycles", machineFound));
                                dataTable.SetValue("U_CycleCap", cflEvent.Row, dataTable.GetValue("U_CycleCap", machineFound));
                                dataTable.SetValue("U_NrOfResources", cflEvent.Row, dataTable.GetValue("U_NrOfResources", machineFound));
                            }
                            break;
                        }
                }
            }
            finally
            {
                // Always unfreezes the form so it redraws, whichever branch ran and whether or not
                // it threw.
                form.Freeze(false);
            }
        }
    }
}
