/*
 * Implements the team as a UDO bean with one child collection of member lines, and adds a screen
 * load that shows employee names next to the stored ids. The explicit UIUDOBean.LoadToForm first
 * loads the bean's fields, then fetches the chargehand and each member through EmployeeTools and
 * writes their names into user data sources.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;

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

        /// <summary>
        /// Shows the team with the names of its employees (OHEM): the chargehand's first, last and
        /// full name ("first last") in ChhFrNmDS, ChhLsNmDS and ChhFlNmDS, each member's first and
        /// last name in its row's fstNamCol and lstNamCol (through MemFrNmDS and MemLsNmDS).
        /// </summary>
        void UIUDOBean.LoadToForm(Form form)
        {
            // An explicit implementation cannot be called by name, so this call goes to the
            // class's own LoadToForm, and the stored fields reach the screen before the names are
            // added.
            LoadToForm(form);
            UserDataSources names = form.DataSources.UserDataSources;
            Dictionary<string, string> chargehand = EmployeeTools.GetEmployeeData(Token, U_TeamChargehandId);
            names.Item("ChhFrNmDS").ValueEx = Field(chargehand, "firstName");
            names.Item("ChhLsNmDS").ValueEx = Field(chargehand, "lastName");
            // Trim drops the spare space when one part is empty: first name "Ann" with no last
            // name gives "Ann".
            names.Item("ChhFlNmDS").ValueEx = string.Format("{0} {1}", Field(chargehand, "firstName"), Field(chargehand, "lastName")).Trim();
            var matrix = (Matrix)form.Items.Item("teamMemMtx").Specific;
            DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_TEM1");
            // Stops at whichever is shorter, the matrix rows or the data source rows. Matrix rows
            // count from 1 and data source offsets count from 0, hence row - 1.
            for (int row = 1; row <= matrix.RowCount && row <= lines.Size; row++)
            {
                // The offset must point at this line before SetLineData copies the data sources
                // into the matrix row.
                lines.Offset = row - 1;
                int employeeId;
                // A blank or non-numeric U_EmpId leaves employeeId at 0, and the lookup then runs
                // for id 0.
                int.TryParse(lines.GetValue("U_EmpId", row - 1).Trim(), out employeeId);
                Dictionary<string, string> member = EmployeeTools.GetEmployeeData(Token, employeeId);
                names.Item("MemFrNmDS").ValueEx = Field(member, "firstName");
                names.Item("MemLsNmDS").ValueEx = Field(member, "lastName");
                matrix.SetLineData(row);
            }
        }

        /// <summary>
        /// Returns the column's value, or an empty string when the lookup result has no such
        /// column.
        /// </summary>
        private static string Field(Dictionary<string, string> employee, string column)
        {
            string name;
            return employee.TryGetValue(column, out name) ? name : string.Empty;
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
