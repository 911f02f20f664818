using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>A user's level of one of the add-on's permissions (the client's user permissions).</summary>
    public enum AuthorizationType
    {
        Full,
        ReadOnly,
        Denied,
        No = Denied,
    }

    public static class AuthorizationUtils
    {
        /// <summary>
        /// The user's level of the permission, as the DI API's GetSystemPermission gives it for the
        /// user's code: full (1), read only (2), denied otherwise.
        /// </summary>
        public static AuthorizationType GetAuthorizationType(string token, int userId, string permissionId)
        {
            return GetAuthorizationType(token, QueryManager.ExecuteSimpleQuery<string>(token, "OUSR", "USER_CODE", "USERID", userId), permissionId);
        }

        /// <summary>The same for the user's code.</summary>
        public static AuthorizationType GetAuthorizationType(string token, string userCode, string permissionId)
        {
            SAPbobsCOM.SBObob bridge = ConnectionHolder.GetCompany(token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);
            SAPbobsCOM.Recordset rs = bridge.GetSystemPermission(userCode, permissionId);
            string permission = rs.RecordCount > 0 ? System.Convert.ToString(rs.Fields.Item(0).Value) : "0";
            return permission == "1" ? AuthorizationType.Full : permission == "2" ? AuthorizationType.ReadOnly : AuthorizationType.Denied;
        }
    }
}
