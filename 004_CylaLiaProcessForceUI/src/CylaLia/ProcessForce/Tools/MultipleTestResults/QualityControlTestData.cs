/*
 * Holds one quality control test line's data as settable properties: its event row, the test form
 * id, the tested property with its condition and range bounds, and reference, inspector and unit
 * codes.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.Tools.MultipleTestResults
{
    internal class QualityControlTestData
    {
        public int EventRowNo { get; set; }
        public IQualityControlTest2 Udo { get; set; }

        public string QualityControlTestFormId { get; set; }

        public int TestLineNo { get; set; }

        public string TestType { get; set; }

        public string PropertyCode { get; set; }
        public ConditionType Expression { get; set; }
        public double RangeValueFrom { get; set; }
        public double RangeValueTo { get; set; }
        public string ReferenceCode { get; set; }
        public string InspectorCode { get; set; }
        public string UnitOfMeasure { get; set; }
        public string PropertyName { get; set; }
    }
}
