using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Inspector
{
    [UDOObject(ObjectTypes.Inspector)]
    public class Inspector : UDOBean, IInspector
    {

        public Inspector(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Inspector"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OINS"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_InsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_EmployeeId { get { return Get<string>(); } set { Set(value); } }
        public string U_InsGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
    }
}
