/*
 * Adds a "MultistructureOverheadCosts" entry to the submenu of menu "1280" when the user
 * right-clicks one of six overhead cells in the "CstDtsMtx" matrix of the "DORBEFEN_ItmCst" form,
 * and removes it again after the click. Before the entry is added, the clicked line's costing
 * code, warehouse, overhead type and subtype are stored in FormDataHolder under the form's
 * UniqueID, for whatever handles that menu entry to read. The two handlers work as a pair: the
 * before-handler adds the entry only when every guard passes, and the after-handler removes it
 * whenever it exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SAPbouiCOM;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    [EnableEvent("DORBEFEN_ItmCst")]
    class ItemCostingContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Each guard below returns early and leaves the menu unchanged; the outer finally releases
        /// every COM object fetched here on every path, including those early returns.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Each column ID listed here is mapped to a type and subtype by GetOverheadType and
            // GetOverheadSubtype, so adding a column needs a matching case in both.
            var multistructureColumns = new List<string> { "fixOhCol", "fixOhOCol", "fixOhPCol", "varOhCol", "varOhOCol", "varOhPCol" };

            var form = eventInfo.CurrentForm;
            var dataSources = form.DataSources;
            var dbDataSources = dataSources.DBDataSources;
            var headerDs = dbDataSources.Item("@DORBEFEN_OITC");
            var lineDs = dbDataSources.Item("@DORBEFEN_ITC1");

            try
            {
                // The cost category is read from header row 0; an empty value or "000" ends the
                // handler.
                var costCategoryCode = headerDs.GetValue("U_CostCategoryCode", 0).Trim();
                if (form.TypeEx != "DORBEFEN_ItmCst")
                    return;
                if (string.IsNullOrEmpty(costCategoryCode))
                    return;
                if (costCategoryCode == "000")
                    return;
                if (!IsMultistructureOverheadCostsEnabled())
                    return;
                // Matrix rows are 1-based, so Row 0 and Row -1 are skipped and, for example, Row 3
                // becomes data source index 2.
                if (eventInfo.Row == -1 || eventInfo.Row == 0)
                    return;
                var rowIndex = eventInfo.Row - 1;

                // Stops a row number past the end of the line data source from being used as an
                // index.
                if (rowIndex >= lineDs.Size)
                    return;
                if (eventInfo.ItemUID != "CstDtsMtx")
                    return;
                if (!multistructureColumns.Contains(eventInfo.ColUID))
                    return;
                // The entry is offered only in OK or update mode.
                if (form.Mode != BoFormMode.fm_OK_MODE && form.Mode != BoFormMode.fm_UPDATE_MODE)
                    return;

                // Loading the bean from the form and then setting its current line makes
                // CostingDetails.U_WhsCode return the clicked row's warehouse.
                var itemCosting = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemCosting) as IItemCosting;
                (itemCosting as UIUDOBean).LoadFromForm(form);
                ((IUDOChildBean)itemCosting.CostingDetails).SetCurrentLine(rowIndex);

                // The resource key matches the menu UniqueID, and it is stored before the menu is
                // built, so it stays set even if adding the menu fails.
                FormDataHolder.SetResource(
                    form.UniqueID,
                    "MultistructureOverheadCosts",
                    new CylaLia.ProcessForce.Tools.OverheadCosts.OverheadCostsSelectionData(
                        itemCosting.Code,
                        itemCosting.CostingDetails.U_WhsCode,
                        GetOverheadType(eventInfo.ColUID),
                        GetOverheadSubtype(eventInfo.ColUID)
                    )
                );

                try
                {
                    var openMenu = ConnectionHolder.Application.Menus.Item("1280");
                    var subs = openMenu.SubMenus;
                    var creation = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                    try
                    {
                        creation.Type = BoMenuType.mt_STRING;
                        creation.UniqueID = "MultistructureOverheadCosts";
                        creation.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCostingForm_MultistructureOverheadCosts");
                        // Places the entry after the existing submenus; with 5 present it gets
                        // position 6.
                        creation.Position = subs.Count + 1;
                        creation.Enabled = true;
                        subs.AddEx(creation);
                    }
                    finally
                    {
                        // Released in reverse order of creation.
                        Memory.ReleaseComObject(creation);
                        Memory.ReleaseComObject(subs);
                        Memory.ReleaseComObject(openMenu);
                    }
                }
                catch
                {
                    // Any failure while building the entry is swallowed, so the right-click still
                    // proceeds without it.
                    return;
                }
            }
            finally
            {
                Memory.ReleaseComObject(lineDs);
                Memory.ReleaseComObject(headerDs);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs for any right-click, with no form or column check, and removes the entry only if it
        /// exists; all exceptions are swallowed.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                var menu = ConnectionHolder.Application.Menus.Item("1280");
                var subs = menu.SubMenus;
                try
                {
                    if (subs.Exists("MultistructureOverheadCosts"))
                        subs.RemoveEx("MultistructureOverheadCosts");
                }
                finally
                {
                    Memory.ReleaseComObject(subs);
                    Memory.ReleaseComObject(menu);
                }
            }
            catch { }
        }
        /// <summary>
        /// Maps the three "fix" columns to Fixed and the three "var" columns to Variable, for
        /// example "fixOhOCol" gives Fixed; any other ID gives General.
        /// </summary>
        private CylaLia.ProcessForce.API.Documents.Costing.ItemCosting.OverheadType GetOverheadType(string columnId)
        {
            if (columnId == "fixOhCol" || columnId == "fixOhOCol" || columnId == "fixOhPCol")
                return OverheadType.Fixed;
            if (columnId == "varOhCol" || columnId == "varOhOCol" || columnId == "varOhPCol")
                return OverheadType.Variable;
            return OverheadType.General;
        }

        /// <summary>
        /// Each exact column ID gives one subtype, for example "varOhPCol" gives VariableProcesses;
        /// any other ID gives None.
        /// </summary>
        private CylaLia.ProcessForce.API.Documents.Costing.ItemCosting.OverheadSubtype GetOverheadSubtype(string columnId)
        {
            if (columnId == "fixOhCol")
                return OverheadSubtype.FixedProduction;
            if (columnId == "fixOhOCol")
                return OverheadSubtype.FixedOrder;
            if (columnId == "varOhCol")
                return OverheadSubtype.VariableProduction;
            if (columnId == "varOhOCol")
                return OverheadSubtype.VariableOrder;
            if (columnId == "fixOhPCol")
                return OverheadSubtype.FixedProcesses;
            if (columnId == "varOhPCol")
                return OverheadSubtype.VariableProcesses;
            return OverheadSubtype.None;
        }
        /// <summary>
        /// Reads U_UseMultiFixVarCost from the config table and returns false when there are no
        /// rows; only the exact value "Y" enables the feature, and the using block disposes the
        /// record set.
        /// </summary>
        private bool IsMultistructureOverheadCostsEnabled()
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_CONFIG";
            qm.SetSimpleResultFields(new[] { "U_UseMultiFixVarCost" });
            using (var rs = qm.ExecuteSimpleParameters("", Array.Empty<object>()))
            {
                if (rs.RecordCount == 0)
                    return false;
                return rs.Fields.Item("U_UseMultiFixVarCost").Value == "Y";
            }
        }
    }
}
