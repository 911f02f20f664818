/*
 * Maps a saved costed bill of materials: one header row in DORBEFEN_OCBM plus one registered child
 * set of lines in DORBEFEN_CBM1, reached through Lines. The header holds what was costed (item,
 * revision, warehouse, routing, cost category), the quantity, batch size and yield, the TC totals
 * with matching percentage columns, and four YesNoType options. Each line repeats a cost breakdown
 * in four groups, ATL, LL, CA and TC, each split into Material, Resources, FixOH, VarOH and Total.
 * Lines carry U_Guid, U_ParentGuid and U_LineLevel, the columns that place a line in the tree of
 * lines.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials
{
    [UDOObject(ObjectTypes.CostedBillOfMaterials, ObjectTypes.CostedBillOfMaterial)]
    public class CostedBillOfMaterials : UDOBean, ICostedBillOfMaterials
    {
        private readonly CostedBillOfMaterialsLines lines;

        public CostedBillOfMaterials(string token) : base(token)
        {
            // The readonly field is set once here and never replaced, so Lines returns the same
            // collection for the bean's whole life.
            lines = RegisterChild(new CostedBillOfMaterialsLines(this), "Lines");
        }

        public override string UDOCode
        {
            // UDO code and table name are the same string for this object, unlike the capacity
            // calendar.
            get { return "DORBEFEN_OCBM"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCBM"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// DocEntry is read and written as an int beside the string key Code.
        /// </summary>
        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CostCategoryCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_BatchSize { get { return Get<double>(); } set { Set(value); } }
        public double U_Yield { get { return Get<double>(); } set { Set(value); } }
        public double U_TCMaterial { get { return Get<double>(); } set { Set(value); } }
        public double U_TCResources { get { return Get<double>(); } set { Set(value); } }
        public double U_TCFixedOH { get { return Get<double>(); } set { Set(value); } }
        public double U_TCVariableOH { get { return Get<double>(); } set { Set(value); } }
        public double U_TCTotal { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// The Prct columns are plain double columns with setters, one for each TC cost part except
        /// the total.
        /// </summary>
        public double U_TCMaterialPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_TCResourcesPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_TCFixedOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_TCVariableOHPrct { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// These four options are YesNoType values, not strings; CostsComparison keeps its own
        /// U_UseFGBatchSize as a string, so a value cannot be copied across without conversion.
        /// </summary>
        public YesNoType U_UseRealRMCosts { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_UseFGBatchSize { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_UseCPCosts { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_UseSCCosts { get { return Get<YesNoType>(); } set { Set(value); } }

        public ICostedBillOfMaterialsLines Lines
        {
            get { return lines; }
        }
    }

    /// <summary>
    /// Declares only the line table and columns; the base ChildBeans type holds the lines, with the
    /// master bean passed to its constructor.
    /// </summary>
    public class CostedBillOfMaterialsLines : ChildBeans<ICostedBillOfMaterialsLines>, ICostedBillOfMaterialsLines
    {
        public CostedBillOfMaterialsLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CBM1"; }
        }

        /// <summary>
        /// U_LineLevel is the only int column on the line; U_LineType is a string.
        /// </summary>
        public int U_LineLevel { get { return Get<int>(); } set { Set(value); } }
        public string U_LineType { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_Guid and U_ParentGuid are plain strings; nothing in this class checks that a parent
        /// value matches another line's U_Guid.
        /// </summary>
        public string U_Guid { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentGuid { get { return Get<string>(); } set { Set(value); } }
        public string U_BomCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_RscTimeInSec is typed string, unlike the double cost columns, so any arithmetic on it
        /// needs a parse first.
        /// </summary>
        public string U_RscTimeInSec { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// The ATL, LL, CA and TC groups each end in a Total column stored in its own right, beside
        /// the four parts.
        /// </summary>
        public double U_ATLMaterial { get { return Get<double>(); } set { Set(value); } }
        public double U_ATLResources { get { return Get<double>(); } set { Set(value); } }
        public double U_ATLFixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_ATLVarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_ATLTotal { get { return Get<double>(); } set { Set(value); } }
        public double U_LLMaterial { get { return Get<double>(); } set { Set(value); } }
        public double U_LLResources { get { return Get<double>(); } set { Set(value); } }
        public double U_LLFixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_LLVarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_LLTotal { get { return Get<double>(); } set { Set(value); } }
        public double U_CAMaterial { get { return Get<double>(); } set { Set(value); } }
        public double U_CAResources { get { return Get<double>(); } set { Set(value); } }
        public double U_CAFixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_CAVarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_CATotal { get { return Get<double>(); } set { Set(value); } }
        public double U_TCMaterial { get { return Get<double>(); } set { Set(value); } }
        public double U_TCResources { get { return Get<double>(); } set { Set(value); } }
        public double U_TCFixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_TCVarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_TCTotal { get { return Get<double>(); } set { Set(value); } }
    }
}
