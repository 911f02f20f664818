/*
 * Loads the costing figures for one manufacturing order and shows them on an SAP Business One
 * form. Retrieve runs three costing queries and fills a ManufacturingOrderData with header
 * details, material lines and resource lines. It then asks that object to recompute its header and
 * summary totals. Load must come after Retrieve: it writes those figures into the form's user data
 * sources and into three data tables that back matrices, then builds a colour layout for each
 * matrix row as CommonSetting XML. All form work runs while the form is frozen, and each COM
 * object fetched from the UI API is handed to Memory.ReleaseComObject in a finally block.
 */
using CylaLia.Core.DI.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    /// <summary>
    /// Holds the state that the retrieve and load phases share: the token and order id sent with
    /// every query, and the Data object that Retrieve fills and Load reads. One instance serves one
    /// order id.
    /// </summary>
    class DataManager
    {
        /// <summary>
        /// Colour values used by the layout code, written as given into the backColor and fontColor
        /// attributes of the CommonSetting XML or passed to the CommonSetting setters. Very Dark
        /// shades paint resource header rows, while Dark and Light shades alternate on odd and even
        /// detail rows. The column blocks are tan for descriptive columns, green for planned, blue
        /// for actual and orange for variance.
        /// </summary>
        private int VeryDarkGreenColor = 8107411;
        private int DarkGreenColor = 9293992;
        private int LightGreenColor = 14282722;
        private int VeryDarkBlueColor = 13217163;
        private int DarkBlueColor = 15057820;
        private int LightBlueColor = 16182238;
        private int VeryDarkOrangeColor = 7707864;
        private int DarkOrangeColor = 8630772;
        private int LightOrangeColor = 14018043;
        private int VeryDarkTanColor = 11257801;
        private int DarkTanColor = 12970218;
        private int LightTanColor = 13040639;
        /// <summary>
        /// Font colour for a variance above zero. FontGreenColor on the next line is used for a
        /// variance below zero. An exact zero gets neither.
        /// </summary>
        private int FontRedColor = 2503935;
        private int FontGreenColor = 6660187;
        /// <summary>
        /// Passed unchanged as the first argument of every CostingBaseQueries call made by the
        /// three retrieve methods.
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Order id sent to each query. RetrieveHeaderDetails also copies it into Header.DocumentId
        /// instead of reading that value from the record set.
        /// </summary>
        public int ManufacturingOrderId { get; set; }
        /// <summary>
        /// Created empty by the constructor. Retrieve replaces Header and Materials and appends to
        /// Resources, so Load always shows what the most recent Retrieve produced.
        /// </summary>
        public ManufacturingOrderData Data { get; set; }
        /// <summary>
        /// Only stores the token and order id and creates an empty data container. No query runs
        /// until Retrieve is called, so a freshly built instance has nothing for Load to show.
        /// </summary>
        public DataManager(string token, int morId)
        {
            this.Token = token;
            this.ManufacturingOrderId = morId;
            this.Data = new ManufacturingOrderData();
        }
        /// <summary>
        /// The order of steps matters. The three queries fill Header, Materials and Resources
        /// first, and only then are the header and summary totals recalculated, so the
        /// recalculation works on the freshly retrieved lines. Load reads Data.Header,
        /// Data.HeaderCosts, Data.Summary and the line lists, so this must run before it.
        /// </summary>
        public void Retrieve()
        {
            this.RetrieveHeaderDetails();
            this.RetrieveMaterialCosts();
            this.RetrieveResourceCosts();
            this.Data.RecalculateHeaderCosts();
            this.Data.RecalculateSummaryCosts();
        }

        /// <summary>
        /// Replaces Data.Header with a new object before reading anything. An order with no header
        /// record therefore ends up with a blank header instead of values left over from an earlier
        /// call.
        /// </summary>
        private void RetrieveHeaderDetails()
        {
            CylaLia.ProcessForce.API.Queries.CostingQueries.CostingBaseQueries query = new API.Queries.CostingQueries.CostingBaseQueries();
            using (var recordSet = query.GetCostedMorHeaderCosts(this.Token, this.ManufacturingOrderId))
            {
                this.Data.Header = new HeaderDetails();
                // An empty result returns here. The blank header has already been assigned, and
                // leaving the using block still disposes the record set.
                int recordCount = recordSet.RecordCount;
                if (recordCount == 0)
                    return;
                // Every record writes the same header fields, so when the query returns several
                // rows the last one read wins.
                for (int i = 0; i < recordCount; i++)
                {
                    // DocumentId comes from the constructor argument rather than from a result
                    // column, so it is set even if the query's own id differs in type.
                    this.Data.Header.DocumentId = this.ManufacturingOrderId;
                    // SeriesId and DocumentNo are turned into strings with ToString. The other
                    // fields are assigned straight from the field values, so their types must
                    // already match the HeaderDetails properties.
                    this.Data.Header.SeriesId = recordSet.Fields.Item("SeriesId").Value.ToString();
                    this.Data.Header.SeriesName = recordSet.Fields.Item("SeriesName").Value;
                    this.Data.Header.DocumentNo = recordSet.Fields.Item("DocumentNo").Value.ToString();
                    this.Data.Header.ItemCode = recordSet.Fields.Item("ItemCode").Value;
                    this.Data.Header.ItemName = recordSet.Fields.Item("ItemName").Value;
                    this.Data.Header.RevisionCode = recordSet.Fields.Item("RevisionCode").Value;
                    this.Data.Header.RevisionName = recordSet.Fields.Item("RevisionName").Value;
                    this.Data.Header.RoutingCode = recordSet.Fields.Item("RoutingCode").Value;
                    this.Data.Header.PlannedQuantity = recordSet.Fields.Item("PlannedQuantity").Value;
                    this.Data.Header.ActualQuantity = recordSet.Fields.Item("ActualQuantity").Value;
                    // Advances the cursor. Without it every pass would read the first record
                    // again.
                    recordSet.MoveNext();
                }
            }
        }
        /// <summary>
        /// Builds one MaterialCost per record, in query order. LoadMaterialCosts and
        /// ColorMaterialRows both rely on that order when they match matrix rows to list positions.
        /// The list is recreated before the empty check, so an order with no material rows ends
        /// with an empty list rather than null or stale lines.
        /// </summary>
        private void RetrieveMaterialCosts()
        {
            CylaLia.ProcessForce.API.Queries.CostingQueries.CostingBaseQueries query = new API.Queries.CostingQueries.CostingBaseQueries();
            using (var recordSet = query.GetCostedMorMaterialCosts(this.Token, this.ManufacturingOrderId))
            {
                this.Data.Materials = new List<MaterialCost>(1);
                int recordCount = recordSet.RecordCount;
                if (recordCount == 0)
                    return;
                for (int i = 0; i < recordCount; i++)
                {
                    MaterialCost data = new MaterialCost();
                    // Document and line identifiers are stored as strings whatever the column type
                    // is.
                    data.DocumentId = recordSet.Fields.Item("MORDocEntry").Value.ToString();
                    data.DocumentNo = recordSet.Fields.Item("MORDocNum").Value.ToString();
                    data.ItemType = recordSet.Fields.Item("MORXTbl_ItemType").Value.ToString();
                    data.DocumentLineNo = recordSet.Fields.Item("MORXU_LineNum").Value.ToString();
                    // Only the exact string "Y" marks a substitute. Any other value, such as "N",
                    // lower-case "y" or an empty string, gives false.
                    data.IsSubstitute = recordSet.Fields.Item("SubstituteUseFlag").Value.ToString() == "Y" ? true : false;
                    data.Sequence = recordSet.Fields.Item("Sequence").Value.ToString();
                    data.ItemCode = recordSet.Fields.Item("ItemCode").Value;
                    data.ItemName = recordSet.Fields.Item("ItemName").Value;
                    data.PlannedQuantity = Convert.ToDouble(recordSet.Fields.Item("PlannedQuantity").Value, System.Globalization.CultureInfo.InvariantCulture);
                    data.ActualQuantity = Convert.ToDouble(recordSet.Fields.Item("ActualQuantity").Value, System.Globalization.CultureInfo.InvariantCulture);
                    data.PlannedCost = Convert.ToDouble(recordSet.Fields.Item("PlannedCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    data.ActualCost = Convert.ToDouble(recordSet.Fields.Item("ActualCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    data.PlannedFixedOverheadCost = Convert.ToDouble(recordSet.Fields.Item("PlannedFixedOHCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    data.PlannedVariableOverheadCost = Convert.ToDouble(recordSet.Fields.Item("PlannedVariableOHCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    data.PlannedTotalCost = Convert.ToDouble(recordSet.Fields.Item("PlannedCostTotal").Value, System.Globalization.CultureInfo.InvariantCulture);
                    data.ActualTotalCost = Convert.ToDouble(recordSet.Fields.Item("ActualCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    this.Data.Materials.Add(data);
                    recordSet.MoveNext();
                }
            }
        }
        /// <summary>
        /// Maps the status text from the query by a case-sensitive prefix check. For example, "Not
        /// Started" gives NotStarted, "Started" gives Started, and "Finished" or an empty string
        /// gives Unknown. The two prefixes cannot both match, so the order of the checks does not
        /// change the result.
        /// </summary>
        private OperationStatus GetStatus(string status)
        {
            if (status.StartsWith("Not"))
                return OperationStatus.NotStarted;
            if (status.StartsWith("St"))
                return OperationStatus.Started;
            return OperationStatus.Unknown;
        }
        /// <summary>
        /// Turns a rate code into ResourceRateType by exact, case-sensitive match. Every unlisted
        /// code, including "fh" or an empty string, falls to Unknown.
        /// </summary>
        private ResourceRateType GetRate(string rate)
        {
            switch (rate)
            {
                case "FH":
                    return ResourceRateType.FixedHours;
                case "FM":
                    return ResourceRateType.FixedMinutes;
                case "FS":
                    return ResourceRateType.FixedSeconds;
                case "PPH":
                    return ResourceRateType.PiecesPerHour;
                case "PPM":
                    return ResourceRateType.PiecesPerMinute;
                case "PPS":
                    return ResourceRateType.PiecesPerSecond;
                case "HPP":
                    return ResourceRateType.HoursPerPiece;
                case "MPP":
                    return ResourceRateType.MinutesPerPiece;
                case "SPP":
                    return ResourceRateType.SecondsPerPiece;
                default:
                    return ResourceRateType.Unknown;
            }
        }
        /// <summary>
        /// Reads the code from the ResourceTimeType column into the enum by exact match. The
        /// object-returning overload further down does the reverse. Both must keep the same pairs
        /// so that a code round-trips, for example "RT" → Run → "RT". An unlisted code becomes
        /// Unknown here and "UN" there.
        /// </summary>
        private ResourceTimeType ConvertTimeType(string value)
        {
            switch (value)
            {
                case "QT":
                    return ResourceTimeType.Queue;
                case "RT":
                    return ResourceTimeType.Run;
                case "ST":
                    return ResourceTimeType.Setup;
                case "TT":
                    return ResourceTimeType.Stock;
                default:
                    return ResourceTimeType.Unknown;
            }
        }
        /// <summary>
        /// Turns the flat record set into one ResourceCost per operation resource. Records come in
        /// groups: a Queue record starts a new ResourceCost and fills its identifying fields, each
        /// record then fills the Times slot for its own time type, and the Stock record appends the
        /// finished object to Data.Resources. For example, four records in the order Queue, Run,
        /// Setup, Stock produce one list entry with all four time slots filled.
        /// </summary>
        private void RetrieveResourceCosts()
        {
            CylaLia.ProcessForce.API.Queries.CostingQueries.CostingBaseQueries query = new API.Queries.CostingQueries.CostingBaseQueries();
            using (var recordSet = query.GetCostedMorResourceCosts(this.Token, this.ManufacturingOrderId))
            {
                // Unlike the material method, Data.Resources is not replaced here; entries are
                // added to whatever list the container already holds.
                int recordCount = recordSet.RecordCount;
                if (recordCount == 0)
                    return;
                // Carries the ResourceCost being built from one loop pass to the next. Run, Setup
                // and Stock records add to the object created by the most recent Queue record.
                ResourceCost data = null;

                for (int i = 0; i < recordCount; i++)
                {
                    var timeType = this.ConvertTimeType(recordSet.Fields.Item("ResourceTimeType").Value.ToString());
                    if (timeType == ResourceTimeType.Queue)
                    {
                        // Identity fields are read only from the Queue record. The later records
                        // of the same group supply only time and cost values.
                        data = new ResourceCost();
                        data.DocumentId = recordSet.Fields.Item("MORDocEntry").Value.ToString();
                        data.IsActive = recordSet.Fields.Item("MOR16U_Active").Value.ToString() == "Y" ? true : false;
                        data.DocumentBaseLineNo = recordSet.Fields.Item("MOR16U_BaseRscLine").Value.ToString();
                        data.DocumentLineNo = recordSet.Fields.Item("MOR16U_LineNum").Value.ToString();
                        data.Sequence = recordSet.Fields.Item("Sequence").Value;
                        data.OperationCode = recordSet.Fields.Item("OperationCode").Value;
                        data.OperationName = recordSet.Fields.Item("OPRU_OprName").Value;
                        data.Status = this.GetStatus(recordSet.Fields.Item("Status").Value);
                        data.ResourceCode = recordSet.Fields.Item("ResourceCode").Value;
                        data.ResourceName = recordSet.Fields.Item("RSCU_RscName").Value;
                    }
                    // Indexes Times by the record's own time type. This needs data to hold a
                    // ResourceCost already, created by an earlier Queue record in this result set.
                    var details = data.Times[timeType];
                    details.PlannedTime = recordSet.Fields.Item("PlannedTime").Value;
                    // Keeps both the raw time and the text form. The text is what
                    // LoadResourceCosts shows, and the variance text derived from it is what the
                    // colouring code checks for a leading minus sign.
                    details.FormattedPlannedTime = recordSet.Fields.Item("PlannedTimeHHMMSS").Value;
                    // Cost values use the invariant culture for the same reason as the material
                    // amounts: string values must use a period as the decimal separator.
                    details.PlannedResourceCost = Convert.ToDouble(recordSet.Fields.Item("PlannedResourceCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    details.PlannedResourceFixedCost = Convert.ToDouble(recordSet.Fields.Item("PlannedResourceFixedOHCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    details.PlannedResourceVariableCost = Convert.ToDouble(recordSet.Fields.Item("PlannedResourceVariableOHCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    details.ActualTime = recordSet.Fields.Item("ActualTime").Value;
                    details.FormattedActualTime = recordSet.Fields.Item("ActualTimeHHMMSS").Value;
                    details.ActualResourceCost = Convert.ToDouble(recordSet.Fields.Item("ActualResourceCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    details.ActualResourceFixedCost = Convert.ToDouble(recordSet.Fields.Item("ActualResourceFixedOHCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    details.ActualResourceVariableCost = Convert.ToDouble(recordSet.Fields.Item("ActualResourceVariableOHCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    // The object is added to the list only when the Stock record of its group is
                    // read. A group without a Stock record is never added.
                    if (timeType == ResourceTimeType.Stock)
                        this.Data.Resources.Add(data);
                    recordSet.MoveNext();
                }
            }

            // Totals are refreshed after the record set is disposed, once every time slot of every
            // resource has been filled. An empty result returns earlier and skips this loop, so
            // nothing is refreshed then.
            foreach (var data in this.Data.Resources)
                data.RefreshTotalCosts();
        }
        /// <summary>
        /// Freezes the form so the many data-source writes and layout updates are not redrawn one
        /// by one. The finally block unfreezes it even when a step throws. The matrices are filled
        /// before the two colour methods run, because those methods size their layouts from each
        /// matrix's RowCount and match rows to the data by position.
        /// </summary>
        public void Load(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                this.LoadHeaderDetails(form);
                this.LoadMaterialCosts(form);
                this.LoadSummaryCosts(form);
                this.LoadResourceCosts(form);
                this.ColorMaterialRows(form);
                this.ColorResourceRows(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Copies the header fields and the header cost grid into the form's user data sources, one
        /// per displayed value. Numbers go through ToLongString so they are written as plain digits
        /// rather than exponent notation. Every COM wrapper fetched at the top is released in the
        /// finally block, in reverse order of retrieval.
        /// </summary>
        private void LoadHeaderDetails(SAPbouiCOM.Form form)
        {
            // Each Item lookup uses a user data source ID defined on the form. A lookup with an ID
            // the form does not have throws here, before the try block is entered.
            SAPbouiCOM.DataSource source = form.DataSources;
            SAPbouiCOM.UserDataSources userDs = source.UserDataSources;
            SAPbouiCOM.UserDataSource documentId = userDs.Item("DocId");
            SAPbouiCOM.UserDataSource seriesName = userDs.Item("Series");
            SAPbouiCOM.UserDataSource documentNo = userDs.Item("DocNo");
            SAPbouiCOM.UserDataSource itemCode = userDs.Item("ItemCode");
            SAPbouiCOM.UserDataSource itemName = userDs.Item("ItemName");
            SAPbouiCOM.UserDataSource revisionCode = userDs.Item("RevCode");
            SAPbouiCOM.UserDataSource routingCode = userDs.Item("RtgCode");
            SAPbouiCOM.UserDataSource plannedQuantity = userDs.Item("PlnQty");
            SAPbouiCOM.UserDataSource actualQuantity = userDs.Item("ActQty");
            SAPbouiCOM.UserDataSource varianceQuantity = userDs.Item("VarQty");

            SAPbouiCOM.UserDataSource plannedMaterialCost = userDs.Item("PlnMCst");
            SAPbouiCOM.UserDataSource actualMaterialCost = userDs.Item("ActMCst");
            SAPbouiCOM.UserDataSource varianceMaterialCost = userDs.Item("VarMCst");
            SAPbouiCOM.UserDataSource plannedMaterialFixedCost = userDs.Item("PlnMFix");
            SAPbouiCOM.UserDataSource actualMaterialFixedCost = userDs.Item("ActMFix");
            SAPbouiCOM.UserDataSource varianceMaterialFixedCost = userDs.Item("VarMFix");
            SAPbouiCOM.UserDataSource plannedMaterialVariableCost = userDs.Item("PlnMVar");
            SAPbouiCOM.UserDataSource actualMaterialVariableCost = userDs.Item("ActMVar");
            SAPbouiCOM.UserDataSource varianceMaterialVariableCost = userDs.Item("VarMVar");

            SAPbouiCOM.UserDataSource plannedResourceCost = userDs.Item("PlnRCst");
            SAPbouiCOM.UserDataSource actualResourceCost = userDs.Item("ActRCst");
            SAPbouiCOM.UserDataSource varianceResourceCost = userDs.Item("VarRCst");
            SAPbouiCOM.UserDataSource plannedResourceFixedCost = userDs.Item("PlnRFix");
            SAPbouiCOM.UserDataSource actualResourceFixedCost = userDs.Item("ActRFix");
            SAPbouiCOM.UserDataSource varianceResourceFixedCost = userDs.Item("VarRFix");
            SAPbouiCOM.UserDataSource plannedResourceVariableCost = userDs.Item("PlnRVar");
            SAPbouiCOM.UserDataSource actualResourceVariableCost = userDs.Item("ActRVar");
            SAPbouiCOM.UserDataSource varianceResourceVariableCost = userDs.Item("VarRVar");

            SAPbouiCOM.UserDataSource plannedTotalCost = userDs.Item("PlnTot");
            SAPbouiCOM.UserDataSource actualTotalCost = userDs.Item("ActTot");
            SAPbouiCOM.UserDataSource varianceTotalCost = userDs.Item("VarTot");

            SAPbouiCOM.UserDataSource plannedUnitCost = userDs.Item("PlnUoM");
            SAPbouiCOM.UserDataSource actualUnitCost = userDs.Item("ActUoM");
            SAPbouiCOM.UserDataSource varianceUnitCost = userDs.Item("VarUoM");
            try
            {
                documentId.ValueEx = this.Data.Header.DocumentId.ToString();
                seriesName.ValueEx = this.Data.Header.SeriesName;
                documentNo.ValueEx = this.Data.Header.DocumentNo;
                itemCode.ValueEx = this.Data.Header.ItemCode;
                itemName.ValueEx = this.Data.Header.ItemName;
                revisionCode.ValueEx = this.Data.Header.RevisionCode;
                routingCode.ValueEx = this.Data.Header.RoutingCode;
                plannedQuantity.ValueEx = ToLongString(this.Data.Header.PlannedQuantity);
                actualQuantity.ValueEx = ToLongString(this.Data.Header.ActualQuantity);
                // Quantity variance is planned minus actual. For example, planned 100 and actual
                // 96 give 4, and an overrun such as actual 104 gives -4.
                varianceQuantity.ValueEx = ToLongString(this.Data.Header.PlannedQuantity - this.Data.Header.ActualQuantity);
                // HeaderCosts is indexed first by section (Planned, Actual, Variance) and then by
                // cost type. RecalculateHeaderCosts prepared these values during Retrieve, so this
                // method only formats them.
                plannedMaterialCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Planned][CostType.MaterialCost]);
                actualMaterialCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Actual][CostType.MaterialCost]);
                varianceMaterialCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Variance][CostType.MaterialCost]);
                plannedMaterialFixedCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Planned][CostType.MaterialFixedOverheadCost]);
                actualMaterialFixedCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Actual][CostType.MaterialFixedOverheadCost]);
                varianceMaterialFixedCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Variance][CostType.MaterialFixedOverheadCost]);
                plannedMaterialVariableCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Planned][CostType.MaterialVariableOverheadCost]);
                actualMaterialVariableCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Actual][CostType.MaterialVariableOverheadCost]);
                varianceMaterialVariableCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Variance][CostType.MaterialVariableOverheadCost]);
                plannedResourceCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Planned][CostType.ResourceCost]);
                actualResourceCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Actual][CostType.ResourceCost]);
                varianceResourceCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Variance][CostType.ResourceCost]);
                plannedResourceFixedCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Planned][CostType.ResourceFixedOverheadCost]);
                actualResourceFixedCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Actual][CostType.ResourceFixedOverheadCost]);
                varianceResourceFixedCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Variance][CostType.ResourceFixedOverheadCost]);
                plannedResourceVariableCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Planned][CostType.ResourceVariableOverheadCost]);
                actualResourceVariableCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Actual][CostType.ResourceVariableOverheadCost]);
                varianceResourceVariableCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Variance][CostType.ResourceVariableOverheadCost]);
                plannedTotalCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Planned][CostType.TotalCost]);
                actualTotalCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Actual][CostType.TotalCost]);
                varianceTotalCost.ValueEx = ToLongString(this.Data.HeaderCosts[SectionType.Variance][CostType.TotalCost]);

                // Unit cost is total cost divided by quantity, and a zero quantity gives 0 instead
                // of a division. For example, a planned total of 500 over a planned quantity of 20
                // gives 25, and an actual total of 540 over 20 gives 27. The unit variance shown
                // is then 25 − 27 = −2, planned minus actual like the quantity variance.
                var plannedCost = this.Data.Header.PlannedQuantity == 0 ? 0 : this.Data.HeaderCosts[SectionType.Planned][CostType.TotalCost] / this.Data.Header.PlannedQuantity;
                var actualCost = this.Data.Header.ActualQuantity == 0 ? 0 : this.Data.HeaderCosts[SectionType.Actual][CostType.TotalCost] / this.Data.Header.ActualQuantity;
                plannedUnitCost.ValueEx = ToLongString(plannedCost);
                actualUnitCost.ValueEx = ToLongString(actualCost);
                varianceUnitCost.ValueEx = ToLongString(plannedCost - actualCost);


            }
            finally
            {
                // Releases run in reverse order of acquisition, so the child data sources go
                // before the UserDataSources collection and the DataSource that produced them.
                Memory.ReleaseComObject(varianceUnitCost);
                Memory.ReleaseComObject(actualUnitCost);
                Memory.ReleaseComObject(plannedUnitCost);


                Memory.ReleaseComObject(varianceTotalCost);
                Memory.ReleaseComObject(actualTotalCost);
                Memory.ReleaseComObject(plannedTotalCost);


                Memory.ReleaseComObject(varianceResourceVariableCost);
                Memory.ReleaseComObject(actualResourceVariableCost);
                Memory.ReleaseComObject(plannedResourceVariableCost);
                Memory.ReleaseComObject(varianceResourceFixedCost);
                Memory.ReleaseComObject(actualResourceFixedCost);
                Memory.ReleaseComObject(plannedResourceFixedCost);
                Memory.ReleaseComObject(varianceResourceCost);
                Memory.ReleaseComObject(actualResourceCost);
                Memory.ReleaseComObject(plannedResourceCost);
                Memory.ReleaseComObject(varianceMaterialVariableCost);
                Memory.ReleaseComObject(actualMaterialVariableCost);
                Memory.ReleaseComObject(plannedMaterialVariableCost);
                Memory.ReleaseComObject(varianceMaterialFixedCost);
                Memory.ReleaseComObject(actualMaterialFixedCost);
                Memory.ReleaseComObject(plannedMaterialFixedCost);
                Memory.ReleaseComObject(varianceMaterialCost);
                Memory.ReleaseComObject(actualMaterialCost);
                Memory.ReleaseComObject(plannedMaterialCost);

                Memory.ReleaseComObject(varianceQuantity);
                Memory.ReleaseComObject(actualQuantity);
                Memory.ReleaseComObject(plannedQuantity);
                Memory.ReleaseComObject(routingCode);
                Memory.ReleaseComObject(revisionCode);
                Memory.ReleaseComObject(itemName);
                Memory.ReleaseComObject(itemCode);
                Memory.ReleaseComObject(documentNo);
                Memory.ReleaseComObject(seriesName);
                Memory.ReleaseComObject(documentId);
                Memory.ReleaseComObject(userDs);
                Memory.ReleaseComObject(source);
            }
        }
        /// <summary>
        /// Appends one row per Summary entry to the SumData table and then reloads the SumMtx
        /// matrix from it. The entry key is written into the ItemType column and the descriptive
        /// columns are blanked, so each row reads as a total for one type. The column names match
        /// those used for material rows, which lets the same colouring helpers style both matrices.
        /// </summary>
        private void LoadSummaryCosts(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource source = form.DataSources;
            SAPbouiCOM.DataTables dataTables = source.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("SumData");
            SAPbouiCOM.DataRows rows = dataTable.Rows;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("SumMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            try
            {
                foreach (var l in this.Data.Summary)
                {
                    // Adds one row and takes the last index as its position, so new rows go after
                    // any rows already in the table. RowNo shows that index plus one, so the first
                    // row added to an empty table shows 1.
                    rows.Add(1);
                    int row = rows.Count - 1;
                    dataTable.SetValue("RowNo", row, (row + 1));
                    dataTable.SetValue("ItemType", row, l.Key);
                    dataTable.SetValue("Sequence", row, "");
                    dataTable.SetValue("ItemCode", row, "");
                    dataTable.SetValue("ItemName", row, "");
                    dataTable.SetValue("Substitute", row, "");
                    dataTable.SetValue("PlnQty", row, l.Value.PlannedQuantity);
                    dataTable.SetValue("ActQty", row, l.Value.ActualQuantity);
                    dataTable.SetValue("VarQty", row, l.Value.QuantityVariance);
                    dataTable.SetValue("PlnCst", row, l.Value.PlannedCost);
                    dataTable.SetValue("ActCst", row, l.Value.ActualCost);
                    dataTable.SetValue("VarCst", row, l.Value.CostVariance);
                    dataTable.SetValue("PlnFixCst", row, l.Value.PlannedFixedOverheadCost);
                    dataTable.SetValue("PlnVarCst", row, l.Value.PlannedVariableOverheadCost);
                    dataTable.SetValue("PlnTotCst", row, l.Value.PlannedTotalCost);
                }
                // Loads the matrix once, after all rows are in the data table, rather than once
                // per row.
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(source);
            }
        }
        /// <summary>
        /// Fills MatData with one row per MaterialCost, in list order, and then loads MatMtx.
        /// ColorMaterialRows relies on that order to pair matrix row i with Materials[i-1].
        /// </summary>
        private void LoadMaterialCosts(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource source = form.DataSources;
            SAPbouiCOM.DataTables dataTables = source.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("MatData");
            SAPbouiCOM.DataRows rows = dataTable.Rows;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("MatMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            try
            {
                foreach (var l in this.Data.Materials)
                {
                    rows.Add(1);
                    int row = rows.Count - 1;
                    dataTable.SetValue("RowNo", row, (row + 1));
                    // Item type "SV" is shown as "IT". Every other type is shown as stored.
                    dataTable.SetValue("ItemType", row, l.ItemType == "SV" ? "IT" : l.ItemType);
                    dataTable.SetValue("Sequence", row, l.Sequence);
                    dataTable.SetValue("ItemCode", row, l.ItemCode);
                    dataTable.SetValue("ItemName", row, l.ItemName);
                    // The boolean is written back as "Y" or "N" for the display column.
                    dataTable.SetValue("Substitute", row, l.IsSubstitute ? "Y" : "N");
                    dataTable.SetValue("PlnQty", row, l.PlannedQuantity);
                    dataTable.SetValue("ActQty", row, l.ActualQuantity);
                    // QuantityVariance and CostVariance come from MaterialCost properties rather
                    // than being computed here, so the sign used later for font colours is
                    // whatever those properties return.
                    dataTable.SetValue("VarQty", row, l.QuantityVariance);
                    dataTable.SetValue("PlnCst", row, l.PlannedCost);
                    dataTable.SetValue("ActCst", row, l.ActualCost);
                    dataTable.SetValue("VarCst", row, l.CostVariance);
                    dataTable.SetValue("PlnFixCst", row, l.PlannedFixedOverheadCost);
                    dataTable.SetValue("PlnVarCst", row, l.PlannedVariableOverheadCost);
                    dataTable.SetValue("PlnTotCst", row, l.PlannedTotalCost);
                }
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(source);
            }
        }
        /// <summary>
        /// Writes five rows per resource to RscData. The first is a header row with operation,
        /// resource, status and the resource's total costs; it is followed by one row each for the
        /// Queue, Run, Setup and Stock time slots. ColorResourceRows depends on this five-row
        /// rhythm: with two resources the table gets rows 1–5 for the first and rows 6–10 for the
        /// second.
        /// </summary>
        private void LoadResourceCosts(SAPbouiCOM.Form form)
        {
            // Fixed order of the four detail rows. ColorResourceRowNew maps group positions 2 to 5
            // to the same order, so changing one without the other mismatches colours and values.
            System.Collections.Generic.List<ResourceTimeType> resourceTypes = new System.Collections.Generic.List<ResourceTimeType>(1);
            resourceTypes.Add(ResourceTimeType.Queue);
            resourceTypes.Add(ResourceTimeType.Run);
            resourceTypes.Add(ResourceTimeType.Setup);
            resourceTypes.Add(ResourceTimeType.Stock);

            SAPbouiCOM.DataSource source = form.DataSources;
            SAPbouiCOM.DataTables dataTables = source.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("RscData");
            SAPbouiCOM.DataRows rows = dataTable.Rows;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("RscMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            try
            {
                foreach (var l in this.Data.Resources)
                {
                    rows.Add(1);
                    int row = rows.Count - 1;
                    dataTable.SetValue("RowNo", row, (row + 1));
                    dataTable.SetValue("Sequence", row, l.Sequence);
                    // The bare codes go into OrgOprCode and OrgRscCode, while OprCode and RscCode
                    // hold display text in the form "code - name".
                    dataTable.SetValue("OrgOprCode", row, l.OperationCode);
                    dataTable.SetValue("OprCode", row, string.Format("{0} - {1}", l.OperationCode, l.OperationName));
                    // Status is stored as the two-letter code returned by ConvertStatus, not as
                    // the enum name.
                    dataTable.SetValue("Status", row, this.ConvertStatus(l.Status));
                    dataTable.SetValue("OrgRscCode", row, l.ResourceCode);
                    dataTable.SetValue("RscCode", row, string.Format("{0} - {1}", l.ResourceCode, l.ResourceName));
                    dataTable.SetValue("PlnCst", row, l.TotalPlannedCost);
                    dataTable.SetValue("PlnFixCst", row, l.TotalPlannedFixedOverHeadCost);
                    dataTable.SetValue("PlnVarCst", row, l.TotalPlannedVariableOverHeadCost);
                    dataTable.SetValue("ActCst", row, l.TotalActualCost);
                    dataTable.SetValue("ActFixCst", row, l.TotalActualFixedOverHeadCost);
                    dataTable.SetValue("ActVarCst", row, l.TotalActualVariableOverHeadCost);
                    dataTable.SetValue("VarCst", row, l.TotalVarianceCost);
                    dataTable.SetValue("VarFixCst", row, l.TotalVarianceFixedOverHeadCost);
                    dataTable.SetValue("VarVarCst", row, l.TotalVarianceVariableOverHeadCost);
                    foreach (var t in resourceTypes)
                    {
                        rows.Add(1);
                        row = rows.Count - 1;
                        dataTable.SetValue("RowNo", row, (row + 1));
                        // Detail rows blank the operation and resource text, so only the header
                        // row of each group shows them.
                        dataTable.SetValue("OprCode", row, "");
                        dataTable.SetValue("RscCode", row, "");
                        // The time type is written as its two-letter code by the object-returning
                        // ConvertTimeType overload.
                        dataTable.SetValue("RscTimeTp", row, this.ConvertTimeType(t));
                        // Each detail row reads its values from the Times slot for its type; every
                        // slot is indexed directly, so each ResourceCost needs all four entries
                        // present.
                        dataTable.SetValue("PlnTime", row, l.Times[t].FormattedPlannedTime);
                        dataTable.SetValue("PlnCst", row, l.Times[t].PlannedResourceCost);
                        dataTable.SetValue("PlnFixCst", row, l.Times[t].PlannedResourceFixedCost);
                        dataTable.SetValue("PlnVarCst", row, l.Times[t].PlannedResourceVariableCost);
                        dataTable.SetValue("ActTime", row, l.Times[t].FormattedActualTime);
                        dataTable.SetValue("ActCst", row, l.Times[t].ActualResourceCost);
                        dataTable.SetValue("ActFixCst", row, l.Times[t].ActualResourceFixedCost);
                        dataTable.SetValue("ActVarCst", row, l.Times[t].ActualResourceVariableCost);
                        dataTable.SetValue("VarTime", row, l.Times[t].VarianceFormattedPlannedTime);
                        dataTable.SetValue("VarCst", row, l.Times[t].VarianceResourceCost);
                        dataTable.SetValue("VarFixCst", row, l.Times[t].VarianceResourceFixedCost);
                        dataTable.SetValue("VarVarCst", row, l.Times[t].VarianceResourceVariableCost);
                    }
                    // The matrix is reloaded and the column widths are reset after each resource
                    // rather than once at the end. With no resources neither happens, and the
                    // matrix keeps whatever it showed before.
                    matrix.LoadFromDataSourceEx(false);
                    this.SetColumnWidth(matrix);
                }
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(source);
            }
        }

        /// <summary>
        /// Sets every column from index 2 onward to a width of 80, while the columns at index 0 and
        /// 1 keep their current width. Each column wrapper is released right after use in its own
        /// try/finally, and the Columns collection is released last.
        /// </summary>
        private void SetColumnWidth(SAPbouiCOM.Matrix matrix)
        {
            int width = 80;
            var columns = matrix.Columns;
            try
            {
                int count = columns.Count;
                for (int i = 2; i < count; i++)
                {
                    var column = columns.Item(i);
                    try
                    {
                        column.Width = width;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(column);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(columns);
            }
        }

        /// <summary>
        /// Returns start minus end in hours as a decimal. For example, a 10:30 start and an 08:00
        /// end give 9000 seconds, which divided by 3600 is 2.5. A start earlier than the end gives
        /// a negative result.
        /// </summary>
        private decimal GetDateVariance(DateTime startDate, DateTime endDate)
        {
            return System.Convert.ToDecimal((startDate - endDate).TotalSeconds) / 3600;
        }

        /// <summary>
        /// Reverse of the string-to-enum ConvertTimeType, returning the code written to the
        /// RscTimeTp column. Unknown and any other value become "UN".
        /// </summary>
        private object ConvertTimeType(ResourceTimeType resourceTimeType)
        {
            switch (resourceTimeType)
            {
                case ResourceTimeType.Queue:
                    return "QT";
                case ResourceTimeType.Run:
                    return "RT";
                case ResourceTimeType.Setup:
                    return "ST";
                case ResourceTimeType.Stock:
                    return "TT";
                default:
                    return "UN";
            }
        }

        /// <summary>
        /// Encodes an OperationStatus as the two-letter code shown in the Status column. Unknown
        /// and any unlisted value both give "UN", so the default branch and the Unknown case agree.
        /// </summary>
        private object ConvertStatus(OperationStatus operationStatus)
        {
            switch (operationStatus)
            {
                case OperationStatus.Unknown:
                    return "UN";
                case OperationStatus.NotStarted:
                    return "NS";
                case OperationStatus.Started:
                    return "ST";
                default:
                    return "UN";
            }
        }

        /// <summary>
        /// Builds colour layouts for both matrices that hold material-style rows. MatMtx row i is
        /// coloured from Materials[i-1], and SumMtx row i from the i-th Summary key. Each row's
        /// cell entries are gathered into a RowLayout, and each matrix gets the whole list in a
        /// single UpdateFromXML call. Row numbers start at 1 to match the rowNum attribute of the
        /// XML.
        /// </summary>
        private void ColorMaterialRows(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;

            SAPbouiCOM.Item item = items.Item("MatMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting settings = matrix.CommonSetting;

            SAPbouiCOM.Item itemSum = items.Item("SumMtx");
            SAPbouiCOM.Matrix matrixSum = itemSum.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting settingsSum = matrixSum.CommonSetting;

            try
            {
                // The row count comes from the matrix, so this must run after LoadMaterialCosts.
                // If the matrix has more rows than Materials has entries, the index lookup throws
                // and ends the loop.
                int rowCount = matrix.RowCount;
                List<RowLayout> layout = new List<RowLayout>(1);
                for (int i = 1; i <= rowCount; i++)
                {
                    MaterialCost materialData = this.Data.Materials[i - 1];
                    RowLayout rowLayout = new RowLayout();
                    rowLayout.RowNo = i;

                    // The three helpers each add entries for different columns. Together they
                    // cover columns 1 to 14: tan, green, blue and orange blocks plus the two
                    // variance font colours.
                    this.ColorMaterialRowNew(settings, i, materialData, rowLayout);
                    this.ColorMaterialCostNew(settings, i, materialData, rowLayout);
                    this.ColorMaterialFixedCostNew(settings, i, materialData, rowLayout);
                    layout.Add(rowLayout);
                    
                }
                settings.UpdateFromXML(this.GetLayoutXml(layout));

                int rowCountSum = matrixSum.RowCount;
                List<RowLayout> layoutSum = new List<RowLayout>(1);
                // The i-th row is paired with the i-th key as the Summary keys enumerate, the same
                // order LoadSummaryCosts followed when writing the rows.
                var keys = this.Data.Summary.Keys;
                for (int i = 1; i <= rowCountSum; i++)
                {
                    MaterialCost elementAt = this.Data.Summary[keys.ElementAt(i - 1)];
                    RowLayout rowLayout = new RowLayout();
                    rowLayout.RowNo = i;

                    this.ColorMaterialRowNew(settingsSum, i, elementAt, rowLayout);
                    this.ColorMaterialCostNew(settingsSum, i, elementAt, rowLayout);
                    this.ColorMaterialFixedCostNew(settingsSum, i, elementAt, rowLayout);
                    layoutSum.Add(rowLayout);
                }
                // The summary layout is built and applied separately, so the odd/even shading
                // starts again at row 1 in SumMtx.
                settingsSum.UpdateFromXML(this.GetLayoutXml(layoutSum));
            }
            finally
            {
                Memory.ReleaseComObject(settingsSum);
                Memory.ReleaseComObject(matrixSum);
                Memory.ReleaseComObject(itemSum);

                Memory.ReleaseComObject(settings);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Serialises the row layouts into the CommonSetting XML that UpdateFromXML applies. Each
        /// row becomes a Row element with rowNum and a numeric fontStyle. A Cells element is
        /// written only when the row has at least one cell entry. For row 3 with one cell, the
        /// output is a Rows list holding Row rowNum="3", whose Cells list contains one Cell with
        /// colNum, backColor, fontColor and fontStyle taken directly from that cell entry.
        /// </summary>
        private string GetLayoutXml(List<RowLayout> layout)
        {
            StringBuilder xml = new StringBuilder();
            xml.AppendLine("<CommonSetting>");
            xml.AppendLine("<Rows>");
            foreach (RowLayout row in layout)
            {
                // Font style enums are cast to int because the XML attributes carry the numeric
                // value.
                xml.AppendLine($"<Row rowNum=\"{row.RowNo}\" fontStyle=\"{(int)row.FontStyle}\">");
                if (row.Cells.Count > 0)
                {
                    xml.AppendLine("<Cells>");
                    foreach (var cell in row.Cells)
                        xml.AppendLine($"<Cell colNum=\"{cell.ColumnNo}\" backColor=\"{cell.BackgroundColor}\" fontColor=\"{cell.FontColor}\" fontStyle=\"{(int)cell.FontStyle}\" />");
                    xml.AppendLine("</Cells>");
                }
                xml.AppendLine("</Row>");
            }
            xml.AppendLine("</Rows>");
            xml.AppendLine("</CommonSetting>");
            return xml.ToString();
        }

        /// <summary>
        /// Colours RscMtx by walking its rows in the five-row groups written by LoadResourceCosts.
        /// The counter resourceRow runs from 1 to 5 and then wraps. Position 1 takes the next
        /// ResourceCost and gets header styling; positions 2 to 5 get detail styling for that same
        /// resource. With ten matrix rows, row 1 is the header of resource 0, rows 2–5 are its
        /// Queue, Run, Setup and Stock rows, and row 6 is the header of resource 1.
        /// </summary>
        private void ColorResourceRows(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;

            SAPbouiCOM.Item item = items.Item("RscMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting settings = matrix.CommonSetting;

            try
            {
                // Starts at -1 so that the first header row moves it to index 0.
                int dataRow = -1;
                int resourceRow = 1;
                int rowCount = matrix.RowCount;
                ResourceCost data = null;
                List<RowLayout> layout = new List<RowLayout>(1);
                for (int i = 1; i <= rowCount; i++)
                {
                    RowLayout rowLayout = new RowLayout();
                    rowLayout.RowNo = i;
                    if (resourceRow == 1)
                    {
                        dataRow++;
                        // Past the end of the list, data keeps the previous resource. With an
                        // empty list it stays null, and the colour helpers then give the variance
                        // columns their fill without a font colour.
                        if (dataRow < this.Data.Resources.Count)
                            data = this.Data.Resources[dataRow];
                        this.ColorResourceHeaderRowNew(settings, i, data, rowLayout);
                    }
                    else
                        this.ColorResourceRowNew(settings, i, resourceRow, data, rowLayout);

                    layout.Add(rowLayout);
                    resourceRow++;
                    // Five rows per group: one header plus the four time-type rows.
                    if (resourceRow > 5)
                        resourceRow = 1;
                }
                settings.UpdateFromXML(this.GetLayoutXml(layout));
            }
            finally
            {
                Memory.ReleaseComObject(settings);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Header-row styling: the row is bold, columns 1 to 10 are very dark tan, 11, 14 and 17
        /// very dark green, 12, 15 and 18 very dark blue, and 13, 16 and 19 very dark orange. The
        /// font colour of each variance column follows the sign of the matching total on the
        /// ResourceCost: red above zero, green below zero, and -1 at exactly zero.
        /// </summary>
        private void ColorResourceHeaderRowNew(SAPbouiCOM.CommonSetting settings, int rowNo, ResourceCost resourceData, RowLayout rowLayout)
        {
            rowLayout.FontStyle = SAPbouiCOM.BoFontStyle.fs_Bold;

            for (int i = 1; i <= 10; i++)
            {
                rowLayout.AddCellLayut(i, VeryDarkTanColor, -1, SAPbouiCOM.BoFontStyle.fs_Bold);
            }

            var plannedColumns = new int[] { 11, 14, 17 };
            var actualColumns = new int[] { 12, 15, 18 };
            var varianceColumns = new int[] { 13, 16, 19 };

            foreach (var column in plannedColumns)
            {
                rowLayout.AddCellLayut(column, VeryDarkGreenColor, -1, SAPbouiCOM.BoFontStyle.fs_Bold);
            }

            foreach (var column in actualColumns)
            {
                rowLayout.AddCellLayut(column, VeryDarkBlueColor, -1, SAPbouiCOM.BoFontStyle.fs_Bold);
            }
            // Without a resource the variance columns still get their orange fill, so the header
            // row stays fully coloured.
            if (resourceData != null)
            {
                if (resourceData.TotalVarianceCost > 0)
                {
                    rowLayout.AddCellLayut(13, VeryDarkOrangeColor, this.FontRedColor, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
                else if (resourceData.TotalVarianceCost < 0)
                {
                    rowLayout.AddCellLayut(13, VeryDarkOrangeColor, this.FontGreenColor, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
                else
                {
                    rowLayout.AddCellLayut(13, VeryDarkOrangeColor, -1, SAPbouiCOM.BoFontStyle.fs_Bold);
                }

                if (resourceData.TotalVarianceFixedOverHeadCost > 0)
                {
                    rowLayout.AddCellLayut(16, VeryDarkOrangeColor, this.FontRedColor, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
                else if (resourceData.TotalVarianceFixedOverHeadCost < 0)
                {
                    rowLayout.AddCellLayut(16, VeryDarkOrangeColor, this.FontGreenColor, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
                else
                {
                    rowLayout.AddCellLayut(16, VeryDarkOrangeColor, -1, SAPbouiCOM.BoFontStyle.fs_Bold);
                }

                if (resourceData.TotalVarianceVariableOverHeadCost > 0)
                {
                    rowLayout.AddCellLayut(19, VeryDarkOrangeColor, this.FontRedColor, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
                else if (resourceData.TotalVarianceVariableOverHeadCost < 0)
                {
                    rowLayout.AddCellLayut(19, VeryDarkOrangeColor, this.FontGreenColor, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
                else
                {
                    rowLayout.AddCellLayut(19, VeryDarkOrangeColor, -1, SAPbouiCOM.BoFontStyle.fs_Bold);
                }

            }
            else
            {
                foreach (var column in varianceColumns)
                {
                    rowLayout.AddCellLayut(column, VeryDarkOrangeColor, -1, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
            }
        }

        /// <summary>
        /// Detail-row styling for group position resourceRowNo, which runs from 2 to 5. Odd
        /// positions use the dark shade and even positions the light one, so Queue (2) and Setup
        /// (4) rows are light and Run (3) and Stock (5) rows are dark. The column blocks match the
        /// header row: tan for 1–10, green for 11/14/17, blue for 12/15/18 and orange for 13/16/19.
        /// </summary>
        private void ColorResourceRowNew(SAPbouiCOM.CommonSetting settings, int rowNo, int resourceRowNo, ResourceCost resourceData, RowLayout rowLayout)
        {
            for (int i = 1; i <= 10; i++)
            {
                rowLayout.AddCellLayut(i, resourceRowNo % 2 == 1 ? this.DarkTanColor : this.LightTanColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
            }
            var plannedColumns = new int[] { 11, 14, 17 };
            var actualColumns = new int[] { 12, 15, 18 };
            var varianceColumns = new int[] { 13, 16, 19 };
            foreach (var column in plannedColumns)
            {
                rowLayout.AddCellLayut(column, resourceRowNo % 2 == 1 ? this.DarkGreenColor : this.LightGreenColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
            }
            foreach (var column in actualColumns)
            {
                rowLayout.AddCellLayut(column, resourceRowNo % 2 == 1 ? this.DarkBlueColor : this.LightBlueColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
            }
            if (resourceData != null)
            {
                ResourceTime data = null;
                string varianceTime = "";
                try
                {
                    // Picks the time slot for this position in the same Queue, Run, Setup, Stock
                    // order as LoadResourceCosts. Any exception from the Times lookup is
                    // swallowed, which leaves data null and varianceTime empty.
                    switch (resourceRowNo)
            {
                case 2:
                            data = resourceData.Times[ResourceTimeType.Queue];
                            varianceTime = resourceData.Times[ResourceTimeType.Queue].VarianceFormattedPlannedTime;
                            break;
                        case 3:
                            data = resourceData.Times[ResourceTimeType.Run];
                            varianceTime = resourceData.Times[ResourceTimeType.Run].VarianceFormattedPlannedTime;
                            break;
                        case 4:
                            data = resourceData.Times[ResourceTimeType.Setup];
                            varianceTime = resourceData.Times[ResourceTimeType.Setup].VarianceFormattedPlannedTime;
                            break;
                        case 5:
                            data = resourceData.Times[ResourceTimeType.Stock];
                            varianceTime = resourceData.Times[ResourceTimeType.Stock].VarianceFormattedPlannedTime;
                            break;
                        default:
                            break;
                    }
                }
                catch { }

                // When a slot was found, variance columns 13, 16 and 19 get the orange shade for
                // this row with a red font for a positive variance, green for a negative one, and
                // -1 for zero. When no slot was found, these columns get no entry from this
                // method.
                if (data != null)
                {
                    if (data.VarianceResourceCost > 0)
                    {
                        rowLayout.AddCellLayut(13, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontRedColor, SAPbouiCOM.BoFontStyle.fs_Plain);
                        
                    }
                    else if (data.VarianceResourceCost < 0)
                    {
                        rowLayout.AddCellLayut(13, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontGreenColor, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                    else
                    {
                        rowLayout.AddCellLayut(13, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                    if (data.VarianceResourceFixedCost > 0)
                    {
                        rowLayout.AddCellLayut(16, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontRedColor, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                    else if (data.VarianceResourceFixedCost < 0)
                    {
                        rowLayout.AddCellLayut(16, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontGreenColor, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                    else
                    {
                        rowLayout.AddCellLayut(16, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                    if (data.VarianceResourceVariableCost > 0)
                    {
                        rowLayout.AddCellLayut(19, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontRedColor, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                    else if (data.VarianceResourceVariableCost < 0)
                    {
                        rowLayout.AddCellLayut(19, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontGreenColor, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                    else
                    {
                        rowLayout.AddCellLayut(19, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                }

                // Column 10 gets a further entry that carries the time-variance font colour. Text
                // starting with "-" gives green, any other non-empty text gives red, and empty
                // text gives -1.
                if (!string.IsNullOrEmpty(varianceTime))
                {
                    if (varianceTime.StartsWith("-"))
                    {
                        rowLayout.AddCellLayut(10, resourceRowNo % 2 == 1 ? this.DarkTanColor : this.LightTanColor, this.FontGreenColor, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                    else
                    {
                        rowLayout.AddCellLayut(10, resourceRowNo % 2 == 1 ? this.DarkTanColor : this.LightTanColor, this.FontRedColor, SAPbouiCOM.BoFontStyle.fs_Plain);
                    }
                }
                else
                {
                    rowLayout.AddCellLayut(10, resourceRowNo % 2 == 1 ? this.DarkTanColor : this.LightTanColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
                }
            }
            else
            {
                // Without a resource the variance columns get only their alternating orange fill.
                foreach (var column in varianceColumns)
                {
                    rowLayout.AddCellLayut(column, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
                }
            }
        }

        /// <summary>
        /// Styles a resource header row by calling the CommonSetting setters directly, cell by
        /// cell, instead of building XML. Its numbering puts tan on columns 1–16 and the planned,
        /// actual and variance blocks on 17–25. The row font is set to bold before any cell colour
        /// is applied.
        /// </summary>
        private void ColorResourceHeaderRow(SAPbouiCOM.CommonSetting settings, int rowNo, ResourceCost resourceData)
        {
            settings.SetRowFontStyle(rowNo, SAPbouiCOM.BoFontStyle.fs_Bold);

            for (int i = 1; i <= 16; i++)
            {
                settings.SetCellBackColor(rowNo, i, this.VeryDarkTanColor);
            }

            var plannedColumns = new int[] { 17, 20, 23 };
            var actualColumns = new int[] { 18, 21, 24 };
            var varianceColumns = new int[] { 19, 22, 25 };

            foreach (var column in plannedColumns)
            {
                settings.SetCellBackColor(rowNo, column, this.VeryDarkGreenColor);
            }

            foreach (var column in actualColumns)
            {
                settings.SetCellBackColor(rowNo, column, this.VeryDarkBlueColor);
            }

            foreach (var column in varianceColumns)
            {
                settings.SetCellBackColor(rowNo, column, this.VeryDarkOrangeColor);
            }
            // Variance font colours are applied only when a resource is present; the orange fill
            // above is set either way.
            if (resourceData != null)
            {
                if (resourceData.TotalVarianceCost > 0)
                {
                    settings.SetCellFontColor(rowNo, 19, this.FontRedColor);
                    settings.SetCellFontStyle(rowNo, 19, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
                else if (resourceData.TotalVarianceCost < 0)
                {
                    settings.SetCellFontColor(rowNo, 19, this.FontGreenColor);
                    settings.SetCellFontStyle(rowNo, 19, SAPbouiCOM.BoFontStyle.fs_Bold);
                }

                if (resourceData.TotalVarianceFixedOverHeadCost > 0)
                {
                    settings.SetCellFontColor(rowNo, 22, this.FontRedColor);
                    settings.SetCellFontStyle(rowNo, 22, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
                else if (resourceData.TotalVarianceFixedOverHeadCost < 0)
                {
                    settings.SetCellFontColor(rowNo, 19, this.FontGreenColor);
                    settings.SetCellFontStyle(rowNo, 19, SAPbouiCOM.BoFontStyle.fs_Bold);
                }

                if (resourceData.TotalVarianceFixedOverHeadCost > 0)
                {
                    settings.SetCellFontColor(rowNo, 25, this.FontRedColor);
                    settings.SetCellFontStyle(rowNo, 25, SAPbouiCOM.BoFontStyle.fs_Bold);
                }
                else if (resourceData.TotalVarianceFixedOverHeadCost < 0)
                {
                    settings.SetCellFontColor(rowNo, 25, this.FontGreenColor);
                    settings.SetCellFontStyle(rowNo, 25, SAPbouiCOM.BoFontStyle.fs_Bold);
                }

            }
        }

        /// <summary>
        /// Setter-based detail-row styling. It uses the same 1–16 and 17–25 column numbering as the
        /// header version and the same dark/light alternation by resourceRowNo.
        /// </summary>
        private void ColorResourceRow(SAPbouiCOM.CommonSetting settings, int rowNo, int resourceRowNo, ResourceCost resourceData)
        {
            for (int i = 1; i <= 16; i++)
            {
                settings.SetCellBackColor(rowNo, i, resourceRowNo % 2 == 1 ? this.DarkTanColor : this.LightTanColor);
            }

            var plannedColumns = new int[] { 17, 20, 23 };
            var actualColumns = new int[] { 18, 21, 24 };
            var varianceColumns = new int[] { 19, 22, 25 };

            foreach (var column in plannedColumns)
            {
                settings.SetCellBackColor(rowNo, column, resourceRowNo % 2 == 1 ? this.DarkGreenColor : this.LightGreenColor);
            }

            foreach (var column in actualColumns)
            {
                settings.SetCellBackColor(rowNo, column, resourceRowNo % 2 == 1 ? this.DarkBlueColor : this.LightBlueColor);
            }

            foreach (var column in varianceColumns)
            {
                settings.SetCellBackColor(rowNo, column, resourceRowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor);
            }
            if (resourceData != null)
            {
                ResourceTime data = null;
                string varianceTime = "";
                string varianceFixedCost = "";
                string varianceVariableCost = "";
                try
                {
                    // Selects the time slot for this position in Queue, Run, Setup, Stock order; a
                    // failed lookup is swallowed and leaves data null.
                    switch (resourceRowNo)
                    {
                        case 2:
                            data = resourceData.Times[ResourceTimeType.Queue];
                            varianceTime = resourceData.Times[ResourceTimeType.Queue].VarianceFormattedPlannedTime;
                            break;
                        case 3:
                            data = resourceData.Times[ResourceTimeType.Run];
                            varianceTime = resourceData.Times[ResourceTimeType.Run].VarianceFormattedPlannedTime;
                            break;
                        case 4:
                            data = resourceData.Times[ResourceTimeType.Setup];
                            varianceTime = resourceData.Times[ResourceTimeType.Setup].VarianceFormattedPlannedTime;
                            break;
                        case 5:
                            data = resourceData.Times[ResourceTimeType.Stock];
                            varianceTime = resourceData.Times[ResourceTimeType.Stock].VarianceFormattedPlannedTime;
                            break;
                        default:
                            break;
                    }
                }
                catch { }
                if (data != null)
                {
                    if (data.VarianceResourceCost > 0)
                    {
                        settings.SetCellFontColor(rowNo, 19, this.FontRedColor);
                        settings.SetCellFontStyle(rowNo, 19, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                    else if (data.VarianceResourceCost < 0)
                    {
                        settings.SetCellFontColor(rowNo, 19, this.FontGreenColor);
                        settings.SetCellFontStyle(rowNo, 19, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                    if (data.VarianceResourceFixedCost > 0)
                    {
                        settings.SetCellFontColor(rowNo, 22, this.FontRedColor);
                        settings.SetCellFontStyle(rowNo, 22, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                    else if (data.VarianceResourceFixedCost < 0)
                    {
                        settings.SetCellFontColor(rowNo, 19, this.FontGreenColor);
                        settings.SetCellFontStyle(rowNo, 19, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                    if (data.VarianceResourceVariableCost > 0)
                    {
                        settings.SetCellFontColor(rowNo, 25, this.FontRedColor);
                        settings.SetCellFontStyle(rowNo, 25, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                    else if (data.VarianceResourceVariableCost < 0)
                    {
                        settings.SetCellFontColor(rowNo, 25, this.FontGreenColor);
                        settings.SetCellFontStyle(rowNo, 25, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                }

                // A variance time text starting with "-" makes column 10 green and bold; any other
                // non-empty text makes it red and bold.
                if (!string.IsNullOrEmpty(varianceTime))
                {
                    if (varianceTime.StartsWith("-"))
                    {
                        settings.SetCellFontColor(rowNo, 10, this.FontGreenColor);
                        settings.SetCellFontStyle(rowNo, 10, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                    else
                    {
                        settings.SetCellFontColor(rowNo, 10, this.FontRedColor);
                        settings.SetCellFontStyle(rowNo, 10, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                }

                if (!string.IsNullOrEmpty(varianceFixedCost))
                {
                    if (varianceFixedCost.StartsWith("-"))
                    {
                        settings.SetCellFontColor(rowNo, 13, this.FontGreenColor);
                        settings.SetCellFontStyle(rowNo, 13, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                    else
                    {
                        settings.SetCellFontColor(rowNo, 13, this.FontRedColor);
                        settings.SetCellFontStyle(rowNo, 13, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                }

                if (!string.IsNullOrEmpty(varianceVariableCost))
                {
                    if (varianceVariableCost.StartsWith("-"))
                    {
                        settings.SetCellFontColor(rowNo, 16, this.FontGreenColor);
                        settings.SetCellFontStyle(rowNo, 16, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                    else
                    {
                        settings.SetCellFontColor(rowNo, 16, this.FontRedColor);
                        settings.SetCellFontStyle(rowNo, 16, SAPbouiCOM.BoFontStyle.fs_Bold);
                    }
                }
            }
        }

        /// <summary>
        /// Setter-based material-row styling. Columns 1 to 6 alternate dark and light tan by row
        /// parity, and column 6's font turns red or green and bold by the sign of QuantityVariance.
        /// A zero variance leaves the font unchanged.
        /// </summary>
        private void ColorMaterialRow(SAPbouiCOM.CommonSetting settings, int rowNo, MaterialCost materialData)
        {
            for (int i = 1; i <= 6; i++)
            {
                settings.SetCellBackColor(rowNo, i, rowNo % 2 == 1 ? this.DarkTanColor : this.LightTanColor);
            }

            if (materialData.QuantityVariance > 0)
            {
                settings.SetCellFontColor(rowNo, 6, this.FontRedColor);
                settings.SetCellFontStyle(rowNo, 6, SAPbouiCOM.BoFontStyle.fs_Bold);
            }
            else if (materialData.QuantityVariance < 0)
            {
                settings.SetCellFontColor(rowNo, 6, this.FontGreenColor);
                settings.SetCellFontStyle(rowNo, 6, SAPbouiCOM.BoFontStyle.fs_Bold);
            }
        }

        /// <summary>
        /// Fills columns 7, 10 and 13 with alternating green and colours column 9's font red or
        /// green by the sign of CostVariance.
        /// </summary>
        private void ColorMaterialCost(SAPbouiCOM.CommonSetting settings, int rowNo, MaterialCost materialData)
        {
            var plannedCostTypes = new List<int>(new int[] { 7, 10, 13 });
            foreach (var type in plannedCostTypes)
            {
                settings.SetCellBackColor(rowNo, type, rowNo % 2 == 1 ? this.DarkGreenColor : this.LightGreenColor);
            }
            if (materialData.CostVariance > 0)
            {
                settings.SetCellFontColor(rowNo, 9, this.FontRedColor);
                settings.SetCellFontStyle(rowNo, 9, SAPbouiCOM.BoFontStyle.fs_Bold);
            }
            else if (materialData.CostVariance < 0)
            {
                settings.SetCellFontColor(rowNo, 9, this.FontGreenColor);
                settings.SetCellFontStyle(rowNo, 9, SAPbouiCOM.BoFontStyle.fs_Bold);
            }
        }

        /// <summary>
        /// Fills columns 8, 11 and 14 with dark or light blue depending on whether the row number
        /// is odd or even.
        /// </summary>
        private void ColorMaterialFixedCost(SAPbouiCOM.CommonSetting settings, int rowNo, MaterialCost materialData)
        {
            var plannedCostTypes = new List<int>(new int[] { 8, 11, 14 });
            foreach (var type in plannedCostTypes)
            {
                settings.SetCellBackColor(rowNo, type, rowNo % 2 == 1 ? this.DarkBlueColor : this.LightBlueColor);
            }
        }

        /// <summary>
        /// Fills columns 9, 12 and 15 with dark or light orange depending on whether the row number
        /// is odd or even.
        /// </summary>
        private void ColorMaterialVariableCost(SAPbouiCOM.CommonSetting settings, int rowNo, MaterialCost materialData)
        {
            var plannedCostTypes = new List<int>(new int[] { 9, 12, 15 });
            foreach (var type in plannedCostTypes)
            {
                settings.SetCellBackColor(rowNo, type, rowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor);
            }
        }

        /// <summary>
        /// XML-layout styling for a material or summary row. Columns 1–5 are tan, dark on odd rows
        /// and light on even ones: row 1 dark, row 2 light. Column 8 gets orange with a red bold
        /// font for a positive QuantityVariance, green bold for a negative one, and font colour 0
        /// in plain style at exactly zero.
        /// </summary>
        private void ColorMaterialRowNew(SAPbouiCOM.CommonSetting settings, int rowNo, MaterialCost materialData, RowLayout rowLayout)
        {
            for (int i = 1; i <= 5; i++)
            {
                rowLayout.AddCellLayut(i, rowNo % 2 == 1 ? this.DarkTanColor : this.LightTanColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
            }
            if (materialData.QuantityVariance > 0)
            {
                rowLayout.AddCellLayut(8, rowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontRedColor, SAPbouiCOM.BoFontStyle.fs_Bold);
            }
            else if (materialData.QuantityVariance < 0)
            {
                rowLayout.AddCellLayut(8, rowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontGreenColor, SAPbouiCOM.BoFontStyle.fs_Bold);
            }
            else if (materialData.QuantityVariance == 0)
            {
                rowLayout.AddCellLayut(8, rowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, 0, SAPbouiCOM.BoFontStyle.fs_Plain);
            }
        }

        /// <summary>
        /// Columns 6, 9, 12, 13 and 14 get the alternating green. Column 11 gets orange with a red
        /// or green bold font by the sign of CostVariance, or font colour 0 and plain style when
        /// the variance is zero.
        /// </summary>
        private void ColorMaterialCostNew(SAPbouiCOM.CommonSetting settings, int rowNo, MaterialCost materialData, RowLayout rowLayout)
        {
            var plannedCostTypes = new List<int>(new int[] { 6, 9, 12, 13, 14 });
            foreach (var type in plannedCostTypes)
            {
                rowLayout.AddCellLayut(type, rowNo % 2 == 1 ? this.DarkGreenColor : this.LightGreenColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
            }
            if (materialData.CostVariance > 0)
            {
                rowLayout.AddCellLayut(11, rowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontRedColor, SAPbouiCOM.BoFontStyle.fs_Bold);
            }
            else if (materialData.CostVariance < 0)
            {
                rowLayout.AddCellLayut(11, rowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, this.FontGreenColor, SAPbouiCOM.BoFontStyle.fs_Bold);
            }
            else if (materialData.CostVariance == 0)
            {
                rowLayout.AddCellLayut(11, rowNo % 2 == 1 ? this.DarkOrangeColor : this.LightOrangeColor, 0, SAPbouiCOM.BoFontStyle.fs_Plain);
            }
        }
        /// <summary>
        /// Columns 7 and 10 get the alternating blue. With the other two helpers this leaves no
        /// column from 1 to 14 without an entry.
        /// </summary>
        private void ColorMaterialFixedCostNew(SAPbouiCOM.CommonSetting settings, int rowNo, MaterialCost materialData, RowLayout rowLayout)
        {
            var plannedCostTypes = new List<int>(new int[] { 7, 10 });
            foreach (var type in plannedCostTypes)
            {
                rowLayout.AddCellLayut(type, rowNo % 2 == 1 ? this.DarkBlueColor : this.LightBlueColor, -1, SAPbouiCOM.BoFontStyle.fs_Plain);
            }
        }

        /// <summary>
        /// Formats a double as plain digits without exponent notation. When ToString gives no
        /// exponent, the only change is that a comma decimal separator becomes a period, for
        /// example "3,25" becomes "3.25". When it gives an exponent, the result is rebuilt from the
        /// mantissa digits, zeros taken from the exponent, and the sign.
        /// </summary>
        public static string ToLongString(double input)
        {
                string returnValue = string.Empty;
                // The first character of the current culture's decimal separator, used both to
                // split the mantissa and to decide whether a comma needs replacing.
                var s = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0];

                string original = input.ToString();
                // Upper-casing makes a lower-case "e" count as an exponent marker too.
                string str = original.ToUpper();

                if (str.Contains("E"))
                {
                    bool negativeNumber = false;
                    // The sign is removed before splitting, so the digit arithmetic only sees the
                    // magnitude, and it is added back at the end.
                    if (str[0] == '-')
                    {
                        str = str.Remove(0, 1);
                        negativeNumber = true;
                    }
                    string[] part = str.Split('E');
                    string[] decimalPart = part[0].Split(s);
                    // A mantissa with no fraction, such as "2" in "2E+20", gets "0" as its
                    // fraction so decimalPart[1] exists. Its digits then read "20" and the
                    // exponent branch adds 19 zeros, giving 2 followed by twenty zeros.
                    if (decimalPart.Length == 1)
                        decimalPart = new string[] { part[0], "0" };

                    // int.Parse accepts a signed exponent such as "+20" or "-05".
                    int exponentPart = int.Parse(part[1]);

                    string fullDecimalPart = decimalPart[0] + decimalPart[1];

                    if (exponentPart > 0)
                    {
                        // For a positive exponent, the digits are followed by exponent minus
                        // fraction length zeros. For example, "1.2E+20" gives "12" plus 19 zeros,
                        // which is 120000000000000000000.
                        returnValue = fullDecimalPart + GetZeros(exponentPart - decimalPart[1].Length);
                    }
                    else // negative
                    {
                        // For a negative exponent, zeros are placed after "0." ahead of the
                        // digits. For 1.5E-05 the count is -5 + 1 = -4, which GetZeros treats as
                        // 4, giving "0.0000" + "15" = "0.000015". TrimEnd then drops any trailing
                        // zeros left in the digits.
                        returnValue = "0." + GetZeros(exponentPart + decimalPart[0].Length) + fullDecimalPart;
                        returnValue = returnValue.TrimEnd('0');
                    }
                    if (negativeNumber)
                        returnValue = "-" + returnValue;
                }
                else
                {
                    // Only a comma separator is swapped. Other cultures' ToString output is
                    // returned as is.
                    if (s == ',')
                        returnValue = original.Replace(',', '.');
                    else returnValue = original;
                }

                return returnValue;
            }

            /// <summary>
            /// Returns a string of zeroCount zeros. A negative count is taken by its absolute
            /// value, so -4 gives "0000", and zero gives an empty string.
            /// </summary>
            private static string GetZeros(int zeroCount)
            {
                if (zeroCount < 0)
                    zeroCount = Math.Abs(zeroCount);

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < zeroCount; i++)
                {
                    sb.Append("0");
                }

                return sb.ToString();
            }
        }
}
