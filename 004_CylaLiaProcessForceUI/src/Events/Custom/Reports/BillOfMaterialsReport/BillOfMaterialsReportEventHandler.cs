/*
 * Drives a bill of materials report form whose rows live in a temporary database table. Each row's
 * FilterFlag column is rewritten before the matrix is reloaded from that table. Clicking column 0
 * of the matrix expands or collapses one node. The item-type checkboxes, the depth combo and the
 * expand and collapse buttons recompute the flags for the whole table through
 * DisplayDataBasedOnFormSettings. Link presses open either a bill of materials or item master
 * data. Per-form state (the temporary table name, the parent form id and the close guard) is
 * shared through FormDataHolder under the form's unique id, and on close the parent is released
 * and possibly closed, and on HANA the temporary table is dropped.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Database.DatabaseObjectManagers.WorkCenters.BillOfMaterialsReport;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.FormRef;
using CylaLia.ProcessForce.UI.Forms.Custom.Reports.BillOfMaterials;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.API.SystemObjects;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    /// <summary>
    /// Event handler class for BillOfMaterialsReport form.
    /// </summary>
    [EnableEvent("DORBEFEN_BOMREP")]
    class BillOfMaterialsReportEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize layout at construction, so formresizer exists before the first resize
        /// event reaches OnFormResizeAfter.
        /// </summary>
        public BillOfMaterialsReportEventHandler()
        {
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Method executed when user invokes a event connected to form BillOfMaterialsReport.
        /// </summary>
        /// <param name="itemEvent">PItemEvent recieved from eventhandler.</param>
        #region HandleEvent
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the DORBEFEN_BOMREP form type are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_BOMREP";

        }
        #endregion

        /// <summary>
        /// Method executed after processing event - OnClick.
        /// </summary>
        /// <param name="FormUID">Unical number of form invoking event.</param>
        /// <param name="itemEvent">ItemEvent reference object.</param>
        #region OnClickAfter
        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only clicks in column "0" of dataMtx expand or collapse a node; every other
                // click falls through and does nothing.
                if (itemEvent.ItemUID == "dataMtx" && itemEvent.ColUID == "0")
                {
                    // The temporary table name is stored per form under "temporaryTableUid" and is
                    // inserted into the update statements below.
                    string temporaryTableName = (string)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "temporaryTableUid");
                    UserDataSource itemsUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("itemsUds");
                    UserDataSource finisUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("finisUds");
                    UserDataSource scrapUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("scrapUds");
                    UserDataSource coproUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item("coproUds");
                    // A checkbox counts as checked only when its value is exactly "Y"; an empty or
                    // any other value counts as unchecked.
                    bool U_Items = itemsUds.ValueEx == "Y" ? true : false;
                    bool U_Finis = finisUds.ValueEx == "Y" ? true : false;
                    bool U_Scrap = scrapUds.ValueEx == "Y" ? true : false;
                    bool U_Copro = coproUds.ValueEx == "Y" ? true : false;
                    string conditions = "";
                    // When all four types are checked, or none are, conditions stays empty and the
                    // updates below touch rows of every type.
                    if (!(U_Items && U_Finis && U_Scrap && U_Copro))
                    {
                        if (U_Items || U_Finis || U_Scrap || U_Copro)
                        {
                            // The type list ends in "and" so it can sit directly before the
                            // view_key test in WHERE {1}; with Items and Scrap checked the result
                            // is "Tbl_ItemType" in ('IT', 'SC') and.
                            conditions += "\"Tbl_ItemType\" in (";
                            // Tracks whether a value has already been written, so a comma goes
                            // only between values and never before the first.
                            bool check = false;
                            if (U_Items)
                            {
                                conditions += "'IT'";
                                check = true;
                            }

                            if (U_Finis)
                            {
                                if (check)
                                    conditions += ", ";
                                conditions += "'HR'";
                                check = true;
                            }

                            if (U_Scrap)
                            {
                                if (check)
                                    conditions += ", ";
                                conditions += "'SC'";
                                check = true;
                            }

                            if (U_Copro)
                            {
                                if (check)
                                    conditions += ", ";
                                conditions += "'CP'";
                                check = true;
                            }
                            conditions += ") and";
                        }
                    }


                    // Matrix rows are 1-based while DataTable rows are 0-based, hence Row - 1
                    // below; a row of 0 or one past the table's end is ignored.
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("bindedData");
                    if (itemEvent.Row < 1 || itemEvent.Row > dataTable.Rows.Count)
                        return;
                    // The Index column holds a marker behind leading spaces and dots, so "  ..+"
                    // trims to "+" (expand) and "..-" to "-" (collapse); any other marker changes
                    // nothing.
                    var type = (string)dataTable.GetValue("Index", itemEvent.Row -1);
                    if (type.TrimStart(new char[] { ' ', '.' }).Equals("+"))
                    {
                        // The LIKE prefix relies on descendant view_keys starting with this row's
                        // key, and depth + 1 limits the match to direct children; for key "001" at
                        // depth 2, rows matching '001%' at depth 3 get flag 1.
                        var viewKey = (string)dataTable.GetValue("view_key", itemEvent.Row - 1);
                        // Despite its name, depthStr holds the integer depth read from the row.
                        var depthStr = (int)dataTable.GetValue("depth", itemEvent.Row - 1);
                        string query = string.Format("UPDATE \"{0}\" SET \"FilterFlag\" = 1 WHERE {1} \"view_key\" LIKE '{2}%' AND \"depth\" = {3}", temporaryTableName, conditions, EscapeSqlText(viewKey), (depthStr+1).ToString()); 
                        // The clicked row itself gets flag 2; both updates carry the type
                        // conditions, so rows whose type is filtered out keep their old flag.
                        string queryChange = string.Format("UPDATE \"{0}\" SET \"FilterFlag\" = 2 WHERE {1} \"view_key\" = '{2}'", temporaryTableName, conditions, EscapeSqlText(viewKey));
                        using (SAPRecordset recordset = QueryManager.CreateSAPRecordset(string.Empty))
                        {
                            recordset.DoQuery(query);
                            recordset.DoQuery(queryChange);
                        }
                        // Reloads the matrix from the updated table, passing the clicked row.
                        BillOfMaterialReportForm.LoadDataFromTemporaryTable(itemEvent.CurrentForm, itemEvent.Row);
                    }
                    else if (type.TrimStart(new char[] { ' ', '.' }).Equals("-"))
                    {
                        var viewKey = (string)dataTable.GetValue("view_key", itemEvent.Row - 1);
                        var depthStr = (int)dataTable.GetValue("depth", itemEvent.Row - 1);
                        // Collapsing resets every deeper descendant, not only direct children, so
                        // nodes expanded further down are reset too; for key "001" at depth 2 all
                        // '001%' rows deeper than 2 get flag 0.
                        string query = string.Format("UPDATE \"{0}\" SET \"FilterFlag\" = 0 WHERE {1} \"view_key\" LIKE '{2}%' AND \"depth\" > {3}", temporaryTableName, conditions, EscapeSqlText(viewKey), depthStr.ToString());
                        // The clicked row returns to flag 1, the value its expand step gave its
                        // children.
                        string queryChange = string.Format("UPDATE \"{0}\" SET \"FilterFlag\" = 1 WHERE {1} \"view_key\" = '{2}'", temporaryTableName, conditions, EscapeSqlText(viewKey));
                        using (SAPRecordset recordset = QueryManager.CreateSAPRecordset(string.Empty))
                        {
                            recordset.DoQuery(query);
                            recordset.DoQuery(queryChange);
                        }
                        BillOfMaterialReportForm.LoadDataFromTemporaryTable(itemEvent.CurrentForm, itemEvent.Row);
                    }

                    return;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Method executed after processing event - OnComboSelect.
        /// </summary>
        /// <param name="FormUID">Unical number of form invoking event.</param>
        /// <param name="itemEvent">ItemEvent reference object.</param>
        #region OnComboSelectAfter
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Changing the depth combo recomputes the flags for the whole table, not just one
            // node.
            if (itemEvent.ItemUID == "DepthCbx")
            {
                DisplayDataBasedOnFormSettings( itemEvent );
            }
        }
        #endregion

        /// <summary>
        /// Method executed after processing event - OnItemPressed.
        /// </summary>
        /// <param name="FormUID">Unical number of form invoking event.</param>
        /// <param name="itemEvent">ItemEvent reference object.</param>
        #region OnItemPressed
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The parent form is looked up on every item press, before the pressed item is
                // checked.
                SAPbouiCOM.Form parentForm = ConnectionHolder.Application.Forms.Item( FormDataHolder.GetResource( itemEvent.CurrentForm.UniqueID , "parentForm" ) );
                if (itemEvent.ItemUID == "BackBtn")
                {
                    // OnFormCloseBefore reads this guard during Close, so setting it first keeps
                    // the parent form open when the user leaves through the back button.
                    FormDataHolder.SetResource(itemEvent.CurrentForm.UniqueID, "guardToCloseParentForm", true);
                    itemEvent.CurrentForm.Close();
                    return;
                }
                else if(itemEvent.ItemUID == "items"
                    || itemEvent.ItemUID == "finish"
                    || itemEvent.ItemUID == "scraps"
                    || itemEvent.ItemUID == "copros"
                    || itemEvent.ItemUID == "ExpanBtn"
                    || itemEvent.ItemUID == "CollaBtn"
                    )
                {
                    // The four type checkboxes and the expand and collapse buttons share one
                    // recomputation, so all of them apply the same type and depth rules.
                    DisplayDataBasedOnFormSettings(itemEvent);
                }

            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Resets every row's FilterFlag to 0, then sets flag 2 on rows shallower than the chosen
        /// depth and flag 1 on rows exactly at it, both limited to the checked types; for depth 3
        /// with only Items checked the conditions are "depth" &lt; 3 and "Tbl_ItemType" in ('IT')
        /// for flag 2 and "depth" = 3 with the same types for flag 1.
        /// </summary>
        private static void DisplayDataBasedOnFormSettings( PItemEvent itemEvent )
        {
            UserDataSource itemsUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item( "itemsUds" );
            UserDataSource finisUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item( "finisUds" );
            UserDataSource scrapUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item( "scrapUds" );
            UserDataSource coproUds = itemEvent.CurrentForm.DataSources.UserDataSources.Item( "coproUds" );
            SAPbouiCOM.Item item = itemEvent.CurrentForm.Items.Item( "DepthCbx" );
            // The combo box is reached through the item's Specific object.
            SAPbouiCOM.ComboBox comboBox = item.Specific;

            string temporaryTableName = (string)FormDataHolder.GetResource( itemEvent.CurrentForm.UniqueID, "temporaryTableUid" );

            // Without a stored table name the method exits before changing the combo selection or
            // running any query.
            if ( string.IsNullOrEmpty( temporaryTableName ) )
                return;

            bool U_Items = itemsUds.ValueEx == "Y" ? true : false;
            bool U_Finis = finisUds.ValueEx == "Y" ? true : false;
            bool U_Scrap = scrapUds.ValueEx == "Y" ? true : false;
            bool U_Copro = coproUds.ValueEx == "Y" ? true : false;
            // -1 stands for no depth limit, but int.TryParse writes its out value even when
            // parsing fails, setting depth to 0 in that case.
            int depth = -1;

            // number checked line should be collapsed to
            if ( itemEvent.ItemUID == "ExpanBtn" )
            {
                // Expand selects the last combo entry and uses its value as the deepest level to
                // show.
                comboBox.Select( comboBox.ValidValues.Count - 1, BoSearchKey.psk_Index );
                int.TryParse( comboBox.ValidValues.Item( comboBox.ValidValues.Count - 1 ).Value , out depth );
            }
            else if( itemEvent.ItemUID == "CollaBtn" )
            {
                // Collapse selects the first entry and fixes depth at 1, giving "depth" < 1 for
                // flag 2 and "depth" = 1 for flag 1.
                comboBox.Select( 0, BoSearchKey.psk_Index );
                depth = 1;
            }
            else
                int.TryParse( comboBox.Value, out depth );

            string conditions = string.Empty;
            if( depth != -1 )
                conditions += "\"depth\" < " + depth;

            // With no type checked, the whole condition, including any depth part, is replaced by
            // "depth" = -1, and both flagged updates use it unchanged.
            if( !( U_Items || U_Finis || U_Scrap || U_Copro ) )
                conditions = "\"depth\" = -1 ";
            else if (!(U_Items && U_Finis && U_Scrap && U_Copro))
            {
                if( U_Items || U_Finis || U_Scrap || U_Copro )
                {
                    // " and " is added only when a depth part was written first, so the WHERE
                    // clause never starts with "and".
                    if (depth != -1)
                        conditions += ( " and " );

                    conditions += "\"Tbl_ItemType\" in (";
                    bool check = false;
                    if( U_Items )
                    {
                        conditions += "'IT'";
                        check = true;
                    }

                    if( U_Finis )
                    {
                        if( check )
                            conditions += ", ";
                        conditions += "'HR'";
                        check = true;
                    }

                    if( U_Scrap )
                    {
                        if( check )
                            conditions += ", ";
                        conditions += "'SC'";
                        check = true;
                    }

                    if( U_Copro )
                    {
                        if( check )
                            conditions += ", ";
                        conditions += "'CP'";
                        check = true;
                    }

                    conditions += ")";
                }
            }

            // Turning '<' into '=' changes only the depth comparison, because the type list holds
            // no '<'; "depth" < 3 becomes "depth" = 3.
            string depthConditions = conditions.Replace( '<' , '=' );
            // The unconditional reset must run first; otherwise flags left by earlier expand or
            // collapse clicks would survive on rows the new conditions do not match.
            string query = string.Format( "UPDATE \"{0}\" SET \"FilterFlag\" = 0" , temporaryTableName );
            string queryHeader = string.Format( "UPDATE \"{0}\" SET \"FilterFlag\" = 2 where {1}" , temporaryTableName , conditions );
            string query2 = string.Format( "UPDATE \"{0}\" SET \"FilterFlag\" = 1 where {1}" , temporaryTableName , depthConditions );

            using( SAPRecordset recordset = QueryManager.CreateSAPRecordset( string.Empty ) )
            {
                recordset.DoQuery( query );
                recordset.DoQuery( queryHeader );
                recordset.DoQuery( query2 );
            }

            BillOfMaterialReportForm.LoadDataFromTemporaryTable( itemEvent.CurrentForm , itemEvent.Row );
        }

        /// <summary>
        /// Method executed before processing event - OnMatrixLinkPressed.
        /// </summary>
        /// <param name="FormUID">Unical number of form invoking event.</param>
        /// <param name="itemEvent">ItemEvent reference object.</param>
        #region OnMatrixLinkPressedBefore
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the link in column "1" of dataMtx is handled; other link presses fall
                // through.
                if (itemEvent.ItemUID == "dataMtx" && itemEvent.ColUID == "1")
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("bindedData");

                    // The displayed item code is indented, so Substring drops as many leading
                    // characters as the row's depth.
                    string indentedItemCode = (string)dataTable.GetValue("ItemCode", itemEvent.Row - 1);
                    string revision = (string)dataTable.GetValue("Revision", itemEvent.Row - 1);
                    string itemCode = indentedItemCode.Substring(dataTable.GetValue("depth", itemEvent.Row - 1));

                    // An item with a bill of materials for this revision opens that bill; any
                    // other item opens its item master data.
                    if (IsItemBillOfMaterials(itemCode, revision))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode, revision, false);

                        return;
                    }
                    else
                    { FormOpener.OpanItemMasterData(itemCode); }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region IsItemBillOfMaterials
        /// <summary>
        /// Method checking if a bill exist, to determine if it should open item master data or bill.
        /// </summary>
        /// <param name="itemCode">Item Code for given item</param>
        /// <param name="revision">Revision for given item</param>
        private bool IsItemBillOfMaterials(string itemCode, string revision)
        {
            return ItemUtils.Technology.BillOfMaterialExists(string.Empty,itemCode,revision, false);
        }
        #endregion

        /// <summary>
        /// Method executed before processing event - OnFormClose.
        /// </summary>
        /// <param name="FormUID">Unical number of form invoking event.</param>
        /// <param name="itemEvent">ItemEvent reference object.</param>
        #region OnFormCloseBefore
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The parent's "modalityGuard" is cleared first, so the parent is released whether
                // or not it is closed below.
                FormDataHolder.SetResource(ConnectionHolder.Application.Forms.Item((string)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm")).UniqueID, "modalityGuard", false);

                // Only the back button sets this guard to true; any other way of closing the
                // report also closes the parent form.
                if (FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "guardToCloseParentForm") == false)
                {
                    ConnectionHolder.Application.Forms.Item((string)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm")).Close();
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Method executed after processing event - OnFormClose.
        /// </summary>
        /// <param name="FormUID">Unical number of form invoking event.</param>
        /// <param name="itemEvent">ItemEvent reference object.</param>
        #region OnFormCloseAfter
        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The temporary table is dropped here only on HANA, through a stored procedure;
                // for other database types this handler does nothing.
                if (ConnectionHolder.DbType == DatabaseType.dst_HANADB)
                {
                    string temporaryTableName = (string)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "temporaryTableUid");
                    using (SAPRecordset recordset = QueryManager.CreateSAPRecordset(string.Empty))
                    {

                        // The table name is escaped because it is inlined as a string literal in
                        // the CALL statement.
                        string query = string.Format("CALL DORBEFEN_DEL_BOM_TREE_TABLE('{0}')", EscapeSqlText(temporaryTableName));
                        recordset.DoQuery(query);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Method executed after processing event - OnFormResize.
        /// </summary>
        /// <param name="FormUID">Unical number of form invoking event.</param>
        /// <param name="itemEvent">ItemEvent reference object.</param>
        #region OnFormResizeAfter
        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Only a visible form is resized, using the layout built in
                // InitializeFormResizeInfo.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Form Resize
        /// <summary>
        /// Object managing form after resize.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                List<IItemResizeInfo> items = new List<IItemResizeInfo>();
                // Only the "rect" item is registered, with Move passed for all four resize and
                // location settings.
                items.Add(new ItemResizeInfo("rect", ResizeType.Move, ResizeType.Move, LocationType.Move, LocationType.Move));

                // The resize info is tied to the form's XML definition at this path together with
                // the item list above.
                formresizer = new FormResizeInfo("UI/Forms/Custom/Reports/BillOfMaterials/DORBEFEN_BillOfMaterialReportForm.xml", items);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Doubles every single quote so a value placed inside '...' cannot end the literal early,
        /// for example A'1 becomes A''1; null is returned as null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
