using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Team
{
    [UDOObject(ObjectTypes.Team)]
    public class Team : UDOBean, ITeam
    {
        private readonly TeamMembers members;

        public Team(string token) : base(token)
        {
            members = RegisterChild(new TeamMembers(this), "Members");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Team"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTEM"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TeamCode { get { return Get<string>(); } set { Set(value); } }
        public int U_TeamChargehandId { get { return Get<int>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public ITeamMembers Members
        {
            get { return members; }
        }
    }

    public class TeamMembers : ChildBeans<ITeamMembers>, ITeamMembers
    {
        public TeamMembers(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TEM1"; }
        }

        public string U_TeamCode { get { return Get<string>(); } set { Set(value); } }
        public int U_EmpId { get { return Get<int>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
