/*
 * Adds a temporary "multistructure overhead costs" entry to the right-click menu under menu item
 * "1280" when the user right-clicks one of six overhead columns in the costs matrix of the
 * resource costing form, and removes it again in the after-event. Before adding the entry, it
 * checks the header cost category, a configuration flag, the clicked row and the form mode. It
 * then loads the document from the form and moves to the clicked line. It stores a selection
 * record, made of the resource code, cost type, overhead type and subtype, under the form's unique
 * ID and the same key that serves as the menu UID. COM objects taken from the form and the
 * application are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.ExceptionHandling;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.Licence.UI;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using CylaLia.Core.Translations;
using SAPDatabase = CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.MainMenu;
using SAPbouiCOM;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only right-clicks on these six column IDs add the entry, and each maps to an
                // overhead type and subtype through the two helpers below.
                List<string> overheadCostsColumnIds = new List<string>
                {
                    "fixOhCol",
                    "fixOhOCol",
                    "fixOhPCol",
                    "varOhCol",
                    "varOhOCol",
                    "varOhPCol",
                };

                var form = eventInfo.CurrentForm;
                var dataSources = form.DataSources;
                var dbDataSources = dataSources.DBDataSources;
                var header = dbDataSources.Item("@DORBEFEN_ORCT");
                var costsDB = dbDataSources.Item("@DORBEFEN_RCT1");

                try
                {
                    string costCategoryCode = header.GetValue("U_CostCategoryCode", 0).Trim();

                    // The configuration query is the last condition, so the database is only read
                    // once the form type and a cost category other than empty or "000" have
                    // passed.
                    if (form.TypeEx == "DORBEFEN_RscCost"
                        && !String.IsNullOrEmpty(costCategoryCode) && costCategoryCode != "000"
                        && this.IsMultistructureOverheadCostsEnabled())
                    {
                        // Rows -1 and 0 do not point at a data line, because matrix data rows
                        // start at 1.
                        if (eventInfo.Row == -1 || eventInfo.Row == 0)
                            return;

                        int lineIndex = eventInfo.Row - 1;

                        // The size check skips rows that have no data source line, and the mode
                        // check limits the entry to OK or update mode, excluding add and find.
                        if (lineIndex < costsDB.Size && eventInfo.ItemUID == "RctCstMtx" && overheadCostsColumnIds.Contains(eventInfo.ColUID) &&
                            (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                            )
                        {
                            IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(ObjectTypes.ProcessForce_ResourceCosting) as IResourceCosting;
                            resourceCosting.LoadFromForm(form);
                            // Moves the costs collection to the clicked line, so U_CostType below
                            // is read from that line and not from another one.
                            resourceCosting.Costs.SetCurrentLine(lineIndex);

                            // The key matches the menu UID added below, and the record is scoped
                            // to this form instance through its unique ID.
                            FormDataHolder.SetResource(form.UniqueID, "MultistructureOverheadCosts",
                                new ResourceOverheadCostsSelectionData(
                                    resourceCosting.Code,
                                    ResourceOverheadCostsManager.ConvertCostsTimeTypeRepresentation(resourceCosting.Costs.U_CostType),
                                    GetOverheadType(eventInfo.ColUID),
                                    GetOverheadSubtype(eventInfo.ColUID)
                                    )
                                );

                            // Any failure while adding the menu entry is swallowed, so the
                            // selection record stored above stays in place and the right-click
                            // goes on.
                            try
                            {
                                MenuItem menu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                                Menus subMenus = menu.SubMenus;

                                MenuCreationParams speedButton = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                                try
                                {
                                    speedButton.Type = BoMenuType.mt_STRING;
                                    speedButton.UniqueID = "MultistructureOverheadCosts";
                                    speedButton.String = Translation.GetTranslatedMessage("DORBEFEN_ResourceCostingForm_MultistructureOverheadCosts");
                                    // Count + 1 appends the entry after the existing sub-items.
                                    speedButton.Position = subMenus.Count + 1;
                                    speedButton.Enabled = true;
                                    subMenus.AddEx(speedButton);
                                }
                                finally
                                {
                                    // Released in the reverse order of acquisition.
                                    Memory.ReleaseComObject(speedButton);
                                    Memory.ReleaseComObject(subMenus);
                                    Memory.ReleaseComObject(menu);
                                }
                            }
                            catch{ }
                        }
                    }
                }
                finally
                {
                    // Runs on every exit path, including the early return for rows -1 and 0,
                    // because that return is inside this try.
                    Memory.ReleaseComObject(costsDB);
                    Memory.ReleaseComObject(header);
                    Memory.ReleaseComObject(dbDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
               // A bare throw rethrows the exception with its original stack trace.
               throw;
            }
        }

        /// <summary>
        /// Removes the entry after every right-click, whether or not the before handler added it,
        /// so it never lingers into menus opened on other columns or forms.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                try
                {
                    MenuItem menu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                    Menus subMenus = menu.SubMenus;

                    try
                    {
                        // The Exists check avoids calling RemoveEx when the before handler skipped
                        // adding the entry.
                        if (subMenus.Exists("MultistructureOverheadCosts"))
                            subMenus.RemoveEx("MultistructureOverheadCosts");
                    }
                    finally
                    {
                        Memory.ReleaseComObject(subMenus);
                        Memory.ReleaseComObject(menu);
                    }
                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps the three "fix" column IDs to fixed overhead and the three "var" IDs to variable
        /// overhead, and returns None for any other ID.
        /// </summary>
        private OverheadType GetOverheadType(string columnId)
        {
            if (columnId == "fixOhCol" || columnId == "fixOhOCol" ||
                    columnId == "fixOhPCol")
            {
                return OverheadType.FixedOverhead;
            }
            else if (columnId == "varOhCol" || columnId == "varOhOCol" ||
                    columnId == "varOhPCol")
            {
                return OverheadType.VariableOverhead;
            }

            return OverheadType.None;
        }
        /// <summary>
        /// Each of the six columns gets its own subtype: the "Col" IDs are hours based, the "OCol"
        /// IDs are cost based and the "PCol" IDs are process based, and any other ID returns None.
        /// </summary>
        private OverheadSubtype GetOverheadSubtype(string columnId)
        {
            if (columnId == "fixOhCol")
            {
                return OverheadSubtype.FixedOverheadHoursBased;
            }
            else if (columnId == "fixOhOCol")
            {
                return OverheadSubtype.FixedOverheadCostBased;
            }
            else if (columnId == "varOhCol")
            {
                return OverheadSubtype.VariableOverheadHoursBased;
            }
            else if (columnId == "varOhOCol")
            {
                return OverheadSubtype.VariableOverheadCostBased;
            }
            else if (columnId == "fixOhPCol")
            {
                return OverheadSubtype.FixedOverheadProcessBased;
            }
            else if(columnId == "varOhPCol")
            {
                return OverheadSubtype.VariableOverheadProcessBased;
            }

            return OverheadSubtype.None;
        }      

        /// <summary>
        /// Reads U_UseMultiFixVarCost from the configuration table on every qualifying right-click,
        /// with no caching.
        /// </summary>
        private bool IsMultistructureOverheadCostsEnabled()
        {
            var configManager = new SAPDatabase.QueryManager();

            configManager.SimpleTableName = "@DORBEFEN_CONFIG";
            configManager.SetSimpleResultFields("U_UseMultiFixVarCost");

            using (var recordSet = configManager.ExecuteSimpleParameters(""))
            {
                // Returns false when there is no configuration record, and otherwise compares only
                // the first record's value with "Y".
                if (recordSet.RecordCount == 0)
                    return false;

                return recordSet.Fields.Item("U_UseMultiFixVarCost").Value == "Y";
            }
        }
    }
}
