/*
 * Handles item events for a bill-of-materials form. It can skip a set number of matrix loads, and
 * it replaces several choose-from-list lookups with a shared data selector form filled from
 * parameterized queries. Revision lookups read the item code of the clicked row from one of four
 * line data sources, chosen by which list fired. Bin lookups read a warehouse value from the
 * focused row of the Items matrix. Distribution-rule lookups open a separate selection form when
 * multi-dimensions are off. Each lookup this handler serves cancels bubbling, and the static
 * DataSelectorForm properties are filled before OpenForm is called.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.BillOfMaterials;
using CylaLia.ProcessForce.UI.Forms.StandardOperations;
using CylaLia.Core.Menu;
using CylaLia.Core;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Configuration;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    class BillOfMaterialsEventHandler:ApplicationItemEvent
    {
        #region Matrix

        public override void OnMatrixLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {
            Form dataForm = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a countdown: while it parses to a positive
                // number, each load is cancelled and the count drops by one. For example, "2"
                // suppresses the next two loads (2 to 1, then 1 to 0) and lets the third run. A
                // non-numeric value or a missing data source leaves the event alone, since
                // TryParse fails or the empty catch swallows the error.
                int Load = 0;
                if (int.TryParse(dataForm.DataSources.UserDataSources.Item("Load").Value, out Load))
                {
                    if (Load > 0)
                    {
                        //To ensure OnMatrixLoadAfter not executing
                        SetBubbleEvent(false);
                        dataForm.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    }
                }
            }
            catch { }
        }
        #endregion
        #region CFL

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form dataForm = itemEvent.CurrentForm;
            ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;

            switch (CFL_Event.ChooseFromListUID)
            {
                case "CFL_ItmRev":
                case "CFL_CopRev":
                case "CFL_ScrRev":                 
                case "CFL_PhaRev":
                    #region Revision

                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");
                    // Returns code, description and a status label for each revision of the item.
                    // The four known status codes map to translated labels passed as parameters,
                    // and any other status yields a null STATUS because the CASE has no ELSE.
                    string RevisionSQL = @"select t0.""U_Code"" ,T0.""U_Description"" ,
CASE 
 when t0.""U_Status"" ='ACT' then @Active
 when t0.""U_Status"" ='BPO' then @BPO
when t0.""U_Status"" ='ENG' then @ENG
when t0.""U_Status"" ='OBS' then @OBS
end ""STATUS""
from ""@DORBEFEN_IDT1"" t0 
inner join ""@DORBEFEN_OIDT"" t1 on t0.""Code""=t1.""Code""
where t1.""U_ItemCode""=@ItemCode";
                    string ItemCode = string.Empty;
                    ((Matrix)dataForm.Items.Item(itemEvent.ItemUID).Specific).FlushToDataSource();

                    // The flush above moves unsaved matrix edits into the DB data sources, so a
                    // freshly typed item code is the one read. itemEvent.Row is 1-based while
                    // GetValue takes a 0-based offset, so row 3 reads offset 2. Each list reads
                    // its own data source: item, co-product, phantom and scrap use BOM1, BOM3,
                    // BOM5 and BOM4 in that order.
                    switch (CFL_Event.ChooseFromListUID)
                    {
                        case "CFL_ItmRev":
                            ItemCode = dataForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_CopRev":
                            ItemCode = dataForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM3").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_PhaRev":
                            ItemCode = dataForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM5").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_ScrRev":
                            ItemCode = dataForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM4").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                    }

                    // Item code and status labels are bound as parameters rather than spliced into
                    // the SQL text.
                    QueryManager RevisionQm = new QueryManager() { CommandText = RevisionSQL };
                    RevisionQm.AddParameter("ItemCode", ItemCode);
                    RevisionQm.AddParameter("Active", Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT"));
                    RevisionQm.AddParameter("BPO", Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO"));
                    RevisionQm.AddParameter("ENG", Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG"));
                    RevisionQm.AddParameter("OBS", Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS"));
                    DataSelectorForm.DataTable = RevisionQm.GetPreparedSQL();
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = FormUID;
                    // Captions follow the SELECT column order: code, description, status.
                    DataSelectorForm.GridCaptions = new string[] 
                {
                    Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"),
                    Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"),
                    Translation.GetTranslatedMessage("DORBEFEN_IDT_Status")
                };
                    DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent);
                    // Cancelling the event stops the standard choose-from-list from opening over
                    // the custom selector.
                    SetBubbleEvent(false);

                    #endregion
                    break;
                case "CFLOcrCodeH":
                case "CFLOcrCodeI":
                case "CFLOcrCodeC":
                case "CFLOcrCodeS":                
                    #region OCR
                    // A return of 0 opens the dedicated distribution-rule form for the current row
                    // and cancels the event. Any other value leaves BubbleEvent unchanged, so the
                    // standard list opens.
                    if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(CFL_Event.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                        SetBubbleEvent(false, "");
                    }
                    else
                    {
                        CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                    }

                    #endregion
                    break;
                case "CFL_Bin":
                    #region Bin

                    // The row comes from the matrix's current cell focus, not from itemEvent.Row,
                    // and the col_122 cell value is used as the warehouse code.
                    var formItems = dataForm.Items;
                    var items = formItems.Item("Items");
                    var matrix = items.Specific as Matrix;
                    var columns = matrix.Columns;
                    var focus = matrix.GetCellFocus();
                    int selectedRow = focus.rowIndex;
                    var binCell = columns.Item("col_122").Cells.Item(selectedRow);
                    EditText binEditText = binCell.Specific;
                    try
                    {
                        var whsCode = binEditText.Value;
                        // With an empty warehouse no selector opens and the event is not
                        // cancelled, so the standard list runs instead.
                        if (!string.IsNullOrEmpty(whsCode))
                        {
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BinLocations");
                            QueryManager binQm = new QueryManager() { CommandText = "SELECT \"BinCode\" FROM \"OBIN\" WHERE \"WhsCode\" = @WhsCode" };
                            binQm.AddParameter("WhsCode", whsCode);
                            DataSelectorForm.DataTable = binQm.GetPreparedSQL();
                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.GridCaptions = new string[]
                            {
                                Translation.GetTranslatedMessage("CodeColumnDescription"),
                            };
                            DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent);
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // The finally block releases the COM wrappers gathered above even when the
                        // query or OpenForm throws.
                        Memory.ReleaseComObject(binEditText, binCell, focus, columns, matrix, items, formItems);
                    }

                    #endregion
                    break;
            }
        }
        #endregion
        #region KeyDown


        /// <summary>
        /// Empty override, so key presses on this form get no extra handling after the event.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        #endregion
    }
}
