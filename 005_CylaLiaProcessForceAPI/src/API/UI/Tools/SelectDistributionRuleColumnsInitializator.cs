using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    /// <summary>
    /// Sets up the distribution rule columns of a UDO's form, as the distribution rule selection form
    /// sets up its own code column: each visible matrix column bound to a dimension field (U_OcrCode,
    /// U_OcrCode2 ... U_OcrCode5) of one of the UDO's tables, and each visible grid column of that
    /// name, that has no choose-from-list of its own gets the list of the active distribution rules of
    /// its dimension (CFLOcrCode, CFLOcrCode2 ...; alias OcrCode). The screens hide the columns of
    /// inactive dimensions before.
    /// </summary>
    public static class SelectDistributionRuleColumnsInitializator
    {
        private const string DistributionRuleObjectType = "62";

        public static void InitDistributionRuleColumns(IUDOBean udo, ref Form form)
        {
            var bean = udo as UDOBean;
            if (bean == null || form == null)
            {
                return;
            }
            var tables = new List<string> { "@" + bean.TableName };
            tables.AddRange(bean.Childs.Values.Select(p => "@" + p.TableName));
            foreach (Item item in form.Items)
            {
                if (item.Specific is Matrix matrix)
                {
                    foreach (Column column in matrix.Columns)
                    {
                        if (column.Visible && string.IsNullOrEmpty(column.ChooseFromListUID) && column.DataBind.DataBound
                            && tables.Contains(column.DataBind.TableName) && Dimension(column.DataBind.Alias) > 0)
                        {
                            column.ChooseFromListUID = DimensionList(form, Dimension(column.DataBind.Alias));
                            column.ChooseFromListAlias = "OcrCode";
                        }
                    }
                }
                else if (item.Specific is SAPbouiCOM.Grid grid)
                {
                    foreach (GridColumn gridColumn in grid.Columns)
                    {
                        var column = gridColumn as EditTextColumn;
                        if (column != null && column.Visible && string.IsNullOrEmpty(column.ChooseFromListUID) && Dimension(column.UniqueID) > 0)
                        {
                            column.ChooseFromListUID = DimensionList(form, Dimension(column.UniqueID));
                            column.ChooseFromListAlias = "OcrCode";
                        }
                    }
                }
            }
        }

        /// <summary>The dimension of a distribution rule field (U_OcrCode is 1, U_OcrCode2 is 2 ...), else 0.</summary>
        private static int Dimension(string field)
        {
            if (field == "U_OcrCode")
            {
                return 1;
            }
            int dimension;
            return field != null && field.StartsWith("U_OcrCode") && int.TryParse(field.Substring(9), out dimension)
                && dimension >= 2 && dimension <= 5 ? dimension : 0;
        }

        /// <summary>The form's list of the active distribution rules of the dimension, added if the form has none.</summary>
        private static string DimensionList(Form form, int dimension)
        {
            string uid = dimension == 1 ? "CFLOcrCode" : "CFLOcrCode" + dimension;
            if (form.ChooseFromLists.Cast<ChooseFromList>().Any(p => p.UniqueID == uid))
            {
                return uid;
            }
            var creation = new ChooseFromListCreationParams { UniqueID = uid, ObjectType = DistributionRuleObjectType };
            ChooseFromList list = form.ChooseFromLists.Add(creation);
            Conditions conditions = list.GetConditions();
            Condition condition = conditions.Add();
            condition.Alias = "DimCode";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = dimension.ToString();
            condition.Relationship = BoConditionRelationship.cr_AND;
            condition = conditions.Add();
            condition.Alias = "Active";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = "Y";
            list.SetConditions(conditions);
            return uid;
        }
    }
}
