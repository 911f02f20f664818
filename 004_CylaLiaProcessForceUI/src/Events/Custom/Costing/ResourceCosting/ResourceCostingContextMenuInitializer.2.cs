/*
 * Adds a temporary "MultistructureOverheadCosts" entry to menu "1280" when the user right-clicks
 * one of six overhead cells in the resource costing costs matrix. Four conditions must all hold:
 * the header has a cost category code other than empty or "000", the configuration enables
 * multistructure costs, the row is a data row and the form is in OK or update mode. Before adding
 * the entry, it loads the document from the form and stores selection data in FormDataHolder under
 * the form UID. That data holds the document code, the converted cost type of the clicked line and
 * the overhead type and subtype derived from the column. The menu click handler reads this data
 * back. OnRightClickAfter removes the entry again, so it exists only while that context menu is
 * open.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // These are the only columns that get the entry. GetOverheadType and
            // GetOverheadSubtype map each of them to a distinct pair.
            List<string> eligibleColumnIds = new List<string>() {"fixOhCol", "fixOhOCol", "fixOhPCol", "varOhCol", "varOhOCol", "varOhPCol"};

            Form form = eventInfo.CurrentForm;
            DataSource formDatasources = form.DataSources;
            DBDataSources dbDs = formDatasources.DBDataSources;
            DBDataSource headerTable = dbDs.Item("@DORBEFEN_ORCT");
            DBDataSource rowTable = dbDs.Item("@DORBEFEN_RCT1");
            try
            {
                // Record 0 of the header data source is the form's single header record. The value
                // is trimmed before it is compared.
                string costCategoryCode = headerTable.GetValue("U_CostCategoryCode", 0).Trim();

                // The && chain short-circuits, so the configuration query runs only after the form
                // type and the category code have passed.
                if ((form.TypeEx == "DORBEFEN_RscCost") && (!string.IsNullOrEmpty(costCategoryCode)) && (costCategoryCode != "000") && IsMultistructureOverheadCostsEnabled())
                {
                    // Rows -1 and 0 carry no costs line. Matrix rows count from 1, while row data
                    // source indexes count from 0.
                    if ((eventInfo.Row == -1) || (eventInfo.Row == 0))
                        return;

                    // For example, a right-click on matrix row 3 gives index 2, which must be
                    // below rowTable.Size to reach a stored costs line.
                    int rowIndex = eventInfo.Row - 1;

                    if ((rowIndex < rowTable.Size) && (eventInfo.ItemUID == "RctCstMtx") && (eligibleColumnIds.Contains(eventInfo.ColUID)) && ((form.Mode == BoFormMode.fm_OK_MODE) || (form.Mode == BoFormMode.fm_UPDATE_MODE)))
                    {
                        // The document is created with an empty code and filled from the form's
                        // current values, not read from the database.
                        IResourceCosting resourceCostingDocument = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCosting) as IResourceCosting;

                        ((UIUDOBean) resourceCostingDocument).LoadFromForm(form);

                        // Positioning the costs collection makes Costs.U_CostType below read the
                        // clicked line.
                        resourceCostingDocument.Costs.SetCurrentLine(rowIndex);

                        // For example, a click in "varOhOCol" stores VariableOverhead with
                        // VariableOverheadOther, and "fixOhPCol" stores FixedOverhead with
                        // FixedOverheadPercent.
                        FormDataHolder.SetResource(form.UniqueID, "MultistructureOverheadCosts", new ResourceOverheadCostsSelectionData(resourceCostingDocument.Code, ResourceOverheadCostsManager.ConvertCostsTimeTypeRepresentation(resourceCostingDocument.Costs.U_CostType), GetOverheadType(eventInfo.ColUID), GetOverheadSubtype(eventInfo.ColUID)));

                        try
                        {
                            MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                            Menus subMenusCollection = menu.SubMenus;
                            MenuCreationParams menuCreationParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;

                            try
                            {
                                menuCreationParams.Type = BoMenuType.mt_STRING;
                                menuCreationParams.UniqueID = "MultistructureOverheadCosts";
                                menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_ResourceCostingForm_MultistructureOverheadCosts");
                                // Count + 1 places the entry after all existing entries of the
                                // menu.
                                menuCreationParams.Position = (subMenusCollection.Count + 1);
                                menuCreationParams.Enabled = true;

                                // Any failure while creating or adding the entry is swallowed. The
                                // right-click continues without the entry, but the selection data
                                // stays stored.
                                subMenusCollection.AddEx(menuCreationParams);
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menuCreationParams);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(subMenusCollection);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menu);
                            }
                        }
                        catch { }
                    }
                }
            }
            finally
            {
                // The data source and form references are released in reverse order of acquisition
                // on every path, including the early return for rows -1 and 0.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rowTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(headerTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDatasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// This runs after every right-click on the form, whether or not an entry was added. The
        /// Exists check makes it a no-op when there is nothing to remove.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                Menus subMenusCollection = menu.SubMenus;

                try
                {
                    if (subMenusCollection.Exists("MultistructureOverheadCosts"))
                        subMenusCollection.RemoveEx("MultistructureOverheadCosts");
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(subMenusCollection);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menu);
                }
            }
            catch { }
        }

        /// <summary>
        /// Columns starting with "fixOh" map to fixed overhead and those starting with "varOh" to
        /// variable overhead. Any other column gives None, but OnRightClickBefore passes only the
        /// six eligible ones.
        /// </summary>
        private OverheadType GetOverheadType(string columnId)
        {
            if ((columnId == "fixOhCol") || (columnId == "fixOhOCol") || (columnId == "fixOhPCol"))
                return OverheadType.FixedOverhead;
            else if ((columnId == "varOhCol") || (columnId == "varOhOCol") || (columnId == "varOhPCol"))
                return OverheadType.VariableOverhead;
            else
                return OverheadType.None;
        }

        /// <summary>
        /// Each of the six columns maps to its own subtype. The plain, "O" and "P" variants select
        /// the base, other and percent subtypes.
        /// </summary>
        private OverheadSubtype GetOverheadSubtype(string columnId)
        {
            if (columnId == "fixOhCol")
                return OverheadSubtype.FixedOverhead;
            else if (columnId == "fixOhOCol")
                return OverheadSubtype.FixedOverheadOther;
            else if (columnId == "varOhCol")
                return OverheadSubtype.VariableOverhead;
            else if (columnId == "varOhOCol")
                return OverheadSubtype.VariableOverheadOther;
            else if (columnId == "fixOhPCol")
                return OverheadSubtype.FixedOverheadPercent;
            else if (columnId == "varOhPCol")
                return OverheadSubtype.VariableOverheadPercent;
            else
                return OverheadSubtype.None;
        }

        private bool IsMultistructureOverheadCostsEnabled()
        {
            QueryManager configQueryManager = new QueryManager();

            configQueryManager.SimpleTableName = "@DORBEFEN_CONFIG";
            configQueryManager.SetSimpleResultFields(new string[] {"U_UseMultiFixVarCost"});

            using (CTRecordset configRecordset = configQueryManager.ExecuteSimpleParameters(""))
            {
                if (configRecordset.RecordCount == 0)
                    return false;
                else
                    return configRecordset.Fields.Item("U_UseMultiFixVarCost").Value == "Y";
            }
        }
    }
}
