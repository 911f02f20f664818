/*
 * Binds the expiry date evaluation template to UDO DORBEFEN_EvalTemplate and table DORBEFEN_OEET.
 * It has no child lines, and each of its four fields is read and written through the inherited Get
 * and Set.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate
{
    [UDOObject(ObjectTypes.BoExpiryDateEvalTemplate, ObjectTypes.DORBEFEN_OEET)]
    public class ExpiryDateEvalTemplate : UDOBean, IExpiryDateEvalTemplate
    {

        public ExpiryDateEvalTemplate(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            // Here the UDO code differs from the table name, unlike HelpConfig, which uses
            // DORBEFEN_OHCF for both.
            get { return "DORBEFEN_EvalTemplate"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OEET"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateName { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
