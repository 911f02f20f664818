using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    public partial class Resource
    {
        /// <summary>
        /// The group follows the group name shown on the form (GrpNameDS, which the user may edit or clear
        /// after the group's choose-from-list filled it): no name, no group; a name of a group, that group.
        /// </summary>
        public void CorrectResourceGroup(SAPbouiCOM.Form form)
        {
            string name = form.DataSources.UserDataSources.Item("GrpNameDS").ValueEx.Trim();
            if (name.Length == 0)
            {
                U_RscGrpCode = string.Empty;
                return;
            }
            string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_ORGR", "U_RscGrpCode", "U_RscGrpName", name);
            if (!string.IsNullOrEmpty(code))
            {
                U_RscGrpCode = code;
            }
        }
    }
}
