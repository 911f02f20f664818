/*
 * Holds a flat, freely mutable set of filter values, mostly paired From/To bounds, and does no
 * filtering itself. Each value sits in a private field behind a property that reads and writes it
 * unchanged. Instances share no state, no call order is required, and a value that is never set
 * keeps its field default.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSelectionCriteria
{
    /// <summary>
    /// Sealed and internal, so it can't be subclassed and is visible only inside its assembly.
    /// Nothing here checks that a From bound is not above its To bound.
    /// </summary>
    internal sealed class MORSelectorArguments
    {
        /// <summary>
        /// Document number bounds are ints, so an unset bound reads as 0, and a reader can't tell
        /// an explicit 0 from a value that was never set.
        /// </summary>
        int _fromDocNum;
        int _toDocNum;
        /// <summary>
        /// Dates are kept as strings, not DateTime. No format is parsed or checked here, and an
        /// unset date reads as an empty string.
        /// </summary>
        string _fromRequiredDate = string.Empty;
        string _toRequiredDate = string.Empty;
        string _fromPlannedStartDate = string.Empty;
        string _toPlannedStartDate = string.Empty;
        string _fromPlannedEndDate = string.Empty;
        string _toPlannedEndDate = string.Empty;
        /// <summary>
        /// Every string field starts as string.Empty rather than null, so an unset value still
        /// reads as a non-null string. A null passed to a setter is stored as given.
        /// </summary>
        string _distributionRulesFrom = string.Empty;
        string _distributionRulesTo = string.Empty;
        string _distributionRules1From = string.Empty;
        string _distributionRules1To = string.Empty;
        string _distributionRules2From = string.Empty;
        string _distributionRules2To = string.Empty;
        string _distributionRules3From = string.Empty;
        string _distributionRules3To = string.Empty;
        string _distributionRules4From = string.Empty;
        string _distributionRules4To = string.Empty;
        string _projectFrom = string.Empty;
        string _projectTo = string.Empty;
        string _salesOrderNumberFrom = string.Empty;
        string _salesOrderNumerTo = string.Empty;
        string _cardCodeFrom = string.Empty;
        string _cardCodeTo = string.Empty;
        string _series = string.Empty;
        /// <summary>
        /// Statuses is a single string even though its name is plural, like Warehouses and the item
        /// group fields. How several values would be packed into it is not decided by this class.
        /// </summary>
        string _statuses = string.Empty;
        string _resourceCodeFrom = string.Empty;
        string _resourceCodeTo = string.Empty;
        string _resourceGroup = string.Empty;
        string _itemCodePart1From = string.Empty;
        string _itemCodePart1To = string.Empty;
        string _itemCodePart2From = string.Empty;
        string _itemCodePart2To = string.Empty;
        string _warehouses = string.Empty;
        string _itemGroupCodesPart1 = string.Empty;
        string _itemGroupCodesPart2 = string.Empty;
        string _itemsProps = string.Empty;


        /// <summary>
        /// Each property passes straight through to its field, with no trimming, range check or
        /// change notification, so values come back exactly as stored.
        /// </summary>
        public int FromDocNum { get => _fromDocNum; set => _fromDocNum = value; }
        public int ToDocNum { get => _toDocNum; set => _toDocNum = value; }
        public string FromRequiredDate { get => _fromRequiredDate; set => _fromRequiredDate = value; }
        public string ToRequiredDate { get => _toRequiredDate; set => _toRequiredDate = value; }
        public string FromPlannedStartDate { get => _fromPlannedStartDate; set => _fromPlannedStartDate = value; }
        public string ToPlannedStartDate { get => _toPlannedStartDate; set => _toPlannedStartDate = value; }
        public string FromPlannedEndDate { get => _fromPlannedEndDate; set => _fromPlannedEndDate = value; }
        public string ToPlannedEndDate { get => _toPlannedEndDate; set => _toPlannedEndDate = value; }
        public string DistributionRulesFrom { get => _distributionRulesFrom; set => _distributionRulesFrom = value; }
        public string DistributionRulesTo { get => _distributionRulesTo; set => _distributionRulesTo = value; }
        public string DistributionRules1From { get => _distributionRules1From; set => _distributionRules1From = value; }
        public string DistributionRules1To { get => _distributionRules1To; set => _distributionRules1To = value; }
        public string DistributionRules2From { get => _distributionRules2From; set => _distributionRules2From = value; }
        public string DistributionRules2To { get => _distributionRules2To; set => _distributionRules2To = value; }
        public string DistributionRules3From { get => _distributionRules3From; set => _distributionRules3From = value; }
        public string DistributionRules3To { get => _distributionRules3To; set => _distributionRules3To = value; }
        public string DistributionRules4From { get => _distributionRules4From; set => _distributionRules4From = value; }
        public string DistributionRules4To { get => _distributionRules4To; set => _distributionRules4To = value; }
        public string ProjectFrom { get => _projectFrom; set => _projectFrom = value; }
        public string ProjectTo { get => _projectTo; set => _projectTo = value; }
        public string SalesOrderNumberFrom { get => _salesOrderNumberFrom; set => _salesOrderNumberFrom = value; }
        /// <summary>
        /// This property reads and writes _salesOrderNumerTo, whose spelling differs from the
        /// property name, so a search for the field by the property's spelling will miss it.
        /// </summary>
        public string SalesOrderNumberTo { get => _salesOrderNumerTo; set => _salesOrderNumerTo = value; }
        public string CardCodeFrom { get => _cardCodeFrom; set => _cardCodeFrom = value; }
        public string CardCodeTo { get => _cardCodeTo; set => _cardCodeTo = value; }
        public string Series { get => _series; set => _series = value; }
        public string Statuses { get => _statuses; set => _statuses = value; }
        public string ResourceCodeFrom { get => _resourceCodeFrom; set => _resourceCodeFrom = value; }
        public string ResourceCodeTo { get => _resourceCodeTo; set => _resourceCodeTo = value; }
        public string ResourceGroup { get => _resourceGroup; set => _resourceGroup = value; }
        public string ItemCodePart1From { get => _itemCodePart1From; set => _itemCodePart1From = value; }
        public string ItemCodePart1To { get => _itemCodePart1To; set => _itemCodePart1To = value; }
        public string ItemCodePart2From { get => _itemCodePart2From; set => _itemCodePart2From = value; }
        public string ItemCodePart2To { get => _itemCodePart2To; set => _itemCodePart2To = value; }
        public string Warehouses { get => _warehouses; set => _warehouses = value; }
        public string ItemGroupCodesPart1 { get => _itemGroupCodesPart1; set => _itemGroupCodesPart1 = value; }
        public string ItemGroupCodesPart2 { get => _itemGroupCodesPart2; set => _itemGroupCodesPart2 = value; }
        /// <summary>
        /// ItemsProps is one string like the rest, and nothing here restricts what it holds.
        /// </summary>
        public string ItemsProps { get => _itemsProps; set => _itemsProps = value; }
    }
}
