namespace CylaLia.ProcessForce.UI.Forms.Custom.MORSelectorSelectionCriteria
{
    public partial class MORSelectorSelectionCriteriaForm
    {
        // The screen's SQL templates, one per criterion. No code reads them (the criteria go to the
        // selector screen as MORSelectorArguments) and their text stands in no file, so they stay unset.
        private static readonly string _queryTemplateMain;
        private static readonly string _qtManufacturingOrderDocNumbers;
        private static readonly string _qtRequiredDates;
        private static readonly string _qtPlannedStartDates;
        private static readonly string _qtPlannedEndDates;
        private static readonly string _qtDistributionRules;
        private static readonly string _qtDistributionRules1;
        private static readonly string _qtDistributionRules2;
        private static readonly string _qtDistributionRules3;
        private static readonly string _qtDistributionRules4;
        private static readonly string _qtProjects;
        private static readonly string _qtSalesOrderNumbers;
        private static readonly string _qtResourceCodes;
        private static readonly string _qtResourceGroup;
        private static readonly string _qtCardCodes;
        private static readonly string _qtSeries;
        private static readonly string _qtStatuses;
        private static readonly string _qtItemCodesPart1;
        private static readonly string _qtItemCodesPart2;
        private static readonly string _qtWhsCodesPart1;
        private static readonly string _qtWhsCodesPart2;
        private static readonly string _qtItemsGroupCodesPart1;
        private static readonly string _qtItemsGroupCodesPart2;

        // The endings of a range's two items ("morNo_f" / "morNo_t", see ItemUidToDbFieldMapping).
        private static readonly string _fromSuffix = "_f";
        private static readonly string _toSuffix = "_t";

        // The warehouses the selection may cover: the same query as the close orders selection criteria screen.
        private readonly string whsQuery = CloseManufacturingOrdersSelectionCriteria.CloseManufacturingOrdersSelectionCriteriaForm.whsQuery;
    }
}
