/*
 * Defines the Ingredient Classification Type master-data object, which holds a code, a description
 * and remarks for each record. CreateUDOTable first builds an authorization entry, then the table
 * from the header field, find column and index builders. It sets the registration names and
 * feature flags and attaches the entry under a CT_ProcessForce root. SetChildTables adds nothing,
 * so the object is header-only.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.IngredientClassificationType
{
    [TableInstall]
    public partial class IngredientClassificationType : UDOManager
    {
        public IngredientClassificationType(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            // Unlike the entry in IngredientClassification, this one names DORBEFEN_IGSET as its
            // parent id rather than CT_ProcessForce. It also lists the object code as the literal
            // DORBEFEN_IgdClTp instead of UdoCode, so nothing in the code ties that literal to the
            // registered code.
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName,
                "Ingredient Classification Type",
                "DORBEFEN_IGSET", BoUPTOptions.bou_FullReadNone, 4, new[] {"DORBEFEN_IgdClTp"}));

            var result = new UDOTable(GetHeaderFields(),
                GetFindColumns(),
                TableName, "Ingredient Classification Type",
                BoUTBTableType.bott_MasterData, GetIndexes()
            );
            // UdoCode and TableName are the registration identifiers, and TableName is also the
            // table the index below is built on.
            result.RegisteredUDOCode = UdoCode;
            result.RegisteredUDOName = TableName;

            result.ArchiveTableName = ArchiveTableName;

            // Deletion, find mode and logging are on. Archive, cancel, close, year transfer and a
            // generated default form are off.
            result.CanArchive = BoYesNoEnum.tNO;
            result.CanCancel = BoYesNoEnum.tNO;
            result.CanClose = BoYesNoEnum.tNO;
            result.CanCreateDefaultForm = BoYesNoEnum.tNO;
            result.CanDelete = BoYesNoEnum.tYES;
            result.CanFind = BoYesNoEnum.tYES;
            result.CanLog = BoYesNoEnum.tYES;
            result.CanYearTransfer = BoYesNoEnum.tNO;

            result.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                documentAuthorizationInfos);

            return result;
        }

        /// <summary>
        /// Left empty, so the object has no line tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            // Code here is a user field, separate from the object's own Code column; both the
            // U_Code find column and the unique index use it.
            IUDOField field = new UDOTableField();
            field.SetName("Code");
            field.SetDescription("Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            field.SetEditSize(20);
            result.Add(field);

            IUDOField field1 = new UDOTableField();
            field1.SetName("Desc");
            field1.SetDescription("Description");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetSubType(BoFldSubTypes.st_None);
            field1.SetEditSize(100);
            result.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("Remarks");
            field2.SetDescription("Remarks");
            // The memo field has no edit size, unlike the two alpha fields above.
            field2.SetType(BoFieldTypes.db_Memo);
            result.Add(field2);

            return result;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();
            // All three header fields are searchable, listed in declaration order.
            IUDOFindColumn findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_Code");
            findColumn.SetColumnDescription("Code");
            result.Add(findColumn);
            
            IUDOFindColumn findColumn2 = new UDOFindColumn();
            findColumn2.SetColumnAlias("U_Desc");
            findColumn2.SetColumnDescription("Description");
            result.Add(findColumn2);
            
            IUDOFindColumn findColumn3 = new UDOFindColumn();
            findColumn3.SetColumnAlias("U_Remarks");
            findColumn3.SetColumnDescription("Remarks");
            result.Add(findColumn3);
            
            return result;
        }

        private List<IUDOTableKey> GetIndexes() 
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();
            // The index is unique on Code, so each classification type code, for example T1, can
            // appear in one record only.
            UDOTableKey index = new UDOTableKey("Index", TableName, new[] {"Code"});
            index.Unique = BoYesNoEnum.tYES;
            result.Add(index)
            ;
            return result;
        }
    }
}
