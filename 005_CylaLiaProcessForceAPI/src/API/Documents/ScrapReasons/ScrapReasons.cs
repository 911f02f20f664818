/*
 * Binds a scrap reason record to its header table through the base bean's field accessors, and
 * gives it a group name looked up on demand: the first read with a group code queries the group
 * table's Name by that Code and keeps the answer for later reads.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents
{
    [UDOObject(ObjectTypes.ScrapReasons, ObjectTypes.pfScrapReasonsColl, ObjectTypes.SCReasonCodes)]
    public class ScrapReasons : UDOBean, IScrapReasons
    {
        private string groupName;

        public ScrapReasons(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_SCReasonCodes"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSCRS"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonGroup { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public string GroupName
        {
            get
            {
                // No group code means no query and a null name; a lookup that yields null is tried
                // again on the next read, and a name set through the setter is returned without
                // any query.
                if (groupName == null && !string.IsNullOrEmpty(U_ReasonGroup))
                {
                    groupName = QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OSCRG", "Name", "Code", U_ReasonGroup);
                }
                return groupName;
            }
            set { groupName = value; }
        }
    }
}
