/*
 * Static helpers for a bill-of-materials technology form. They move editable grid data into the
 * form's DB data sources, write technical instructions into the selected routing row, and fill
 * word names from word codes. SaveAllDataTablesToDbDataSource copies five grids into their
 * matching user tables: operations, operation resources, operation properties, resource properties
 * and output properties. Each grid is copied with its own list of key columns, and the grids can
 * optionally be emptied afterwards. SetTechInstructionsIntoUDS finds the routing named in a user
 * data source and writes the instructions into that routing through the Routings matrix. The two
 * word-name fillers have identical bodies.
 */
using CylaLia.ProcessForce.UI.Tools.ToolsManager;
using CylaLia.ProcessForce.UI.Tools.ToolsManager.BillOfMaterials;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOrder.ObjectEvents;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Models.TableModels;
using NLog;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using Microsoft.CSharp.RuntimeBinder;
using CylaLia.ProcessForce.API.ItemUtils;
using CylaLia.ProcessForce.UI.Tools.ToolsManager.ProductionOrders.ResourceOperationsState;
using CylaLia.ProcessForce.UI.Tools.ToolsManager.ProductionOrders;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.ResourceOperationState;
using CylaLia.ProcessForce.UI.Forms.Books.CommonBookForms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.BasicData.Master.BillOfMaterial;
using CylaLia.Core.Scripting;
using CylaLia.ProcessForce.UI.Forms.Books;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.BasicData.Master.Resources;
using CylaLia.ProcessForce.UI.Forms.BasicData.Master.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.DataTools.Management.GeneralTordersIndex;
using CylaLia.ProcessForce.API.ItemUtils.Resources;
using CylaLia.ProcessForce.UI.Common;
using CylaLia.ProcessForce.UI.Forms.HelpForms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Fields;
using CylaLia.ProcessForce.API.BasicData;
using CylaLia.Core.DI.Metadata;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Helpers;
using AddonForms;
using CylaLia.ProcessForce.BasicDataAdd.ResourceOperationPropertiesTemplate;
using CylaLia.ProcessForce.API.PPItemList.Resources;
using CylaLia.ProcessForce.API.Items.BatchCard;
using CylaLia.License;
using SAPbobsCOM;
using CylaLia.ProcessForce.DataTools.Operations.ProductionOrder.BackFlush;
using CylaLia.ProcessForce.UI.Tools.UDOCostAccountingPeriodUtils;
using CylaLia.ProcessForce.UI.Events.Toolbar;
using CylaLia.ProcessForce.UI.Events.Toolbar.BillOfMaterials_Technology;
using CylaLia.ProcessForce.UI.Tools.ComboBoxCellFillers;
using Item = SAPbouiCOM.Item;
using CylaLia.ProcessForce.API.Items.Operation;
using CylaLia.ProcessForce.UI.Tools.BBTagService.Wrappers;
using CylaLia.Core.UI.Events.Common;
using CylaLia.ProcessForce.API.ItemList.CalculationOfResourceOperation;
using CylaLia.ProcessForce.API.AddOnPriceList;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialTechnology;
using CylaLia.ProcessForce.UI.Events.Factory.BillOfMaterialNS;










namespace CylaLia.ProcessForce.UI.Events
{
    namespace Custom.BillOfMaterialsTechnology
    {
        #region "BillOfMaterialsTechnologyEventHandler - Class"
        [EnableEvent("DORBEFEN_OBOMTech")]
        public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
        {
            /// <summary>
            /// Each of the five blocks follows the same steps: take a grid's DataTable by its ID
            /// and the DB data source by its user table name, build that grid's key column list,
            /// and pass all three to DataTableDbDataSourceTools.CopyDataTableToDBDataSource with an
            /// empty final argument. The key lists grow with nesting depth: operations use three
            /// keys, resources five, operation properties four, and resource and output properties
            /// five each.
            /// </summary>
            public static void SaveAllDataTablesToDbDataSource(Form frm, bool clearDataTables)
            {

                DataTables dataTables = frm.DataSources.DataTables;
                DBDataSources dbDataSources = frm.DataSources.DBDataSources;

                // Operations
                DBDataSource oprUDS = dbDataSources.Item("@DORBEFEN_BOM12");
                DataTable oprGrdDT = dataTables.Item("OprGrdDT");
                var oprKeys = new List<string> { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprGrdDT, oprUDS, oprKeys, "");
                // Rows are cleared only after the copy; clearing first would hand the helper an
                // empty table. With clearDataTables false, every grid keeps its rows.
                if (clearDataTables)
                    oprGrdDT.Rows.Clear();

                // Resources
                DBDataSource resUDS = dbDataSources.Item("@DORBEFEN_BOM16");
                DataTable resGrdDT = dataTables.Item("OprRscGrdDT");
                // Resource rows add U_RscCode and U_RtgOprRscCode to the operation keys, so one
                // operation can hold several resources.
                var resKeys = new List<string> { "U_RtgCode", "U_OprCode", "U_RscCode", "U_RtgOprCode", "U_RtgOprRscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(resGrdDT, resUDS, resKeys, "");
                if (clearDataTables)
                    resGrdDT.Rows.Clear();

                DataTable OperPrpDT = dataTables.Item("OperPrpDT");
                DBDataSource OperPrpUDS = dbDataSources.Item("@DORBEFEN_BOM13");
                var propKeys = new List<string> { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OperPrpDT, OperPrpUDS, propKeys, "");
                if (clearDataTables)
                    OperPrpDT.Rows.Clear();

                // resource prop
                DataTable RescPropDT = dataTables.Item("ResPropDT");
                DBDataSource RescPropUDS = dbDataSources.Item("@DORBEFEN_BOM17");
                // This list uses the column name U_RtOpRscCode, while the resource grid above uses
                // U_RtgOprRscCode; each name is passed to the helper exactly as written.
                var RestPropKeys = new List<string> { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode", "U_RtOpRscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(RescPropDT, RescPropUDS, RestPropKeys, "");
                if (clearDataTables)
                    RescPropDT.Rows.Clear();

                DataTable ouputPrpDT = dataTables.Item("OBPprpDT");
                DBDataSource ouputPrpUDS = dbDataSources.Item("@DORBEFEN_BOM15");
                // Output property rows are keyed by U_IOOprCode in addition to the routing and
                // operation codes.
                var outKeys = new List<string> { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode", "U_IOOprCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(ouputPrpDT, ouputPrpUDS, outKeys, "");
                if (clearDataTables)
                    ouputPrpDT.Rows.Clear();
            }

            /// <summary>
            /// Returns true whenever no exception is thrown, including when no routing matches, in
            /// which case nothing is written. Returns false on any exception.
            /// </summary>
            public static bool SetTechInstructionsIntoUDS(Form frm)
            {
                bool success = false;
                try
                {
                    UserDataSource techInsUserDS = frm.DataSources.UserDataSources.Item("RtgTInstDS");
                    UserDataSource RtgInPrpUDS = frm.DataSources.UserDataSources.Item("RtgInPrpDS");
                    DBDataSource RtgUDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                    Matrix RtgMat = frm.Items.Item("Routings").Specific;

                    // Both sides of the comparison are trimmed, so codes that differ only by
                    // surrounding spaces still match. An empty value matches the first routing
                    // whose code is blank.
                    string rtgCode = RtgInPrpUDS.Value.Trim();
                    int index = 0;
                    // After the loop, index holds the position of the first matching row, or
                    // equals RtgUDS.Size when there is no match. Example: routing codes A, B and C
                    // with rtgCode B stop the loop at index 1.
                    for (int i = 0; i < RtgUDS.Size; i++)
                    {
                        if (RtgUDS.GetValue("U_RtgCode", i).Trim() == rtgCode)
                        {
                            break;
                        }
                        index++;
                    }
                    if (index != RtgUDS.Size)
                    {
                        RtgUDS.Offset = index;
                        // Matrix rows are 1-based while data source rows are 0-based, hence index
                        // + 1. In the example above, data source row 1 is matrix row 2. The row is
                        // first loaded from the matrix into the data source at the current offset,
                        // then one field is changed, then SetLineData writes the row back to the
                        // matrix.
                        RtgMat.GetLineData(index + 1);
                        RtgUDS.SetValue("U_TechInstructions", index, techInsUserDS.Value.Trim().ToString());
                        RtgMat.SetLineData(index + 1);
                        // Returns the data source cursor to the first row once the write is done.
                        RtgUDS.Offset = 0;
                    }
                }
                catch (Exception )
                {
                    return false;
                }
                success = true;
                return success;
            }

            /// <summary>
            /// Fills the WordName column in a DataTable based on the WordCode column values.
            /// </summary>
            /// <param name="DT">The DataTable to fill. It should have columns named "U_WordCode" and "WordName".</param>
            /// <remarks>
            /// This method uses the ItemUtils.Technology.GetWordName method to get the word name based on the word code.
            /// The word name is then set in the "WordName" column of each row in the DataTable.
            /// </remarks>
            public static void FillWordCodesNamesOperation(DataTable DT)
            {
                // Walks every row of the table and looks up names only for rows that have a code.
                for (int index = 0; index < DT.Rows.Count; index++)
                {
                    string wordCode = DT.GetValue("U_WordCode", index);
                    // Rows with a null or empty U_WordCode keep whatever WordName value they
                    // already have.
                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        // One lookup is made per row, so repeated codes are looked up again each
                        // time they appear. The first argument is always an empty string.
                        string wordName = ItemUtils.Technology.GetWordName("", wordCode);
                        DT.SetValue("WordName", index, wordName);
                    }
                }
            }

            /// <summary>
            /// Fills the WordName column in a DataTable based on the WordCode column values.
            /// </summary>
            /// <param name="DT">The DataTable to fill. It should have columns named "U_WordCode" and "WordName".</param>
            /// <remarks>
            /// This method uses the ItemUtils.Technology.GetWordName method to get the word name based on the word code.
            /// The word name is then set in the "WordName" column of each row in the DataTable.
            /// </remarks>
            public static void FillWordCodesNamesResources(DataTable DT)
            {
                // Same loop as FillWordCodesNamesOperation, applied to the resource grid's table.
                // The operation and resource tables therefore get identical treatment.
                for (int index = 0; index < DT.Rows.Count; index++)
                {
                    string wordCode = DT.GetValue("U_WordCode", index);
                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        string wordName = ItemUtils.Technology.GetWordName("", wordCode);
                        DT.SetValue("WordName", index, wordName);
                    }
                }
            }
        }
        #endregion
    }

}
