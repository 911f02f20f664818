using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OperationProperty
{
    [UDOObject(ObjectTypes.OperationProperty, ObjectTypes.BoOperationProperty)]
    public class OperationProperty : UDOBean, IOperationProperty
    {

        public OperationProperty(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OperationProp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPRO"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
    }
}
