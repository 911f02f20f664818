/*
 * Defines a master-data user-defined object whose records map a form type and an item ID to a help
 * file path. The class is marked for installation through the TableInstall attribute.
 * CreateUDOTable assembles the object from three private builders: header fields, find columns and
 * a key. It then sets the registration names and feature flags and attaches an authorization tree
 * rooted at the CT_ProcessForce id. SetChildTables adds nothing, so the object has a header table
 * only.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.HelpConfig
{
    [TableInstall]
    public partial class HelpConfigTable : UDOManager
    {
        public HelpConfigTable(IUIDIConnection company) : base(company) { }

        protected override IUDOTable CreateUDOTable()
        {
            // One authorization entry covering ObjectCode, nested under the same CT_ProcessForce
            // id that is passed to AuthorizationUDO at the end of the method.
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName,
                "Help Configurator",
                "CT_ProcessForce", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

            var result = new UDOTable(CreateFieldsForHeaderTable(),
                CreateFindColumnsList(),
                TableName,
                TableDescription,
                BoUTBTableType.bott_MasterData,
                GetKeys());

            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.ArchiveTableName = ArchiveTableName;
            // Logging, find mode and deletion are switched on. Archiving, cancel, close and year
            // transfer stay off, and no default form is generated for the object.
            result.CanLog = BoYesNoEnum.tYES;
            result.CanFind = BoYesNoEnum.tYES;
            result.CanArchive = BoYesNoEnum.tNO;
            result.CanCancel = BoYesNoEnum.tNO;
            result.CanDelete = BoYesNoEnum.tYES;
            result.CanClose = BoYesNoEnum.tNO;
            result.CanCreateDefaultForm = BoYesNoEnum.tNO;
            result.CanYearTransfer = BoYesNoEnum.tNO;

            result.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                documentAuthorizationInfos);

            return result;
        }

        /// <summary>
        /// Left empty on purpose of the override contract: no child table class names are added, so
        /// records have no lines.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> result = new List<IUDOField>();

            // Field names are declared without the U_ prefix. The find columns below refer to the
            // same fields as U_FormType and so on, while the key uses the bare names, so a rename
            // has to be made in all three places.
            var formTypeField = new UDOTableField();
            formTypeField.SetName("FormType");
            formTypeField.SetDescription("Form Type");
            formTypeField.SetType(BoFieldTypes.db_Alpha);
            formTypeField.SetEditSize(50);
            result.Add(formTypeField);

            var itemUniqueIdField = new UDOTableField();
            itemUniqueIdField.SetName("ItemUniqueId");
            itemUniqueIdField.SetDescription("Item Unique ID");
            itemUniqueIdField.SetType(BoFieldTypes.db_Alpha);
            itemUniqueIdField.SetEditSize(20);
            result.Add(itemUniqueIdField);

            // At 254 characters this is the widest field here, and a path longer than that cannot
            // be stored in it.
            var helpFilePath = new UDOTableField();
            helpFilePath.SetName("HelpFilePath");
            helpFilePath.SetDescription("Help File Path");
            helpFilePath.SetType(BoFieldTypes.db_Alpha);
            helpFilePath.SetEditSize(254);
            result.Add(helpFilePath);

            return result;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();

            // Code has no U_ prefix, unlike the other three columns, so it refers to the object's
            // own Code column rather than to any user field declared above.
            var codeColumn = new UDOFindColumn();
            codeColumn.SetColumnAlias("Code");
            codeColumn.SetColumnDescription("Code");
            result.Add(codeColumn);

            var formTypeColumn = new UDOFindColumn();
            formTypeColumn.SetColumnAlias("U_FormType");
            formTypeColumn.SetColumnDescription("Form Type");
            result.Add(formTypeColumn);

            var itemUniqueIdColumn = new UDOFindColumn();
            itemUniqueIdColumn.SetColumnAlias("U_ItemUniqueId");
            itemUniqueIdColumn.SetColumnDescription("Item Unique ID");
            result.Add(itemUniqueIdColumn);

            var helpFilePathColumn = new UDOFindColumn();
            helpFilePathColumn.SetColumnAlias("U_HelpFilePath");
            helpFilePathColumn.SetColumnDescription("Help File Path");
            result.Add(helpFilePathColumn);

            return result;
        }

        private List<IUDOTableKey> GetKeys()
        {
            var result = new List<IUDOTableKey>();
            // The key is unique over both fields together. For example, form type F1 may have rows
            // for items A and B, but a second row with F1 and A is not allowed.
            var tableKeyFormItemIdColumn = new UDOTableKey("Index", TableName, new string[] { "FormType", "ItemUniqueId" });
            tableKeyFormItemIdColumn.Unique = BoYesNoEnum.tYES;
            result.Add(tableKeyFormItemIdColumn);

            return result;
        }
    }
}
