/*
 * Builds the schema for a one-column master-data lines table holding a three-character country
 * code. It is registered under the class's attachment name, description and default-code
 * constants. Unlike the other tables here, it sets no archive or log option.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
  [TableInstall]
    partial class ItemDetailsOriginsTable : UDOManager
    {
        public ItemDetailsOriginsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFields();
            // The name and description come from constants named for attachments, and the same
            // name is registered as the UDO name.
            IUDOTable result = new UDOTable(fields, ROW_TABLE_ATTACHMENTS_NAME, ROW_TABLE_ATTACHMENTS_DESCRIPTION, BoUTBTableType.bott_MasterDataLines);
            result.RegisteredUDOName = ROW_TABLE_ATTACHMENTS_NAME;
            result.RegisteredUDOCode = ROW_TABLE_ATTACHMENT_DEFAULT_CODE;

            return result;
        }

        private List<IUDOField> CreateFields()
        {
            var result = new List<IUDOField>();

            IUDOField countryCode = new UDOTableField();
            countryCode.SetName("CountryCode"); 
            countryCode.SetDescription("Country Code");
            countryCode.SetType(BoFieldTypes.db_Alpha);
            // An edit size of 3 allows at most three characters per country code.
            countryCode.SetEditSize(3);
            result.Add(countryCode);

            return result;
        }

        /// <summary>
        /// Empty override, so no child tables are declared.
        /// </summary>
        protected override void SetChildTables()
        {
            
        }
    }
}
