/*
 * Builds SAP Business One UI choose-from-list condition sets that limit a list's Code column to
 * the codes returned by lookups in MaintenanceOrderTools. All three methods follow one pattern:
 * fetch the matching codes, return an empty collection when nothing matched and no filter was
 * given, or else chain one Code equality per code with OR inside an outer bracket. Each call
 * creates a new Conditions object, so callers can attach the result to a choose-from-list.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    internal partial class PlantMaintenanceTools
    {
        /// <summary>
        /// The templateCode parameter is optional and is passed to the lookup as an empty string
        /// when omitted.
        /// </summary>
        public static SAPbouiCOM.Conditions GetMaintenanceOrderTemplateChooseFromListConditions(string classCode, string categoryCode, string templateCode = "")
        {
            try
            {
                // The leading empty string is passed as the lookup's first argument, and the
                // class, category and template codes follow it.
                var codes = MaintenanceOrderTools.GetMaintenanceOrderTemplates("", classCode, categoryCode, templateCode);

                var count = codes.Count;

                SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();

                if (count == 0)
                {
                    // An empty Conditions collection would leave the list unfiltered, so when a
                    // filter was given a single Code equal to empty string condition is added
                    // instead.
                    if (!string.IsNullOrWhiteSpace(classCode) || !string.IsNullOrWhiteSpace(categoryCode))
                    {
                        SAPbouiCOM.Condition condition = conditions.Add();
                        condition.Alias = "Code";
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = "";
                    }

                    return conditions;
                }

                for (int i = 0; i < count; i++)
                {
                    SAPbouiCOM.Condition condition = conditions.Add();
                    // Each code sits in its own bracket pair. The first also opens the outer
                    // bracket and the last closes it. For codes A, B and C the result reads
                    // ((Code=A) OR (Code=B) OR (Code=C)).
                    condition.BracketOpenNum = 1;

                    if (i == 0) condition.BracketOpenNum++;

                    condition.Alias = "Code";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = codes[i];
                    condition.BracketCloseNum = 1;

                    // Only non-last conditions get an OR relationship, so no dangling relationship
                    // follows the final condition. With one code, that condition gets two open and
                    // two close brackets.
                    if (i == count - 1)
                        condition.BracketCloseNum++;
                    else
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }

                return conditions;
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, keeping its stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Works like the template method, but the lookup returns EM type codes filtered by three
        /// codes.
        /// </summary>
        public static SAPbouiCOM.Conditions GetEMTypeChooseFromListConditions(string miClassCode, string miCategoryCode, string miCode)
        {
            try
            {
                var codes = MaintenanceOrderTools.GetEMTypes("", miClassCode, miCategoryCode, miCode);

                var count = codes.Count;

                SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
                if (count == 0)
                {
                    // Any one of the three codes being non-blank is enough to add the empty-code
                    // condition when the lookup returned nothing.
                    if (!string.IsNullOrWhiteSpace(miClassCode) || !string.IsNullOrWhiteSpace(miCategoryCode) || !string.IsNullOrWhiteSpace(miCode))
                    {
                        SAPbouiCOM.Condition condition = conditions.Add();
                        condition.Alias = "Code";
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = "";
                    }

                    return conditions;
                }

                for (int i = 0; i < count; i++)
                {
                    SAPbouiCOM.Condition condition = conditions.Add();
                    condition.BracketOpenNum = 1;

                    if (i == 0) condition.BracketOpenNum++;

                    condition.Alias = "Code";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = codes[i];
                    condition.BracketCloseNum = 1;

                    if (i == count - 1)
                        condition.BracketCloseNum++;
                    else
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }

                return conditions;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same pattern as the other two methods, filtered by a single class code.
        /// </summary>
        public static SAPbouiCOM.Conditions GetMaterialListChooseFromListConditions(string classCode)
        {
            try
            {
                var codes = MaintenanceOrderTools.GetMaterialsList("", classCode);

                var count = codes.Count;

                SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();

                if (count == 0)
                {
                    // If classCode is blank and no materials came back, no condition is added, so
                    // the list is not restricted.
                    if (!string.IsNullOrWhiteSpace(classCode))
                    {
                        SAPbouiCOM.Condition condition = conditions.Add();
                        condition.Alias = "Code";
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = "";
                    }

                    return conditions;
                }

                for (int i = 0; i < count; i++)
                {
                    SAPbouiCOM.Condition condition = conditions.Add();
                    condition.BracketOpenNum = 1;

                    if (i == 0) condition.BracketOpenNum++;

                    condition.Alias = "Code";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = codes[i];
                    condition.BracketCloseNum = 1;

                    if (i == count - 1)
                        condition.BracketCloseNum++;
                    else
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }

                return conditions;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
