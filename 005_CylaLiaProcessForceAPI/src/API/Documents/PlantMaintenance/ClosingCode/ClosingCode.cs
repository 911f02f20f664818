/*
 * Typed closing code record: ClosingCode fulfils IClosingCode by passing each of its four
 * properties to UDOBean's Get and Set, under object code DORBEFEN_CloseCode and header table
 * DORBEFEN_OCCD.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.ClosingCode
{
    [UDOObject(ObjectTypes.ClosingCode)]
    public class ClosingCode : UDOBean, IClosingCode
    {

        public ClosingCode(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_CloseCode"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCCD"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ClosingCodeName { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_Type holds the enum, whose DatabaseValue attributes give the stored values A, C, F or
        /// P.
        /// </summary>
        public ClosingCodeType U_Type { get { return Get<ClosingCodeType>(); } set { Set(value); } }
    }
}
