/*
 * Defines an SAP Business One master-data user object for order recommendations, with two user
 * fields, two find columns and one unique index over both fields. CreateUDOTable collects the
 * field, find-column and index lists from the three private builders and then sets the object's
 * capabilities. Delete, find and log are on, while archive, cancel, close, default form and year
 * transfer are off. SetChildTables adds nothing, so the object has no line table.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OrderRecommendation
{
    [TableInstall]
    public partial class OrderRecommendationTable : UDOManager
    {
        public OrderRecommendationTable(IUIDIConnection company) : base(company)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var i = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, "Order Recommendation",
                BoUTBTableType.bott_MasterData, GetIndexes());
            i.RegisteredUDOCode = UdoCode;
            i.RegisteredUDOName = TableName;
            i.ArchiveTableName = ArchiveTableName;
            i.CanArchive = BoYesNoEnum.tNO;
            i.CanCancel = BoYesNoEnum.tNO;
            i.CanClose = BoYesNoEnum.tNO;
            i.CanCreateDefaultForm = BoYesNoEnum.tNO;
            i.CanDelete = BoYesNoEnum.tYES;
            i.CanFind = BoYesNoEnum.tYES;
            i.CanLog = BoYesNoEnum.tYES;
            i.CanYearTransfer = BoYesNoEnum.tNO;
            return i;
        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField docNo = new UDOTableField();
            // The bare name is used here and in the index key, while the find column refers to the
            // stored column as U_OrdRcmDocNo, the prefix SAP Business One gives user fields.
            docNo.SetName("OrdRcmDocNo");
            docNo.SetDescription("Order Recommendation Doc. No.");
            docNo.SetType(BoFieldTypes.db_Numeric);
            docNo.SetEditSize(11);
            fields.Add(docNo);

            UDOTableField cardCode = new UDOTableField();
            cardCode.SetName("CardCode");
            cardCode.SetDescription("Business Partner Code");
            cardCode.SetType(BoFieldTypes.db_Alpha);
            // Business partner codes are limited to 15 characters here.
            cardCode.SetEditSize(15);
            fields.Add(cardCode);

            return fields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var findColumnsCollection = new List<IUDOFindColumn>();

            // Code is the built-in key column of a master-data table, so it carries no U_ prefix.
            IUDOFindColumn code = new UDOFindColumn();
            code.SetColumnAlias("Code");
            code.SetColumnDescription("Code");
            findColumnsCollection.Add(code);

            IUDOFindColumn ordRcmDocNo = new UDOFindColumn();
            ordRcmDocNo.SetColumnAlias("U_OrdRcmDocNo");
            ordRcmDocNo.SetColumnDescription("Order Recommendation Doc. No.");
            findColumnsCollection.Add(ordRcmDocNo);

            return findColumnsCollection;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> indexes = new List<IUDOTableKey>();

            // The key covers both fields together, so a doc number may repeat across business
            // partners but not within one. For example, (5, C001) and (5, C002) can coexist, while
            // a second (5, C001) breaks the unique index.
            UDOTableKey index = new UDOTableKey("Index", TableName, new string[] { "OrdRcmDocNo", "CardCode" });
            index.Unique = BoYesNoEnum.tYES;

            indexes.Add(index);

            return indexes;
        }
    }
}
