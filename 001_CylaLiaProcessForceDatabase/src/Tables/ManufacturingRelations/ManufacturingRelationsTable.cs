/*
 * Defines a master data table that records how documents in manufacturing link to each other. Each
 * row ties a parent document line to a child document line of a given type, together with an item,
 * its revision and a quantity. CreateUDOTable overrides UDOManager's hook and combines three lists
 * into one UDOTable: the fields from GetFields, the columns the find dialog searches from
 * GetFindColumns, and a unique index from GetIndexes. That index stops the same parent-to-child
 * link from being stored twice.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingRelations
{
    [TableInstall()]
    public partial class ManufacturingRelationsTable : UDOManager
    {

        public ManufacturingRelationsTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> tableFields = this.GetFields();
            List<IUDOFindColumn> findColumns = this.GetFindColumns();
            List<IUDOTableKey> tableIndexes = this.GetIndexes();

            // Unlike the document-lines tables, this overload also takes find columns, and it uses
            // bott_MasterData, so each relation row is a standalone record rather than a line
            // under a header.
            UDOTable manufacturingRelationsUDOTable = new UDOTable(
                tableFields,
                findColumns,
                TableName,
                TableDescription,
                BoUTBTableType.bott_MasterData, tableIndexes);

            manufacturingRelationsUDOTable.RegisteredUDOCode = ObjectCode;
            manufacturingRelationsUDOTable.RegisteredUDOName = TableName;
            // The archive name comes from the class's ArchiveTableName member instead of a
            // literal, while archiving itself is switched off below.
            manufacturingRelationsUDOTable.ArchiveTableName = ArchiveTableName;


            // Cancel, close, archive, year transfer and default form are off. Delete, find and
            // logging are on, so relation rows can be removed outright and searched through the
            // find columns.
            manufacturingRelationsUDOTable.CanArchive = BoYesNoEnum.tNO;
            manufacturingRelationsUDOTable.CanCancel = BoYesNoEnum.tNO;
            manufacturingRelationsUDOTable.CanClose = BoYesNoEnum.tNO;
            manufacturingRelationsUDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            manufacturingRelationsUDOTable.CanDelete = BoYesNoEnum.tYES;
            manufacturingRelationsUDOTable.CanFind = BoYesNoEnum.tYES;
            manufacturingRelationsUDOTable.CanLog = BoYesNoEnum.tYES;

            manufacturingRelationsUDOTable.CanYearTransfer = BoYesNoEnum.tNO;


            return manufacturingRelationsUDOTable;
        }

        private List<IUDOField> GetFields()
        {
            List<IUDOField> fieldsCollection = new List<IUDOField>();

            UDOTableField field = new UDOTableField();

            // ItemCode allows 50 characters and Revision allows 20.
            field.SetName("ItemCode");
            field.SetDescription("ItemCode");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fieldsCollection.Add(field);

            field = new UDOTableField();

            field.SetName("Revision");
            field.SetDescription("Revision");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fieldsCollection.Add(field);


            field = new UDOTableField();
            // Float with the quantity subtype, so it follows the quantity decimal precision of the
            // company.
            field.SetName("Quantity");
            field.SetDescription("Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsCollection.Add(field);

            field = new UDOTableField();

            // Parent and child DocEntry fields are numeric with 11 digits. The LineNum fields set
            // no edit size and keep the default that UDOTableField applies.
            field.SetName("ParentDocEntry");
            field.SetDescription("ParentDocEntry");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fieldsCollection.Add(field);

            field = new UDOTableField();
            field.SetName("ParentLineNum");
            field.SetDescription("ParentLineNum");
            field.SetType(BoFieldTypes.db_Numeric);
            fieldsCollection.Add(field);

            field = new UDOTableField();

            field.SetName("ChildDocEntry");
            field.SetDescription("ChildDocEntry");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fieldsCollection.Add(field);

            field = new UDOTableField();
            field.SetName("ChildLineNum");
            field.SetDescription("ChildLineNum");
            field.SetType(BoFieldTypes.db_Numeric);
            fieldsCollection.Add(field);


            // ChildType tells child kinds apart when they share the same entry and line numbers.
            // It is also the fifth column of the unique index.
            field = new UDOTableField();
            field.SetName("ChildType");
            field.SetDescription("ChildType");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(10);
            fieldsCollection.Add(field);

            return fieldsCollection;
        }
        /// <summary>
        /// Each alias is the field name with the U_ prefix that SAP adds to user-defined columns,
        /// so renaming a field in GetFields requires renaming its alias here too.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> findCols = new List<IUDOFindColumn>();

            UDOFindColumn packagingFindCol = new UDOFindColumn();
            packagingFindCol.SetColumnAlias("U_ItemCode");
            packagingFindCol.SetColumnDescription("ItemCode");
            findCols.Add(packagingFindCol);

            packagingFindCol = new UDOFindColumn();
            packagingFindCol.SetColumnAlias("U_Revision");
            packagingFindCol.SetColumnDescription("Revision");
            findCols.Add(packagingFindCol);

            packagingFindCol = new UDOFindColumn();
            packagingFindCol.SetColumnAlias("U_ChildDocEntry");
            packagingFindCol.SetColumnDescription("ChildDocEntry");
            findCols.Add(packagingFindCol);

            packagingFindCol = new UDOFindColumn();
            packagingFindCol.SetColumnAlias("U_ParentDocEntry");
            packagingFindCol.SetColumnDescription("ParentDocEntry");
            findCols.Add(packagingFindCol);

            return findCols;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> newKeyCollection = new List<IUDOTableKey>();
            // The index covers the parent line, the child line and ChildType. For example, two
            // rows with ParentDocEntry 5, ParentLineNum 1, ChildDocEntry 9, ChildLineNum 2 and the
            // same ChildType collide, but the second row is accepted if its ChildType differs.
            // ItemCode and Quantity are not part of the key.
            UDOTableKey IndexU = new UDOTableKey("Index", TableName, new[] { "ParentDocEntry", "ParentLineNum", "ChildDocEntry", "ChildLineNum", "ChildType" });
            IndexU.Unique = BoYesNoEnum.tYES;
            newKeyCollection.Add(IndexU);
            return newKeyCollection;
        }

        /// <summary>
        /// Empty: relations are stored as flat rows with no child tables.
        /// </summary>
        protected override void SetChildTables() { }

    }
}
