using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan
{
    /// <summary>A quality plan's line (table DORBEFEN_QPL1): the letter code and sample the plan's lines matrix shows.</summary>
    public interface IQualityPlanLines : IUDOChildBean, IEnumerable<IQualityPlanLines>
    {
        string U_LetterCode { get; set; }
        string U_Sample { get; set; }
    }

    public class QualityPlanLines : ChildBeans<IQualityPlanLines>, IQualityPlanLines
    {
        public QualityPlanLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QPL1"; }
        }

        public string U_LetterCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Sample { get { return Get<string>(); } set { Set(value); } }
    }
}
