// Replacement of the maker's framework (CylaLia.Core), written from its callers: entries of the
// add-on's permission tree (user authorizations).
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Setup.UDO.Model
{
    /// <summary>One entry: its ID, name, parent, options, level and the forms it governs.</summary>
    public partial class DocumentAuthorizationInfo
    {
        public DocumentAuthorizationInfo(string tableName, string tableDescription = null, string addonAlias = "",
            BoUPTOptions defaultPermission = BoUPTOptions.bou_FullReadNone, int addonPermissionBit = 1, params string[] permissionCodes)
        {
            PermissionID = tableName;
            Name = tableDescription ?? tableName;
            ParentID = addonAlias;
            Option = defaultPermission;
            Level = addonPermissionBit;
            FormTypes = permissionCodes ?? new string[0];
        }

        /// <summary>The same entry, as the callers that name its arguments FORM_UID, BOUPT, PermissionIndex and ObjectCodes give it.</summary>
        public DocumentAuthorizationInfo(string tableName, string tableDescription, string FORM_UID, BoUPTOptions BOUPT, int PermissionIndex, IEnumerable<string> ObjectCodes)
            : this(tableName, tableDescription, FORM_UID, BOUPT, PermissionIndex, ObjectCodes == null ? null : new List<string>(ObjectCodes).ToArray())
        {
        }

        public string PermissionID { get; set; }
        public string Name { get; set; }
        public string ParentID { get; set; }
        public BoUPTOptions Option { get; set; }
        public int Level { get; set; }
        public string[] FormTypes { get; set; }
    }

    /// <summary>The group entry of a user object and the entries under it.</summary>
    public partial class AuthorizationUDO
    {
        public AuthorizationUDO(string permissionId, string name = null, BoUPTOptions option = BoUPTOptions.bou_FullReadNone,
            List<DocumentAuthorizationInfo> documentAuthorizations = null)
        {
            PermissionID = permissionId;
            Name = name ?? permissionId;
            Option = option;
            DocumentAuthorizations = documentAuthorizations ?? new List<DocumentAuthorizationInfo>();
        }

        public string PermissionID { get; set; }
        public string Name { get; set; }
        public BoUPTOptions Option { get; set; }
        public List<DocumentAuthorizationInfo> DocumentAuthorizations { get; set; }
    }

    /// <summary>The add-on's permission tree, installed from the [AuthorizationInstall] class.</summary>
    public abstract partial class AuthorizationInfo
    {
        public string PermissionID { get; set; }
        public string Name { get; set; }
        public BoUPTOptions Option { get; set; }
        public int Level { get; set; }
        public List<DocumentAuthorizationInfo> DocumentAuthorizations { get; set; } = new List<DocumentAuthorizationInfo>();
    }
}
