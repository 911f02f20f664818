using System.Linq;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>The order this one was made for (a suborder's parent); 0 when none.</summary>
        int U_ParentMorDocEntry { get; set; }
    }

    public partial class ManufacturingOrder
    {
        public int U_ParentMorDocEntry { get { return Get<int>(); } set { Set(value); } }

        /// <summary>
        /// Gives every operation input/output line an empty property line (no property code) of its
        /// own, unless it has one, so the operation binding screen shows a line to choose the next
        /// property in. The new line takes the next line number of the table.
        /// </summary>
        public void AddEmptyRowToIOProperties()
        {
            var ioLines = RoutingOperationInputOutput.Where(io => io.IsRowFilled()).ToList();
            foreach (var io in ioLines)
            {
                bool hasEmpty = RoutingOperationInputOutputProperties.Any(p => p.U_RtgCode == io.U_RtgCode
                    && p.U_RtgOprCode == io.U_RtgOprCode && p.U_IOOprCode == io.U_IOOprCode && string.IsNullOrEmpty(p.U_PrpCode));
                if (hasEmpty)
                {
                    continue;
                }
                int lineNum = RoutingOperationInputOutputProperties.Select(p => p.U_LineNum).DefaultIfEmpty(0).Max() + 1;
                var props = RoutingOperationInputOutputProperties;
                props.SetCurrentLine(props.Count - 1);
                if (props.IsRowFilled())
                {
                    props.Add();
                }
                props.U_LineNum = lineNum;
                props.U_RtgCode = io.U_RtgCode;
                props.U_OprCode = io.U_OprCode;
                props.U_RtgOprCode = io.U_RtgOprCode;
                props.U_IOOprCode = io.U_IOOprCode;
            }
        }
    }

    public partial interface IManufacturingOrderRoutingOperationInputOutput
    {
        /// <summary>Whether the line counts in the operation's time calculation (Y/N).</summary>
        YesNoType U_InTimeCalc { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationInputOutput
    {
        public YesNoType U_InTimeCalc { get { return Get<YesNoType>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderRoutingOperationInputOutputProperties
    {
        string U_OprCode { get; set; }
        ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_WordCode { get; set; }
        string U_Remarks { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationInputOutputProperties
    {
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
