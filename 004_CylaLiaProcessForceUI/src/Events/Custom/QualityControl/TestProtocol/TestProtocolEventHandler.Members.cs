using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    partial class TestProtocolEventHandler
    {
        // The conditions of the resource and item choose-from-lists, as the QC test screen sets
        // them (QualityControlTestTools.GetQcResourceConditions / GetQcItemConditions), with the
        // QC resource and QC item groups read from the configuration.
        private static Conditions GetQcResourceConditions()
        {
            Conditions conditions = new Conditions();
            Condition condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "ItmsGrpCod";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_CONFIG", "U_QcRscGrp").ToString();
            condition.BracketCloseNum = 1;
            return conditions;
        }

        private static Conditions GetQcItemConditions()
        {
            Conditions conditions = new Conditions();
            Condition group = conditions.Add();
            group.BracketOpenNum = 2;
            group.Alias = "ItmsGrpCod";
            group.Operation = BoConditionOperation.co_EQUAL;
            group.CondVal = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_CONFIG", "U_QcItmGrp").ToString();
            group.BracketCloseNum = 1;
            group.Relationship = BoConditionRelationship.cr_AND;
            Condition purchase = conditions.Add();
            purchase.BracketOpenNum = 1;
            purchase.Alias = "PrchseItem";
            purchase.Operation = BoConditionOperation.co_EQUAL;
            purchase.CondVal = "Y";
            purchase.BracketCloseNum = 2;
            return conditions;
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    partial class TestProtocolEventHandler
    {
        // The sort order of the next column-title sort of the test properties and item properties
        // matrices, which the constructor sets ascending and the title double click passes by ref
        // to FormTools.SortMatriOrGrid.
        private BoGridSortType TestPropertiesSortType;
        private BoGridSortType ItemPropertiesSortType;
    }
}
