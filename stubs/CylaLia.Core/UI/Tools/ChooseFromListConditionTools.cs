// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Conditions for choose-from-lists built from lists of values.
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class ChooseFromListConditionTools
    {
        /// <summary>The field equals one of the values.</summary>
        public static Conditions AddOrConditions(this string[] values, string alias)
        {
            return AddConditions(values, alias, BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR);
        }

        /// <summary>One condition per value on the field, joined by the relationship given.</summary>
        public static Conditions AddConditions(string[] values, string alias, BoConditionOperation operation, BoConditionRelationship relationship)
        {
            Conditions conditions = (Conditions)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
            for (int i = 0; i < values.Length; i++)
            {
                Condition condition = conditions.Add();
                condition.Alias = alias;
                condition.Operation = operation;
                condition.CondVal = values[i];
                if (i < values.Length - 1) condition.Relationship = relationship;
            }
            return conditions;
        }

        public static Conditions AddConditions(string[] values, string alias)
        {
            return AddOrConditions(values, alias);
        }
    }
}
