/*
 * Defines the test protocol template master data object and, below a version threshold, removes
 * one user key. CreateUDOTable combines the header fields, find columns and a unique key on
 * TemplateCode with the object flags and an authorization entry into a bott_MasterData UDOTable.
 * SetChildTables links the template properties lines and a business partner relations lines table.
 * BeforeUpdateTableKeys removes user key 0 of @DORBEFEN_OTPT when current_version is below 1.652,
 * registers any exception instead of throwing it, and releases the COM object.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Exceptions;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocolTemplate
{
    [TableInstall]
    public partial class TestProtocolTemplateTable : UDOManager
    {
        public TestProtocolTemplateTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The authorization uses the caption Test Protocol Templates and the DORBEFEN_QCONTR
            // group, whereas the test property and sampling objects use DORBEFEN_QCSET.
            var AuthDefinition = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, "Test Protocol Templates", "DORBEFEN_QCONTR", BoUPTOptions.bou_FullReadNone, 2, ObjectCode)
            };
            List<IUDOField> childFields = DefineHeaderFields();
            List<IUDOFindColumn> findColumns = DefineFindColumns();
            List<IUDOTableKey> keys = DefineKeys();

            var result = new UDOTable(childFields, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, keys)
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, AuthDefinition)
            };

            return result;
        }

        protected override void SetChildTables()
        {
            // Child tables are given as class names in text, so the compiler does not check that
            // each name matches an existing class.
            ChildTablesClasses.AddRange(new[] {
                "TestProtocolTemplatePropertiesTable",
                "TestProtocolTemplateTestPropertiesBusinessPartnerRelationsTable"
            });

        }

        private List<IUDOField> DefineHeaderFields()
        {
            var result = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("TemplateCode");
            field.SetDescription("Template Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("TemplateName");
            field.SetDescription("Template Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            result.Add(field);

            field = new UDOTableField();
            // Header user fields: code and group code of up to 20 characters, a name of up to 100,
            // two date-only validity fields, and memo remarks.
            field.SetName("GrpCode");
            field.SetDescription("Test Protocol Group Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("ValidFromDate");
            field.SetDescription("Valid From Date");
            field.SetType(BoFieldTypes.db_Date);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("ValidToDate");
            field.SetDescription("Valid To Date");
            field.SetType(BoFieldTypes.db_Date);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            result.Add(field);

            return result;
        }
        private List<IUDOFindColumn> DefineFindColumns()
        {
            var result = new List<IUDOFindColumn>();
            // Unlike the test property find columns, these include the date fields, so templates
            // can be searched by validity dates as well as by code, name, group and remarks.
            IUDOFindColumn field = new UDOFindColumn();
            field.SetColumnAlias("Code");
            field.SetColumnDescription("Code");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_TemplateCode");
            field.SetColumnDescription("Template Code");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_TemplateName");
            field.SetColumnDescription("Template Name");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_GrpCode");
            field.SetColumnDescription("Test Protocol Group Code");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_ValidFromDate");
            field.SetColumnDescription("Valid From Date");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_ValidToDate");
            field.SetColumnDescription("Valid To Date");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_Remarks");
            field.SetColumnDescription("Remarks");
            result.Add(field);

            return result;
        }

        /// <summary>
        /// Only current_version is read, and every path returns null. For example, 1.65 is below
        /// 1.652, so the key is removed; 1.7 skips straight to the return.
        /// </summary>
        public override object BeforeUpdateTableKeys(double current_version, double Final_Version)
        {
            if (current_version < 1.652)
            {
                UserKeysMD uk = null;
                try
                {
                    uk = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oUserKeys) as UserKeysMD;
                    // GetByKey looks up key index 0 on user table @DORBEFEN_OTPT and returns false
                    // if that key does not exist, in which case nothing is removed.
                    if (uk.GetByKey("@DORBEFEN_OTPT", 0))
                    {
                        var retCode = uk.Remove();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from getting, looking up or removing the key goes to the
                    // exception handler and is not rethrown, so the method still returns null.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The metadata object is a COM object. Releasing it in finally frees it
                    // whether the lookup succeeded, failed or threw, and the null check covers a
                    // failure before it was obtained.
                    if (uk != null)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uk);
                }
            }
            return null;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>();
            // This key is named Idx rather than Index and keeps TemplateCode unique across
            // templates.
            result.Add(new UDOTableKey("Idx", TableName, "TemplateCode") { Unique = BoYesNoEnum.tYES });
            return result;
        }
    }
}
