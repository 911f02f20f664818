/*
 * Reacts after a Choose From List pick on the bill of materials technology form and writes the
 * picked values into the matching grid rows. The handler freezes the form, returns early when
 * nothing was selected, and then switches on the list's UID. The three property word-code cases
 * rebuild a bill of materials document from the form, change one line matched by U_LineNum, write
 * the code and name into the grid's data table and load the document back to the form. The project
 * and dimension cases write a single cell of the operation resource grid. The remaining cases pass
 * the selection to helper methods.
 */
using System;
using System.Data;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.UI.Grids.Resource; 
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UDO;
using SAPbobsCOM;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials.Validators.OperationOverlapping;
using CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the user confirms a pick; CFL_Event carries the list UID, the grid row that
        /// opened the list (Row) and the selected rows, and every case handled inline reads only
        /// row 0 of the selection.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form dbi = itemEvent.CurrentForm;

            try
            {
                // Freezing stops the form from repainting while several cells, and in some cases
                // the whole document, are rewritten.
                dbi.Freeze(true);
                ChooseFromListEvent jjj;
                jjj = itemEvent.CFL_Event;

                // A null selection means the list closed without a pick, so nothing is written and
                // the form mode is left as it was.
                var res = jjj.SelectedObjects;
                if (res == null)
                    return;

                // An OK-mode form is switched to update mode before any value is written, so the
                // pick counts as an unsaved change; other modes are left as they are at this
                // point.
                if (dbi.Mode == BoFormMode.fm_OK_MODE)
                    dbi.Mode = BoFormMode.fm_UPDATE_MODE;

                // Code and name variants of a list (UIDs ending in C and N) share one case, so
                // both lookups reach the same helper with the same arguments.
                switch (jjj.ChooseFromListUID)
                {
                    // Resource property word code: the edited grid row is tied to a bill of
                    // materials line by the U_LineNum stored in that row, not by the row index
                    // itself.
                    case "RscPrpCflWordCode":

                        SAPbouiCOM.DataTable routingResourceGrdDT;
                        routingResourceGrdDT = (dbi.Items.Item("ResPrpGrd").Specific as Grid).DataTable;
                        // A new bill of materials document is created through the UDO factory and
                        // filled from the form, so the change is applied to that document and then
                        // pushed back to the form.
                        var resDocRscPrpCFL = (CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial);
                        ((UIUDOBean)resDocRscPrpCFL).LoadFromForm(dbi);
                        SAPbouiCOM.DataTable CFLRscPrpDataTable = jjj.SelectedObjects;
                        itemEvent.CurrentForm.Freeze(true);
                        // Only the first selected row is used; GetValue returns an object, so
                        // ToString turns it into the code and name strings.
                        string RscPrpCflWordCode1 = CFLRscPrpDataTable.GetValue("U_WordCode", 0).ToString();
                        string RscPrpCflWordName1 = CFLRscPrpDataTable.GetValue("U_WordName", 0).ToString();
                        var ResPrpDataTable = dbi.DataSources.DataTables.Item("ResPropDT");
                        // Example: if the list was opened from grid row 2 and that row holds
                        // U_LineNum 5, the document line whose U_LineNum is 5 receives the new
                        // word code.
                        int lineNumberResPrpGridDT = ResPrpDataTable.GetValue("U_LineNum", jjj.Row);
                        // When no document line has that U_LineNum, FirstOrDefault returns null
                        // and only the grid's data table gets the new values.
                        var resRParopsRscPrp = resDocRscPrpCFL.RoutingsOperationResourceProperties.FirstOrDefault(p => p.U_LineNum == lineNumberResPrpGridDT);
                        if (resRParopsRscPrp != null)
                            resRParopsRscPrp.U_WordCode = RscPrpCflWordCode1;
                        // The data table receives both the code and the display name, whose column
                        // is WordName without the U_ prefix; the document line receives only the
                        // code.
                        ResPrpDataTable.SetValue("U_WordCode", jjj.Row, RscPrpCflWordCode1);
                        ResPrpDataTable.SetValue("WordName", jjj.Row, RscPrpCflWordName1);

                        (resDocRscPrpCFL as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(dbi);
                        // Set again after the document is loaded back: any mode other than add,
                        // find mode included, ends in update mode, while a record being added
                        // keeps its add state.
                        if (dbi.Mode != BoFormMode.fm_ADD_MODE)
                            dbi.Mode = BoFormMode.fm_UPDATE_MODE;
                        itemEvent.CurrentForm.Freeze(false);
                        break;
                    // Operation property word code repeats the steps of the resource property
                    // case, but reads the OperPrpDT data table and matches against
                    // RoutingOperationProperties.
                    case "OprPrpCflWordCode":

                        SAPbouiCOM.DataTable routingOperationGrdDT;
                        routingOperationGrdDT = (dbi.Items.Item("OperPrpGrd").Specific as Grid).DataTable;
                        var resOperations = (CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial);
                        ((UIUDOBean)resOperations).LoadFromForm(dbi);
                        SAPbouiCOM.DataTable CFLOperPrpDataTable = jjj.SelectedObjects;
                        itemEvent.CurrentForm.Freeze(true);
                        string OperPrpCflWordCode1 = CFLOperPrpDataTable.GetValue("U_WordCode", 0).ToString();
                        string OperPrpCflWordName1 = CFLOperPrpDataTable.GetValue("U_WordName", 0).ToString();
                        var OperPrpDataTable = dbi.DataSources.DataTables.Item("OperPrpDT");
                        int lineNumberOperPrpGridDT = OperPrpDataTable.GetValue("U_LineNum", jjj.Row);
                        var resRParops = resOperations.RoutingOperationProperties.FirstOrDefault(p => p.U_LineNum == lineNumberOperPrpGridDT);
                        if (resRParops != null)
                            resRParops.U_WordCode = OperPrpCflWordCode1;
                        OperPrpDataTable.SetValue("U_WordCode", jjj.Row, OperPrpCflWordCode1);
                        OperPrpDataTable.SetValue("WordName", jjj.Row, OperPrpCflWordName1);

                        (resOperations as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(dbi);
                        if (dbi.Mode != BoFormMode.fm_ADD_MODE)
                            dbi.Mode = BoFormMode.fm_UPDATE_MODE;
                        itemEvent.CurrentForm.Freeze(false);
                        break;
                    // Input/output property word code repeats the same steps against the OBPprpDT
                    // data table and the RoutingsOperationInputOutputProperties lines.
                    case "IOPrpCflWrC":

                        SAPbouiCOM.DataTable routingInputOutputGrdDT;
                        routingInputOutputGrdDT = (dbi.Items.Item("OBPprpGrp").Specific as Grid).DataTable;
                        var resIO = (CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial);
                        ((UIUDOBean)resIO).LoadFromForm(dbi);
                        SAPbouiCOM.DataTable CFLIOPrpDataTable = jjj.SelectedObjects;
                        itemEvent.CurrentForm.Freeze(true);
                        string IOPrpCflWordCode1 = CFLIOPrpDataTable.GetValue("U_WordCode", 0).ToString();
                        string IOPrpCflWordName1 = CFLIOPrpDataTable.GetValue("U_WordName", 0).ToString();
                        var IOPrpDataTable = dbi.DataSources.DataTables.Item("OBPprpDT");
                        int lineNumberIOPrpGridDT = IOPrpDataTable.GetValue("U_LineNum", jjj.Row);
                        var resRParopsIOPrp = resIO.RoutingsOperationInputOutputProperties.FirstOrDefault(p => p.U_LineNum == lineNumberIOPrpGridDT);
                        if (resRParopsIOPrp != null)
                            resRParopsIOPrp.U_WordCode = IOPrpCflWordCode1;
                        IOPrpDataTable.SetValue("U_WordCode", jjj.Row, IOPrpCflWordCode1);
                        IOPrpDataTable.SetValue("WordName", jjj.Row, IOPrpCflWordName1);

                        (resIO as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(dbi);
                        if (dbi.Mode != BoFormMode.fm_ADD_MODE)
                            dbi.Mode = BoFormMode.fm_UPDATE_MODE;
                        itemEvent.CurrentForm.Freeze(false);
                        break;
                    // Project pick copies PrjCode of the selected row into U_Project of the
                    // operation resource grid row that opened the list; no document is created
                    // here.
                    case "CFL_Project":
                        {
                            // The data source, the tables collection and the table are held in
                            // locals so each COM wrapper can be passed to Memory.ReleaseComObject
                            // in the finally block, even when SetValue throws.
                            SAPbouiCOM.DataSource dataSources = dbi.DataSources;
                            SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
                            SAPbouiCOM.DataTable resourceGridDT = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                resourceGridDT.SetValue("U_Project", jjj.Row, res.GetValue("PrjCode", 0));
                            }
                            finally
                            {
                                // Released in reverse order of acquisition: table first, then the
                                // collection, then the data source it came from.
                                Memory.ReleaseComObject(resourceGridDT);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        break;
                    // Dimension lists map by number to columns: CFL_Dim1 fills U_OcrCode, CFL_Dim2
                    // fills U_OcrCode2 and so on up to CFL_Dim5 and U_OcrCode5, each taking the
                    // OcrCode column of the selection.
                    case "CFL_Dim1":
                        {
                            SAPbouiCOM.DataSource dataSources = dbi.DataSources;
                            SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
                            SAPbouiCOM.DataTable resourceGridDT = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                resourceGridDT.SetValue("U_OcrCode", jjj.Row, res.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(resourceGridDT);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        break;
                    // Same acquire, write and release pattern as the first dimension case; only
                    // the target column changes.
                    case "CFL_Dim2":
                        {
                            SAPbouiCOM.DataSource dataSources = dbi.DataSources;
                            SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
                            SAPbouiCOM.DataTable resourceGridDT = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                resourceGridDT.SetValue("U_OcrCode2", jjj.Row, res.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(resourceGridDT);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        break;
                    case "CFL_Dim3":
                        {
                            SAPbouiCOM.DataSource dataSources = dbi.DataSources;
                            SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
                            SAPbouiCOM.DataTable resourceGridDT = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                resourceGridDT.SetValue("U_OcrCode3", jjj.Row, res.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(resourceGridDT);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        break;
                    case "CFL_Dim4":
                        {
                            SAPbouiCOM.DataSource dataSources = dbi.DataSources;
                            SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
                            SAPbouiCOM.DataTable resourceGridDT = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                resourceGridDT.SetValue("U_OcrCode4", jjj.Row, res.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(resourceGridDT);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        break;
                    // Last dimension case; like the others it writes into OprRscGrdDT at the row
                    // that opened the list.
                    case "CFL_Dim5":
                        {
                            SAPbouiCOM.DataSource dataSources = dbi.DataSources;
                            SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
                            SAPbouiCOM.DataTable resourceGridDT = dataTables.Item("OprRscGrdDT");
                            try
                            {
                                resourceGridDT.SetValue("U_OcrCode5", jjj.Row, res.GetValue("OcrCode", 0));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(resourceGridDT);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        break;
                    // Routing picks by code or by name are handed to RoutingCFL together with the
                    // whole item event and the selection.
                    case "RtgCflC":
                    case "RtgCflN":
                        RoutingCFL(itemEvent, res); 
                        break;
                    // Operation picks by code or by name go to CFLOperations with the same
                    // arguments as the routing case.
                    case "OprCflC":
                    case "OprCflN":
                        CFLOperations(itemEvent, res);
                        break;
                    // Test protocol pick copies U_TestPrclCode of the selection into
                    // U_TestProtocolNo of the operation grid row that opened the list.
                    case "OprCflPrcl":
                        dbi.DataSources.DataTables.Item("OprGrdDT").SetValue("U_TestProtocolNo", jjj.Row, jjj.SelectedObjects.GetValue("U_TestPrclCode", 0));
                        break;
                    case "RscCflC":
                    case "RscCflN":
                        CFLResource(itemEvent, res);
                       
                        // SetMachineCodeEditable runs on the OprRscGrd grid only after CFLResource
                        // has written the picked resource, so it acts on the grid as just updated.
                        SetMachineCodeEditable(dbi.Items.Item("OprRscGrd").Specific as Grid);
                   

                        break;
                    // Resource property picks pass the CFL event rather than the item event, so
                    // the helper gets the list UID, the row and the selection but not the form.
                    case "RscPrpCflC":
                    case "RscPrpCflN":
                        CFLResourceProperties(jjj, res);
                        break;
                    // Operation property picks by code or by name go to CFLOperationProperties
                    // with the CFL event and the selection.
                    case "OprPrpCflC":
                    case "OprPrpCflN":
                        CFLOperationProperties(jjj, res);
                        if (jjj.ChooseFromListUID == "OprOvlCflN")
                            CFLOperationOverlaping(jjj, res);
                        break;
                    // Input/output property picks go to CFLInputOptutProperty in the same way as
                    // the other property helpers.
                    case "IOPrpCflC":
                    case "IOPrpCflN":
                        CFLInputOptutProperty(jjj, res);
                        break;
                    // Machine pick copies U_RscCode of the selected resource into U_MachineCode of
                    // the operation resource grid row. A UID that matches no case writes nothing,
                    // and only the earlier mode switch takes effect.
                    case "RscMflC":
                        dbi.DataSources.DataTables.Item("OprRscGrdDT").SetValue("U_MachineCode", jjj.Row, jjj.SelectedObjects.GetValue("U_RscCode", 0));
                        break;
                }   
            }
            finally
            {
                // Runs on every exit path, including the early return when nothing was selected
                // and any exception, so the form is never left frozen. The inner Freeze(true)
                // calls in the cases are matched by their own unfreeze at the end of each case.
                dbi.Freeze(false);
            }
        }
    }
}
