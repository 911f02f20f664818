/*
 * Builds SAP Business One choose-from-list filter conditions for plant maintenance lookups of
 * fixed assets, categories, point-type classes and maintainable items. The three list-based
 * methods fetch permitted codes from MaintenanceOrderTools and turn them into one "Code equals"
 * condition per code, joined by OR and wrapped in an outer bracket. When the fetch returns no
 * codes, they either add a single Code = "" condition or return an empty collection, which leaves
 * the list unfiltered. Each call returns a new Conditions object that the caller attaches to its
 * list.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    [Log]
    partial class PlantMaintenanceTools
    {
        /// <summary>
        /// Builds one condition whose field and value depend on IsFixedAssetEnabled: ItemType = "F"
        /// when it returns true, otherwise AssetItem = "Y".
        /// </summary>
        public static SAPbouiCOM.Conditions GetFixedAssetsChooseFromListConditions()
        {
            var isFAEnabled = IsFixedAssetEnabled();
            var conditions = new SAPbouiCOM.Conditions();
            var condition = conditions.Add();

            condition.Alias = isFAEnabled ? "ItemType" : "AssetItem";
            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            condition.CondVal = isFAEnabled ? "F" : "Y";

            return conditions;
        }

        public static SAPbouiCOM.Conditions GetCategoryChooseFromListConditions(string classCode, string entity)
        {
            // The empty first argument and the class and entity values are passed through
            // unchanged; the returned list is indexed below, so it must not be null.
            var requestedCategoryCodes = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderTools.GetCategories(string.Empty, classCode, entity);
            var elements = requestedCategoryCodes.Count;
            var conditions = new SAPbouiCOM.Conditions();
            if (elements == 0)
            {
                // With no codes and no class given, no condition is added, so the list shows every
                // category; with a class given, the list is narrowed to an empty Code instead.
                if (!string.IsNullOrWhiteSpace(classCode))
                {
                    var condition = conditions.Add();
                    condition.Alias = "Code";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = "";
                }
                return conditions;

            }
            else
            {
                for (int i = 0; i < elements; i++)
                {
                    var condition = conditions.Add();

                    // Each code gets its own bracket pair; the first also opens an outer bracket
                    // and the last closes it. For codes A, B and C this yields ((Code=A) OR
                    // (Code=B) OR (Code=C)).
                    condition.BracketOpenNum = 1;

                    if (i == 0)
                    {
                        condition.BracketOpenNum = condition.BracketOpenNum + 1;
                    }

                    condition.Alias = "Code";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = requestedCategoryCodes[i];

                    // With a single code, that one condition both opens and closes two brackets
                    // and sets no relationship.
                    condition.BracketCloseNum = 1;
                    if (i == elements - 1)
                    {
                        condition.BracketCloseNum = condition.BracketCloseNum + 1;
                    }
                    else
                    {
                        // Only conditions before the last set OR; the last leaves Relationship at
                        // its default, so nothing dangles after the group.
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                    }
                }
                return conditions;
            }
        }

        public static SAPbouiCOM.Conditions GetPointTypeClassChooseFromListConditions(string pointType, string entity)
        {
            var classes = new List<string>();
            // A blank point type lists all classes for the entity; otherwise only the classes
            // linked to that point type are offered.
            classes = string.IsNullOrWhiteSpace(pointType)
                ? CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderTools.GetClasses(string.Empty, entity)
                : CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderTools.GetPointTypeClasses(string.Empty, pointType);
            var elements = classes.Count;
            var conditions = new SAPbouiCOM.Conditions();
            // Unlike the category and item filters, an empty result here always adds Code = "",
            // whether or not a point type was given, so the list is never left unfiltered.
            if (elements == 0)
            {
                var condition = conditions.Add();
                condition.Alias = "Code";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = "";
                return conditions;

            }
            else
            {
                for (int i = 0; i < elements; i++)
                {
                    var condition = conditions.Add();

                    condition.BracketOpenNum = 1;

                    if (i == 0)
                    {
                        condition.BracketOpenNum = condition.BracketOpenNum + 1;
                    }

                    condition.Alias = "Code";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = classes[i];

                    condition.BracketCloseNum = 1;
                    if (i == elements - 1)
                    {
                        condition.BracketCloseNum = condition.BracketCloseNum + 1;
                    }
                    else
                    {
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                    }
                }
                return conditions;
            }
        }

        /// <summary>
        /// The empty-string defaults for emType and miCode are forwarded to GetMaintainableItems
        /// together with a fixed false flag and an empty first argument.
        /// </summary>
        public static SAPbouiCOM.Conditions GetMaintenableItemChooseFromListConditions(string classCode, string categoryCode, string emType = "", string miCode = "")
        {
            var requestedMaintenableItemCodes = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderTools.GetMaintainableItems(string.Empty, false, classCode, categoryCode, emType, miCode);
            var elements = requestedMaintenableItemCodes.Count;
            var conditions = new SAPbouiCOM.Conditions();
            if (elements == 0)
            {
                // No condition is added only when both class and category are blank, which leaves
                // every maintainable item selectable; if either is set, an empty result narrows
                // the list to an empty Code.
                if (!string.IsNullOrWhiteSpace(classCode) || !string.IsNullOrWhiteSpace(categoryCode))
                {
                    var condition = conditions.Add();
                    condition.Alias = "Code";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = "";
                }
                return conditions;

            }
            else
            {
                // Same bracket and OR layout as the category filter; two codes X and Y give
                // ((Code=X) OR (Code=Y)).
                for (int i = 0; i < elements; i++)
                {
                    var condition = conditions.Add();

                    condition.BracketOpenNum = 1;

                    if (i == 0)
                    {
                        condition.BracketOpenNum = condition.BracketOpenNum + 1;
                    }

                    condition.Alias = "Code";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = requestedMaintenableItemCodes[i];

                    condition.BracketCloseNum = 1;
                    if (i == elements - 1)
                    {
                        condition.BracketCloseNum = condition.BracketCloseNum + 1;
                    }
                    else
                    {
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                    }
                }
                return conditions;
            }
        }

    }
}
