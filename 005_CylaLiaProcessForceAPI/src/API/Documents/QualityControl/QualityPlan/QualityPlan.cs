/*
 * Maps the quality plan to its header table DORBEFEN_OQPL and a child table of lines. QualityPlan
 * derives from UDOBean directly, not from QualityControlUDOBean, so it has no DS_ display values
 * and no lookups. Its lines object is created and registered in the constructor, and every field
 * reads and writes through the base Get and Set.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan
{
    [UDOObject(ObjectTypes.QualityPlan, ObjectTypes.UD_QualityPlan, ObjectTypes.OT_QUALITY_PLAN, ObjectTypes.DORBEFEN_OQUALITYPLAN, ObjectTypes.OQPL, ObjectTypes.FrmQualityPlan)]
    public class QualityPlan : UDOBean, IQualityPlan
    {
        public QualityPlan(string token) : base(token)
        {
            // The lines child is registered once, in the constructor, with this bean as its
            // master.
            RegisterChild(new QualityPlanLines(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_QualityPlan"; }
        }

        public override string TableName
        {
            // The table name has no @ prefix here, while the raw queries in the quality control
            // beans name the same table as @DORBEFEN_OQPL.
            get { return "DORBEFEN_OQPL"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Type { get { return Get<string>(); } set { Set(value); } }
        public string U_SeverityType { get { return Get<string>(); } set { Set(value); } }
        public string U_SamplingTable { get { return Get<string>(); } set { Set(value); } }
        public string U_InspectionLevel { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The acceptance quality limit is kept as text, not as a number, like every field of the
        /// plan.
        /// </summary>
        public string U_AcceptanceQualityLimit { get { return Get<string>(); } set { Set(value); } }
        public string U_AcReObligatory { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan
{
    /// <summary>A quality plan's line (table DORBEFEN_QPL1): the letter code and sample the plan's lines matrix shows.</summary>
    public interface IQualityPlanLines : IUDOChildBean, IEnumerable<IQualityPlanLines>
    {
        string U_LetterCode { get; set; }
        string U_Sample { get; set; }
    }

    /// <summary>
    /// Implements both the line fields and IEnumerable of its own interface, so callers enumerate
    /// this same type to walk the lines.
    /// </summary>
    public class QualityPlanLines : ChildBeans<IQualityPlanLines>, IQualityPlanLines
    {
        /// <summary>
        /// Takes the master bean it belongs to; QualityPlan passes itself.
        /// </summary>
        public QualityPlanLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            // The child table, kept apart from the parent's DORBEFEN_OQPL.
            get { return "DORBEFEN_QPL1"; }
        }

        public string U_LetterCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Sample { get { return Get<string>(); } set { Set(value); } }
    }
}
