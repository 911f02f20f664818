using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable
{
    [UDOObject(ObjectTypes.SamplingTable, ObjectTypes.doSamplingTbl)]
    public class SamplingTable : UDOBean, ISamplingTable
    {
        public SamplingTable(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_SamplingTbl"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSTB"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
