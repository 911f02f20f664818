/*
 * Adds a temporary entry to context menu "1280" when the user right-clicks one of six overhead
 * cost columns in the costing details matrix of a saved or edited item costing form, and removes
 * that entry after the right-click has been handled. Before the menu opens, the handler checks the
 * header cost category and a configuration flag. It then loads the form into an item costing
 * document and stores an OverheadCostsSelectionData resource for the form, under the same name as
 * the menu entry. Every COM object obtained here is released in finally blocks, whatever the
 * outcome.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using System;
using System.Collections.Generic;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    /// <summary>
    /// The attribute argument is the same form type that OnRightClickBefore compares against
    /// form.TypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmCst")]
    class ItemCostingContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only these columns offer the entry, and each one has its own overhead type and
                // subtype in GetOverheadType and GetOverheadSubtype.
                List<string> multistructureColumns = new List<string>() { "fixOhCol", "fixOhOCol", "fixOhPCol", "varOhCol", "varOhOCol", "varOhPCol" };

                var form = eventInfo.CurrentForm;
                var dataSources = form.DataSources;
                var dbDataSources = dataSources.DBDataSources;
                var header = dbDataSources.Item("@DORBEFEN_OITC");
                var rows = dbDataSources.Item("@DORBEFEN_ITC1");

                try
                {
                    // Reads the cost category from row 0 of the header data source; an empty value
                    // or "000" means no entry is added.
                    var costCategoryCode = header.GetValue("U_CostCategoryCode", 0).Trim();
                    // The configuration query comes last in the && chain, so it only runs when the
                    // form type and the category checks pass.
                    if (form.TypeEx == "DORBEFEN_ItmCst"
                        && !string.IsNullOrEmpty(costCategoryCode) && costCategoryCode != "000"
                        && IsMultistructureOverheadCostsEnabled())
                    {
                        // eventInfo.Row is treated as one-based, so -1 and 0 give no usable index.
                        if (eventInfo.Row == -1 || eventInfo.Row == 0)
                            return;

                        // For example, a right-click on matrix row 3 becomes data source index 2.
                        int currentRow = eventInfo.Row - 1;
                        // The index must fall inside the rows data source, and forms in any mode
                        // other than OK or Update get no entry.
                        if (currentRow < rows.Size
                            && eventInfo.ItemUID == "CstDtsMtx" && multistructureColumns.Contains(eventInfo.ColUID)
                            && (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE))
                        {
                            // The document is filled from the form's current values, and its
                            // costing details are then moved to the clicked line, so U_WhsCode
                            // comes from that line.
                            var itemCostingDocument = (API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ctItemCosting) as IItemCosting);
                            itemCostingDocument.LoadFromForm(form);
                            itemCostingDocument.CostingDetails.SetCurrentLine(currentRow);
                            // The key matches the menu UniqueID set below, and the value carries
                            // the document code, the line's warehouse and the column's overhead
                            // type and subtype.
                            FormDataHolder.SetResource(form.UniqueID, "MultistructureOverheadCosts", new OverheadCostsSelectionData(itemCostingDocument.Code, itemCostingDocument.CostingDetails.U_WhsCode, GetOverheadType(eventInfo.ColUID), GetOverheadSubtype(eventInfo.ColUID)));
                            // Any failure while adding the entry is swallowed, so the right-click
                            // goes on without it, though the resource stays stored.
                            try
                            {
                                var menu = ConnectionHolder.Application.Menus.Item("1280");
                                var subMenus = menu.SubMenus;  
                                var creationParams = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams) as SAPbouiCOM.MenuCreationParams;
                                try
                                {
                                    creationParams.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                                    creationParams.UniqueID = "MultistructureOverheadCosts";
                                    creationParams.String = Translation.GetTranslatedMessage("DORBEFEN_ItemCostingForm_MultistructureOverheadCosts");
                                    // Count + 1 places the new entry after all existing sub menus.
                                    creationParams.Position = subMenus.Count + 1;
                                    creationParams.Enabled = true;

                                    subMenus.AddEx(creationParams);
                                }
                                finally
                                {
                                    DI.Tools.Memory.ReleaseComObject(creationParams);
                                    DI.Tools.Memory.ReleaseComObject(subMenus);
                                    DI.Tools.Memory.ReleaseComObject(menu);
                                }

                                // Returning here still runs the outer finally, which releases the
                                // data sources and the form.
                                return;
                            }
                            catch { }
                        }
                    }
                }
                finally
                {
                    // Objects are released in reverse order of acquisition, with the form last.
                    DI.Tools.Memory.ReleaseComObject(rows);
                    DI.Tools.Memory.ReleaseComObject(header);
                    DI.Tools.Memory.ReleaseComObject(dbDataSources);
                    DI.Tools.Memory.ReleaseComObject(dataSources);
                    DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the error with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Runs for any right-click this handler receives, with no form or column check, so the
        /// entry never survives past one right-click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                try
                {
                    var menu = ConnectionHolder.Application.Menus.Item("1280");
                    var subMenus = menu.SubMenus;
                    try
                    {
                        // Checking Exists first means RemoveEx is only called when the entry was
                        // actually added.
                        if(subMenus.Exists("MultistructureOverheadCosts"))
                            subMenus.RemoveEx("MultistructureOverheadCosts");
                    }
                    finally
                    {
                        DI.Tools.Memory.ReleaseComObject(subMenus);
                        DI.Tools.Memory.ReleaseComObject(menu);
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region Private Methods

        /// <summary>
        /// Only the six listed columns reach this method, so the Overhead fallback is not hit from
        /// OnRightClickBefore.
        /// </summary>
        private OverheadType GetOverheadType(string columnId)
        {
            if (columnId == "fixOhCol" || columnId == "fixOhOCol" || columnId == "fixOhPCol")
                return OverheadType.FixedOverhead;

            if (columnId == "varOhCol" || columnId == "varOhOCol" || columnId == "varOhPCol")
                return OverheadType.VariableOverhead;

            return OverheadType.Overhead;
        }

        /// <summary>
        /// Columns ending in Col, OCol and PCol map to resource, machine and process subtypes, in
        /// their fixed or variable forms.
        /// </summary>
        private OverheadSubtype GetOverheadSubtype(string columnId)
        {
            if (columnId == "fixOhCol")
                return OverheadSubtype.FixedResource;

            if (columnId == "fixOhOCol")
                return OverheadSubtype.FixedMachine;

            if (columnId == "varOhCol")
                return OverheadSubtype.VariableResource;

            if (columnId == "varOhOCol")
                return OverheadSubtype.VariableMachine;

            if (columnId == "fixOhPCol")
                return OverheadSubtype.FixedProcess;

            if (columnId == "varOhPCol")
                return OverheadSubtype.VariableProcess;

            return OverheadSubtype.ProductionOrderOverhead;
        }

        private bool IsMultistructureOverheadCostsEnabled()
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_CONFIG";
            qm.SetSimpleResultFields(new string[] { "U_UseMultiFixVarCost" });

            using (CTRecordset queryRecordset = qm.ExecuteSimpleParameters(""))
            {
                if (queryRecordset.RecordCount == 0)
                    return false;

                return queryRecordset.Fields.Item("U_UseMultiFixVarCost").Value == "Y";
            }
        }

        #endregion
    }
}
