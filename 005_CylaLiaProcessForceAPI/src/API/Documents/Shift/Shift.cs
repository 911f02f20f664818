/*
 * Implements the shift as a UDO bean with no child lines. It names its UDO code and header table,
 * and passes each header property through the base class's Get and Set.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Shift
{
    [UDOObject(ObjectTypes.Shift, ObjectTypes.DORBEFEN_OShift, ObjectTypes.DORBEFEN_Shift)]
    public class Shift : UDOBean, IShift
    {

        public Shift(string token) : base(token)
        {
        }

        /// <summary>
        /// The UDO code and the table name differ: the object is DORBEFEN_Shift, while its header
        /// rows sit in DORBEFEN_OSHF.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_Shift"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSHF"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ShfCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ShfName { get { return Get<string>(); } set { Set(value); } }
        public string U_ShfRemarks { get { return Get<string>(); } set { Set(value); } }
    }
}
