/*
 * Defines the Resource Costing header UDO and links it to its two line tables. CreateUDOTable
 * builds a master-data table with header fields, find columns and a unique index. It sets which
 * UDO operations are allowed and attaches an authorization entry. SetChildTables names CostsTable
 * and OverheadCostsTable as children; both carry TableInstall(2), while this header carries
 * TableInstall(1).
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using System;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Costing.ResourceCosting
{
    //resource costing
    [TableInstall(1)]
    public partial class ResourceCostingTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager.
        /// </summary>
        public ResourceCostingTable(IUIDIConnection connection) : base(connection)
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            // Document level permission under the "DORBEFEN_IGSET" group, with the full, read or none
            // options and the UDO code as the linked object.
            List<DocumentAuthorizationInfo> DocumentsAuth = new List<DocumentAuthorizationInfo>(); //default set
            // DocumentsAuth is used only when the AuthorizationUDO is built at the end of this
            // method.
            DocumentsAuth.Add(new DocumentAuthorizationInfo(TableName, "Resource Costing", "DORBEFEN_IGSET", BoUPTOptions.bou_FullReadNone, 4, new string[] { UdoCode }));

            // This constructor overload also takes find columns and indexes, which the lines
            // tables do not pass.
            var t = new UDOTable(GetHeaderFields(), GetFindColumns(), this.TableName, "Resource Costing", BoUTBTableType.bott_MasterData, GetIndexes());
            t.RegisteredUDOCode = UdoCode;
            t.RegisteredUDOName = this.TableName;
            t.ArchiveTableName = this.ArchiveTableName;
            // Delete, find and log are enabled. Archive, cancel, close, default form creation and
            // year transfer are off, so no default form is generated for this UDO.
            t.CanArchive = BoYesNoEnum.tNO;
            t.CanCancel = BoYesNoEnum.tNO;
            t.CanClose = BoYesNoEnum.tNO;
            t.CanCreateDefaultForm = BoYesNoEnum.tNO;
            t.CanDelete = BoYesNoEnum.tYES;
            t.CanFind = BoYesNoEnum.tYES;
            t.CanLog = BoYesNoEnum.tYES;
            t.CanYearTransfer = BoYesNoEnum.tNO;
            t.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, DocumentsAuth);
            return t;
        }
        protected override void SetChildTables()
        {
            // Children are named by class name as strings, so renaming CostsTable or
            // OverheadCostsTable is not caught by the compiler.
            ChildTablesClasses.AddRange(new string[] { "CostsTable", 
                                                        "OverheadCostsTable" });
        }
        #region Header
        /// <summary>
        /// Header fields are the resource code (20 characters), cost category code (3) and sorting
        /// text (30).
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> Fields = new List<IUDOField>();
            // The variable is named Code, but the field it defines is RscCode.
            IUDOField Code = new UDOTableField();
            Code.SetName("RscCode");
            Code.SetDescription("Resource Code");
            Code.SetType(BoFieldTypes.db_Alpha);
            Code.SetEditSize(20);
            Fields.Add(Code);
            IUDOField CostCategoryCode = new UDOTableField();
            CostCategoryCode.SetName("CostCategoryCode");
            CostCategoryCode.SetDescription("Cost Category Code");
            CostCategoryCode.SetType(BoFieldTypes.db_Alpha);
            CostCategoryCode.SetEditSize(3);
            Fields.Add(CostCategoryCode);
            IUDOField Sorting = new UDOTableField();
            Sorting.SetName("Sorting");
            Sorting.SetDescription("Sorting");
            Sorting.SetType(BoFieldTypes.db_Alpha);
            Sorting.SetEditSize(30);
            Fields.Add(Sorting);
            return Fields;
        }
        /// <summary>
        /// Find columns list the system Code column without a prefix, while the user fields carry
        /// the U_ prefix that SAP Business One gives them.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> FindColumns = new List<IUDOFindColumn>();
            IUDOFindColumn Code = new UDOFindColumn();
            Code.SetColumnAlias("Code");
            Code.SetColumnDescription("Code");
            FindColumns.Add(Code);
            IUDOFindColumn RscCode = new UDOFindColumn();
            RscCode.SetColumnAlias("U_RscCode");
            RscCode.SetColumnDescription("Resource Code");
            FindColumns.Add(RscCode);
            IUDOFindColumn CostCategoryCode = new UDOFindColumn();
            CostCategoryCode.SetColumnAlias("U_CostCategoryCode");
            CostCategoryCode.SetColumnDescription("Cost Category Code");
            FindColumns.Add(CostCategoryCode);
            IUDOFindColumn Sorting = new UDOFindColumn();
            Sorting.SetColumnAlias("U_Sorting");
            Sorting.SetColumnDescription("Sorting");
            FindColumns.Add(Sorting);
            return FindColumns;
        }
        /// <summary>
        /// Declares one unique key over RscCode and CostCategoryCode, named without the U_ prefix.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> Fields = new List<IUDOTableKey>();
            UDOTableKey Index = new UDOTableKey("Index", this.TableName, new string[] { "RscCode", "CostCategoryCode" });
            // Uniqueness applies to the pair. A second header with RscCode "R1" and category "001"
            // is rejected, while "R1" with "002" is allowed.
            Index.Unique = BoYesNoEnum.tYES;
            Fields.Add(Index);
            return Fields;
        }
        #endregion
        
    }
}
