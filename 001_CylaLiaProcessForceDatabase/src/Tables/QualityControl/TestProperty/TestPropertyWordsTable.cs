/*
 * Defines the words line table that TestPropertyTable lists as a child. It is a
 * bott_MasterDataLines UDOTable with a single WordCode field and the same flag settings as its
 * parent, but no find columns, keys or authorizations of its own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProperty
{
    [TableInstall]

    public partial class TestPropertyWordsTable : UDOManager
    {
        public TestPropertyWordsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> childFields = DefineChildFields();
            // Uses the UDOTable overload that takes no find columns or keys.
            var result = new UDOTable(childFields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines)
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
            };

            return result;
        }

        /// <summary>
        /// Adds nothing, so the words lines have no further child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineChildFields()
        {
            var result = new List<IUDOField>();

            // Each line stores one word code of up to 20 characters, the same width as
            // TestPrpCode.
            IUDOField field = new UDOTableField();
            field.SetName("WordCode");
            field.SetDescription("Word Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            result.Add(field);

            return result;
        }
    }
}
