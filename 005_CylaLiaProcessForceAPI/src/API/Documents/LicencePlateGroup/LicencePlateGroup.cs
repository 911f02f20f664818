/*
 * Maps the licence plate group onto DORBEFEN_OLPG, which serves as both UDO code and table, with
 * only Code and Name; the UDOObject attribute lists both the LicencePlateGroup and
 * LicensePlateGroup spellings of the object type.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.LicencePlateGroup
{
    [UDOObject(ObjectTypes.LicencePlateGroup, ObjectTypes.LicensePlateGroup)]
    public class LicencePlateGroup : UDOBean, ILicencePlateGroup
    {

        public LicencePlateGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OLPG"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OLPG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
    }
}
