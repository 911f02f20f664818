/*
 * Maps a complaint group record onto a bean. The UDO code and the header table name are fixed
 * strings, and each field is read and written through the base class's Get and Set. Unlike the
 * quality control beans beside it, it derives straight from UDOBean.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup
{
    [UDOObject(ObjectTypes.ComplaintGroup)]
    public class ComplaintGroup : UDOBean, IComplaintGroup
    {

        public ComplaintGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ComplaintGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCGR"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Complaint reasons point at a group by this value, not by Code.
        /// </summary>
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Customer { get { return Get<string>(); } set { Set(value); } }
        public string U_Supplier { get { return Get<string>(); } set { Set(value); } }
        public string U_Internal { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
