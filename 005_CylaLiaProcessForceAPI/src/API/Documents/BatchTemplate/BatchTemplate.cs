using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.BatchTemplate
{
    [UDOObject(ObjectTypes.BatchTemplate, ObjectTypes.BtcTemplate, ObjectTypes.DORBEFEN_BatchTemplate, ObjectTypes.DORBEFEN_OBTM)]
    public partial class BatchTemplate : UDOBean, IBatchTemplate
    {

        public BatchTemplate(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_BatchTemplate"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OBTM"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateName { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
