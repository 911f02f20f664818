using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>A user's level of one of the add-on's permissions (the client's user permissions).</summary>
    public enum AuthorizationType
    {
        Full,
        ReadOnly,
        Denied
    }

    public static class AuthorizationUtils
    {
        /// <summary>
        /// The user's level of the permission: full for a superuser or a full permission (F), read
        /// only for R, denied otherwise (N, or none given).
        /// </summary>
        public static AuthorizationType GetAuthorizationType(string token, int userId, string permissionId)
        {
            var qm = new QueryManager();
            qm.CommandText = "SELECT CASE WHEN U.\"SUPERUSER\" = 'Y' OR P.\"Permission\" = 'F' THEN 'F' WHEN P.\"Permission\" = 'R' THEN 'R' ELSE 'N' END AS \"Permission\" "
                + "FROM \"OUSR\" U LEFT JOIN \"USR3\" P ON P.\"UserLink\" = U.\"USERID\" AND P.\"PermId\" = @permissionId WHERE U.\"USERID\" = @userId";
            qm.AddParameter("permissionId", permissionId);
            qm.AddParameter("userId", userId);
            using (CTRecordset rs = qm.Execute(token))
            {
                string permission = rs.RecordCount > 0 ? (string)rs.Fields.Item("Permission").Value : "N";
                return permission == "F" ? AuthorizationType.Full : permission == "R" ? AuthorizationType.ReadOnly : AuthorizationType.Denied;
            }
        }
    }
}
