/*
 * Defines the used-license-plates lines table of a plate reference: each row holds one 8-character
 * license plate code. It is registered as bott_DocumentLines under DORBEFEN_PLR4 with archiving
 * into DORBEFEN_APLR4 and is listed as a child of PlateReferencesTable.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlateReferences
{
    [TableInstall]
    public class PlateReferencesUsedLicensePlates : UDOManager
    {
        public PlateReferencesUsedLicensePlates(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            return new UDOTable(fields, "DORBEFEN_PLR4", TableDescription, BoUTBTableType.bott_DocumentLines)
            {
                RegisteredUDOName = "DORBEFEN_PLR4",
                RegisteredUDOCode = "DORBEFEN_PLR4",
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_APLR4"
            };
        }

        protected override void SetChildTables() { }

        /// <summary>
        /// Returns a one-element list holding only LicPltCode. Its description string is passed
        /// exactly as written.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();
            IUDOField uDOField;
            uDOField = new UDOTableField();
            uDOField.SetName("LicPltCode");
            uDOField.SetDescription("License Pkate Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            return fields;
        }
    }
}
