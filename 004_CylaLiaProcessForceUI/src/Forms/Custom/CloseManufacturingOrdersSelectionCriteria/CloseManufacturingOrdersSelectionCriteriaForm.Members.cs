using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrdersSelectionCriteria
{
    public partial class CloseManufacturingOrdersSelectionCriteriaForm
    {
        // The screen's SQL templates, one per criterion. No code reads them (the criteria go to the
        // next screen as MORSelectorArguments) and their text stands in no file, so they stay unset.
        private static readonly string _queryTemplateMain;
        private static readonly string _queryTemplateManufacturingOrderDocNumbers;
        private static readonly string _queryTemplateRequiredDates;
        private static readonly string _queryTemplatePlannedStartDates;
        private static readonly string _queryTemplatePlannedEndDates;
        private static readonly string _queryTemplateDistributionRules;
        private static readonly string _queryTemplateDistributionRules1;
        private static readonly string _queryTemplateDistributionRules2;
        private static readonly string _queryTemplateDistributionRules3;
        private static readonly string _queryTemplateDistributionRules4;
        private static readonly string _queryTemplateProjects;
        private static readonly string _queryTemplateSalesOrderNumbers;
        private static readonly string _qtResourceCodes;
        private static readonly string _qtResourceGroup;
        private static readonly string _queryTemplateCardCodes;
        private static readonly string _queryTemplateStatuses;
        private static readonly string _queryTemplateItemCodesPart1;
        private static readonly string _queryTemplateItemCodesPart2;
        private static readonly string _queryTemplateWhsCodesPart1;
        private static readonly string _queryTemplateWhsCodesPart2;
        private static readonly string _queryTemplateItemsGroupCodesPart1;
        private static readonly string _queryTemplateItemsGroupCodesPart2;

        // The endings of a range's two items ("morNo_f" / "morNo_t", see ItemUidToDbFieldMapping).
        private static readonly string _fromSuffix = "_f";
        private static readonly string _toSuffix = "_t";

        /// <summary>The database field a range item's choose-from-list returns (filled by the static constructor).</summary>
        public static Dictionary<string, string> ItemUidToDbFieldMapping;

        /// <summary>The warehouse grid's columns that get a translated caption (filled by the static constructor).</summary>
        private static Dictionary<string, string> columnNameToTranslationMessageMapping;

        // The warehouses the selection may cover, in the grid's columns (RowsHeader, Select, WhsCode, WhsName); the screen ticks them all.
        internal static readonly string whsQuery = @"SELECT 0 AS ""RowsHeader"", 'N' AS ""Select"", ""WhsCode"", ""WhsName"" FROM ""OWHS"" ORDER BY ""WhsCode""";
    }
}
