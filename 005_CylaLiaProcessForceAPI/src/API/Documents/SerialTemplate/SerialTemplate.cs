using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.SerialTemplate
{
    [UDOObject(ObjectTypes.SerialTemplate, ObjectTypes.DORBEFEN_UDO_SerialTmpl, ObjectTypes.tSerialTemplate, ObjectTypes.otSerialTemplate)]
    public partial class SerialTemplate : UDOBean, ISerialTemplate
    {

        public SerialTemplate(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_SerialTemplate"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSTM"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateName { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
