using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    public partial interface IQualityControlTest2
    {
        IQualityControlTest2MultipleTestResults MultipleTestResults { get; }
    }

    /// <summary>
    /// The test's multiple test results (table DORBEFEN_QCT9): the results recorded one by one for a
    /// test line (U_TestLineNo) of the test results (U_TestType "T") or of the item properties ("I");
    /// as a collection, the current line.
    /// </summary>
    public interface IQualityControlTest2MultipleTestResults : IUDOChildBean, IEnumerable<IQualityControlTest2MultipleTestResults>
    {
        int LineId { get; set; }
        int U_TestLineNo { get; set; }
        string U_TestType { get; set; }
        double U_TestedValue { get; set; }
        string U_TestedRefCode { get; set; }
        DateTime U_Date { get; set; }
        DateTime U_Time { get; set; }
        string U_InsCode { get; set; }
    }

    public partial class QualityControlTest2
    {
        private readonly QualityControlTest2MultipleTestResults multipleTestResults;

        public IQualityControlTest2MultipleTestResults MultipleTestResults
        {
            get { return multipleTestResults; }
        }

        /// <summary>
        /// The condition's code as the test lines store it (its database value: EQ, NE, GT, GE, LT,
        /// LE, BT ...).
        /// </summary>
        public static string GetConditionTypeAbbrev(ConditionType conditionType)
        {
            return (string)FieldValueConverter.ToDatabase(conditionType);
        }
    }

    public class QualityControlTest2MultipleTestResults : ChildBeans<IQualityControlTest2MultipleTestResults>, IQualityControlTest2MultipleTestResults
    {
        public QualityControlTest2MultipleTestResults(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT9"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_TestLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_TestType { get { return Get<string>(); } set { Set(value); } }
        public double U_TestedValue { get { return Get<double>(); } set { Set(value); } }
        public string U_TestedRefCode { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_Time { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_InsCode { get { return Get<string>(); } set { Set(value); } }
    }
}
