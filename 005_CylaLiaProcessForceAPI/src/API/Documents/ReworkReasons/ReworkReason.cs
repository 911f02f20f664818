/*
 * Maps a rework reason object onto its header table. GroupName is not a stored field: it is a
 * cached lookup of the group's Name.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents
{
    [UDOObject(ObjectTypes.ReworkReason, ObjectTypes.ReworkReasons)]
    public class ReworkReason : UDOBean, IReworkReason
    {
        private string groupName;

        public ReworkReason(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_RWReasonCodes"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORWRS"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonGroup { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public string GroupName
        {
            get
            {
                // A null groupName means no lookup has been done yet. With an empty U_ReasonGroup
                // it stays null; a found name is kept and is not refreshed if U_ReasonGroup
                // changes later. Setting it to null forces a new lookup on the next read.
                if (groupName == null && !string.IsNullOrEmpty(U_ReasonGroup))
                {
                    groupName = QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_ORWRG", "Name", "Code", U_ReasonGroup);
                }
                return groupName;
            }
            set { groupName = value; }
        }
    }
}
