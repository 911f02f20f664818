/*
 * Drives an SAP Business One report form of type DORBEFEN_BOMREP that shows a bill-of-materials
 * tree held in a per-form temporary table. Every view change works the same way: the handler
 * builds SQL that rewrites the table's FilterFlag column, then calls
 * BillOfMaterialReportForm.LoadDataFromTemporaryTable to refill the matrix. Clicking a row's +/-
 * marker opens or closes one node, while the depth combo, the expand and collapse buttons and the
 * items, finish, scraps and copros items rebuild the flags for the whole tree. The table name and
 * the parent form id come from FormDataHolder resources keyed by this form's UniqueID. Closing the
 * form also closes the parent unless BackBtn set a guard, and on HANA it drops the table.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Reports.BillOfMaterials;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    /// <summary>
    /// Registers the handler for the same form type that HandleEvent checks, so both strings must
    /// change together.
    /// </summary>
    [EnableEvent("DORBEFEN_BOMREP")]
    class BillOfMaterialsReportEventHandler: ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize layout once per handler instance so that OnFormResizeAfter has
        /// formresizer to work with.
        /// </summary>
        public BillOfMaterialsReportEventHandler()
        {
            //Form Resize init
            InitializeFormResizeInfo();
        }
        /// <summary>
        /// Restricts every callback below to forms of this type; events from other forms are
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_BOMREP";
        }
        /// <summary>
        /// Opens or closes one tree node when the user clicks the marker column "0" of dataMtx.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "dataMtx" && itemEvent.ColUID == "0")
            {
                string temporaryTable = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "temporaryTableUid");

                var itemsUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("itemsUds");
                var finisUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("finisUds");
                var scrapUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("scrapUds");
                var coproUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("coproUds");
                
                // Only the exact value "Y" counts as selected; any other value, including empty,
                // leaves that type out.
                bool includeItems = (itemsUds.ValueEx == "Y");
                bool includeFinis = (finisUds.ValueEx == "Y");
                bool includeScraps = (scrapUds.ValueEx == "Y");
                bool includeCopros = (coproUds.ValueEx == "Y");

                string where = "";

                // Adds a type filter only when some but not all four types are chosen; with all or
                // none chosen, the updates match rows of every type. The fragment ends with "and"
                // because it is placed directly in front of the view_key condition.
                if(!(includeItems && includeFinis && includeScraps && includeCopros) && (includeItems || includeFinis || includeScraps || includeCopros))
                {
                    where += @"""Tbl_ItemType"" in (";
                    // Despite its name, first turns true once any code has been written, so each
                    // later code gets a leading comma. Items plus scraps give "Tbl_ItemType" in
                    // ('IT', 'SC') and.
                    bool first = false;
                    if(includeItems)
                    {
                        where += "\'IT\'";
                        first = true;
                    }
                    if(includeFinis)
                    {
                        if(first)
                        {
                            where += ", ";
                        }
                        where += "\'HR\'";
                        first = true;
                    }
                    if(includeScraps)
                    {
                        if(first)
                        {
                            where += ", ";
                        }
                        where += "\'SC\'";
                        first = true;
                    }
                    if(includeCopros)
                    {
                        if(first)
                        {
                            where += ", ";
                        }
                        where += "\'CP\'";
                        first = true;
                    }
                    where += ") and";
                }
                DataTable bindedData = itemEvent.CurrentForm.DataSources.DataTables.Item("bindedData");
                // Matrix rows are 1-based while DataTable rows are 0-based, hence Row - 1. Only
                // leading spaces and dots are trimmed from Index, and any value other than a bare
                // + or - leaves the flags untouched.
                string currentLine = bindedData.GetValue("Index", itemEvent.Row - 1);

                if(currentLine.TrimStart(new char[] {' ', '.'}).Equals("+"))
                {
                    string viewKey = bindedData.GetValue("view_key", itemEvent.Row - 1);
                    int depth = bindedData.GetValue("depth", itemEvent.Row - 1);
                    
                    // Expanding gives flag 1 to rows exactly one level deeper whose view_key
                    // starts with this row's key, and gives flag 2 to the row itself. For key A01
                    // at depth 2, that updates depth-3 rows matching A01%. Single quotes in the
                    // key are doubled to keep the literal intact.
                    string updateQuery = String.Format(@"UPDATE ""{0}"" SET ""FilterFlag"" = 1 WHERE {1} ""view_key"" LIKE '{2}%' AND ""depth"" = {3}", temporaryTable, where, viewKey?.Replace("'", "''"), (depth + 1).ToString());
                    string updateQueryCurrentLine = String.Format(@"UPDATE ""{0}"" SET ""FilterFlag"" = 2 WHERE {1} ""view_key"" = '{2}'", temporaryTable, where, viewKey?.Replace("'", "''"));
                    // Both updates run in order on one recordset, and the reload afterwards reads
                    // the new flags.
                    using (SAPRecordset rec = QueryManager.CreateSAPRecordset(String.Empty) as SAPRecordset)
                    {
                        rec.DoQuery(updateQuery);
                        rec.DoQuery(updateQueryCurrentLine);
                    }

                    BillOfMaterialReportForm.LoadDataFromTemporaryTable(itemEvent.CurrentForm, itemEvent.Row);
                }
                else if(currentLine.TrimStart(new char[] {' ', '.'}).Equals("-"))
                {
                    string viewKey = bindedData.GetValue("view_key", itemEvent.Row - 1);
                    int depth = bindedData.GetValue("depth", itemEvent.Row - 1);

                    // Collapsing sets flag 0 on every row deeper than this one whose key has this
                    // prefix, not just direct children, and puts the row back to flag 1. A later
                    // expand therefore marks only the next level again.
                    string updateQuery = String.Format(@"UPDATE ""{0}"" SET ""FilterFlag"" = 0 WHERE {1} ""view_key"" LIKE '{2}%' AND ""depth"" > {3}", temporaryTable, where, viewKey?.Replace("'", "''"), depth.ToString());
                    string updateQueryCurrentLine = String.Format(@"UPDATE ""{0}"" SET ""FilterFlag"" = 1 WHERE {1} ""view_key"" = '{2}'", temporaryTable, where, viewKey?.Replace("'", "''"));
                    using (SAPRecordset rec = QueryManager.CreateSAPRecordset(String.Empty) as SAPRecordset)
                    {
                        rec.DoQuery(updateQuery);
                        rec.DoQuery(updateQueryCurrentLine);
                    }


                    BillOfMaterialReportForm.LoadDataFromTemporaryTable(itemEvent.CurrentForm, itemEvent.Row);
                }

            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A change of depth recomputes the flags for the whole tree rather than for one node.
            if (itemEvent.ItemUID == "DepthCbx")
            {
                // Here goes document settings change event
                DisplayDataBasedOnFormSettings(itemEvent);
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form parentForm = ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm"));
            if (itemEvent.ItemUID == "BackBtn")
            {
                // Set before Close so that OnFormCloseBefore sees the guard and leaves the parent
                // form open; closing by any other route closes the parent too.
                FormDataHolder.SetResource(itemEvent.CurrentForm.UniqueID, "guardToCloseParentForm", true);
                itemEvent.CurrentForm.Close();
            }
            else if (itemEvent.ItemUID == "items" ||
                itemEvent.ItemUID == "finish" ||
                itemEvent.ItemUID == "scraps" ||
                itemEvent.ItemUID == "copros" ||
                itemEvent.ItemUID == "ExpanBtn" ||
                itemEvent.ItemUID == "CollaBtn")
            {
                // Here goes document settings change event
                DisplayDataBasedOnFormSettings(itemEvent);
            }
        }

        /// <summary>
        /// Recomputes FilterFlag for the whole temporary table. It resets every row to 0, marks
        /// rows above the chosen depth with 2 and rows at that depth with 1, and limits both by the
        /// type filter. Nothing happens when no temporary table name is stored.
        /// </summary>
        static void DisplayDataBasedOnFormSettings(PItemEvent itemEvent)
        {

            var itemsUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("itemsUds");
            var finisUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("finisUds");
            var scrapUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("scrapUds");
            var coproUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("coproUds");

            var depthCbx = (ComboBox)itemEvent.CurrentForm.Items.Item("DepthCbx").Specific;
            string temporaryTable = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "temporaryTableUid"); ;

            if (!String.IsNullOrEmpty(temporaryTable))
            {
                bool includeItems = (itemsUds.ValueEx == "Y");
                bool includeFinis = (finisUds.ValueEx == "Y");
                bool includeScraps = (scrapUds.ValueEx == "Y");
                bool includeCopros = (coproUds.ValueEx == "Y");

                int depth = -1;
                if (itemEvent.ItemUID == "ExpanBtn")
                {
                    // Expanding selects the last combo entry and takes its value as the depth.
                    // Collapsing selects the first entry but uses depth 1 directly, without
                    // reading that entry's value.
                    depthCbx.Select(depthCbx.ValidValues.Count - 1, BoSearchKey.psk_Index);
                    Int32.TryParse(depthCbx.ValidValues.Item(depthCbx.ValidValues.Count - 1).Value, out depth);
                }
                else if (itemEvent.ItemUID == "CollaBtn")
                {
                    depthCbx.Select(0, BoSearchKey.psk_Index);
                    depth = 1;
                }
                else
                {
                    // A depth of -1 means no depth limit. Int32.TryParse writes 0 when parsing
                    // fails, so an unparsable combo value yields depth 0 rather than -1.
                    Int32.TryParse(depthCbx.Value, out depth);
                }


                string where = String.Empty;
                string nonWhere;

                if (depth != -1)
                {
                    where += @"""depth"" < " + depth;
                }

                // With no type chosen, this replaces the whole condition, including any depth
                // limit, so both marking updates match only rows stored with depth -1.
                if (!includeItems && !includeFinis && !includeScraps && !includeCopros)
                {
                    where = @"""depth"" = -1 ";
                }
                else if (!(includeItems && includeFinis && includeScraps && includeCopros) && (includeItems || includeFinis || includeScraps || includeCopros))
                {
                    // The type list is joined to a depth limit with "and"; without a depth limit
                    // it stands alone.
                    if (depth != -1)
                    {
                        where += " and ";
                    }
                    where += @"""Tbl_ItemType"" in (";
                    bool first = false;
                    if (includeItems)
                    {
                        where += "\'IT\'";
                        first = true;
                    }
                    if (includeFinis)
                    {
                        if (first)
                        {
                            where += ", ";
                        }

                        where += "\'HR\'";
                        first = true;
                    }
                    if (includeScraps)
                    {
                        if (first)
                        {
                            where += ", ";
                        }

                        where += "\'SC\'";
                        first = true;
                    }
                    if (includeCopros)
                    {
                        if (first)
                        {
                            where += ", ";
                        }

                        where += "\'CP\'";
                        first = true;
                    }

                    where += ")";
                }

                {
                    // Swapping < for = turns the condition for rows above the chosen depth into
                    // one for rows at that depth. With depth 3 and items plus scraps, where is
                    // "depth" < 3 and "Tbl_ItemType" in ('IT', 'SC'), and nonWhere is "depth" = 3
                    // with the same type list. The depth comparison is the only < in where.
                    nonWhere = where.Replace('<', '=');
                }

                string updateQuery = String.Format(@"UPDATE ""{0}"" SET ""FilterFlag"" = 0", temporaryTable);
                string updateQuery2 = String.Format(@"UPDATE ""{0}"" SET ""FilterFlag"" = 2 where {1}", temporaryTable, where);
                string updateQuery3 = String.Format(@"UPDATE ""{0}"" SET ""FilterFlag"" = 1 where {1}", temporaryTable, nonWhere);

                // Order matters: the reset to 0 runs first, then flag 2, then flag 1, so rows
                // matched by neither condition end at 0.
                using (SAPRecordset rec = QueryManager.CreateSAPRecordset(String.Empty) as SAPRecordset)
                {
                    rec.DoQuery(updateQuery);
                    rec.DoQuery(updateQuery2);
                    rec.DoQuery(updateQuery3);
                }
                BillOfMaterialReportForm.LoadDataFromTemporaryTable(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Handles the link arrow in column "1" of dataMtx.
            if (itemEvent.ItemUID == "dataMtx" && itemEvent.ColUID == "1")
            {
                DataTable bindedData = itemEvent.CurrentForm.DataSources.DataTables.Item("bindedData");
                string itemCode = bindedData.GetValue("ItemCode", itemEvent.Row - 1);
                string revision = bindedData.GetValue("Revision", itemEvent.Row - 1);
                // Drops as many leading characters of the shown ItemCode as the row's depth. With
                // depth 2, the text abC100 yields C100.
                string nodeKey = itemCode.Substring(bindedData.GetValue("depth", itemEvent.Row - 1));

                // A code with a bill of materials for that revision opens the BOM form; any other
                // code opens item master data.
                if (IsItemBillOfMaterials(nodeKey, revision))
                {
                    FormOpener.OpenBillOfMaterials(nodeKey, revision);
                }
                else
                {
                    FormOpener.OpanItemMasterData(nodeKey);
                }
            }
        }

        private bool IsItemBillOfMaterials(string itemCode, string revision)
        {
            // Passes an empty first argument, and the result alone decides which form the link
            // opens.
            return ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemCode, revision);
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before this form closes. It clears the parent form's modalityGuard resource,
            // then closes the parent unless BackBtn set guardToCloseParentForm to true.
            FormDataHolder.SetResource(((Form)ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm"))).UniqueID, "modalityGuard", false);
            if (FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "guardToCloseParentForm") == false)
            {
                ((Form)ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm"))).Close();
            }

        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only HANA databases call DORBEFEN_DEL_BOM_TREE_TABLE with the stored table name,
            // quotes doubled; on other database types nothing is removed here.
            if (ConnectionHolder.DbType == DatabaseType.dst_HANADB)
            {
                string tableName = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "temporaryTableUid");

                using (SAPRecordset rec = QueryManager.CreateSAPRecordset(String.Empty) as SAPRecordset)
                {
                    string callQuery = string.Format(@"CALL DORBEFEN_DEL_BOM_TREE_TABLE('{0}')", tableName?.Replace("'", "''"));
                    rec.DoQuery(callQuery);
                }
            }
        }

        //Form Resize Implementation 
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only while the form is visible, using the layout built in
            // InitializeFormResizeInfo.
            Form form = itemEvent.CurrentForm;
            if (form.Visible)
                formresizer.Resize(ref form);
        }
        public void InitializeFormResizeInfo()
        {
            var x = new System.Collections.Generic.List<IItemResizeInfo>();
            // The single entry, rect, is resized in both directions with MIDDLE location on both
            // axes.
            x.Add(new ItemResizeInfo("rect", ResizeType.RESIZE, ResizeType.RESIZE, LocationType.MIDDLE, LocationType.MIDDLE));

            // Pairs that entry with the form's XML layout path; the result becomes formresizer,
            // which OnFormResizeAfter uses.
            formresizer = new FormResizeInfo(@"UI/Forms/Custom/Reports/BillOfMaterials/DORBEFEN_BillOfMaterialReportForm.xml", x);
        }
    }
}
