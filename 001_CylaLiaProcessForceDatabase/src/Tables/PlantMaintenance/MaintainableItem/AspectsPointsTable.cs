/*
 * Builds the definition of a master-data-lines user table, registered as a user-defined object,
 * that describes aspect points on maintainable items. Each point row carries identifying text, a
 * date, a nominal value with lower and upper threshold bands, the codes linked to those bands, and
 * point type details. Install order 2 comes from the TableInstall attribute, and the connection
 * goes to the UDOManager base. CreateUDOTable combines the 26 columns from CreateFieldsForTable
 * with an empty key list and then sets the capability flags. SetChildTables adds nothing, so the
 * object stands alone.
 */
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.ProcessForce.API.Resources.Goods;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    [TableInstall(tableInstallorder: 2)]
    public partial class AspectsPointsTable : UDOManager
    {
        /// <summary>
        /// Only passes the connection to UDOManager; no fields are set here.
        /// </summary>
        public AspectsPointsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The column list is built first because the UDOTable constructor needs it as an
            // argument.
            List<IUDOField> fields = CreateFieldsForTable();
            // The table type is bott_MasterDataLines, and the key list comes from
            // CreateKeysCollection, which returns an empty list. TableName and TableDescription
            // name the table; they are members of this partial class.
            IUDOTable table = new UDOTable(fields: fields, tableName: TableName, tableDescription: TableDescription, tableType: BoUTBTableType.bott_MasterDataLines, keys: CreateKeysCollection());
            // The registered object uses the same name as the table, while ObjectCode gives its
            // code.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // Logging and deletion are the only capabilities turned on. With CanCreateDefaultForm
            // set to tNO, no default form is generated for this object.
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Sets the archive table name as a literal string, as written.
            table.ArchiveTableName = "DORBEFEN_AMIT6";
            // Returns the configured definition to the UDOManager base.
            return table;
        }

        /// <summary>
        /// Left empty, so this object registers no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            // The list holds 26 columns in a fixed order. Seven are db_Float with st_Quantity:
            // NominalValue plus Extreme, Critical and Preventive limits on both the Min and Max
            // side. Each side also has three text columns, StdWO, PrevWO and ExtremeWO, of 100
            // characters each. Date is the only db_Date column and has no EditSize. The remaining
            // text widths are 20 for Uom, 32 for PointId, 250 for the description columns and 100
            // for the rest.
            List<IUDOField> fields = new List<IUDOField>
            {
                #region AspectPointId

                new UDOTableField()
                {
                    // AspectPointId is stored as text of up to 100 characters, not as a number.
                    Name = "AspectPointId", Description = "Aspect Point Id", Type = BoFieldTypes.db_Alpha, EditSize = 100
                },

                #endregion

                #region Description

                new UDOTableField()
                {
                    Name = "Description",
                    Description = "Description",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 250,
                },

                #endregion

                #region Date

                new UDOTableField()
                {
                    Name="Date",
                    Description="Date",
                    Type=BoFieldTypes.db_Date,
                    SubType = BoFldSubTypes.st_None,
                },

                #endregion

                #region Aspect

                new UDOTableField()
                {
                    Name="Aspect",
                    Description="Aspect",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region AspectDescription

                new UDOTableField()
                {
                    Name="AspectDescription",
                    Description="Aspect Description",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 250,
                },

                #endregion

                #region MethodCode

                new UDOTableField()
                {
                    Name="MethodCode",
                    Description="Method Code",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region MethodClassCode

                new UDOTableField()
                {
                    Name="MethodClassCode",
                    Description="Method Class Code",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region NominalValue

                new UDOTableField()
                {
                    Name="NominalValue",
                    Description="Nominal Value",
                    Type=BoFieldTypes.db_Float,
                    SubType=BoFldSubTypes.st_Quantity,
                },

                #endregion

                #region Uom

                new UDOTableField()
                {
                    Name="Uom",
                    Description="Unit of Measure",
                    Type=BoFieldTypes.db_Alpha,
                    SubType=BoFldSubTypes.st_None,
                    EditSize = 20,
                },

                #endregion

                #region MinExtreme

                new UDOTableField()
                {
                    Name="MinExtreme",
                    Description="Min. Extreme",
                    Type=BoFieldTypes.db_Float,
                    SubType=BoFldSubTypes.st_Quantity,
                },

                #endregion

                #region MinCritical

                new UDOTableField()
                {
                    Name="MinCritical",
                    Description="Min. Critical",
                    Type=BoFieldTypes.db_Float,
                    SubType=BoFldSubTypes.st_Quantity,
                },

                #endregion

                #region MinPreventive

                new UDOTableField()
                {
                    Name="MinPreventive",
                    Description="Min. Preventive",
                    Type=BoFieldTypes.db_Float,
                    SubType=BoFldSubTypes.st_Quantity,
                },

                #endregion

                #region MinStdWO

                new UDOTableField()
                {
                    Name="MinStdWO",
                    Description="Min. Standard WO",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region MinPrevWO

                new UDOTableField()
                {
                    Name="MinPrevWO",
                    Description="Min. Preventive WO",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region MinExtremeWO

                new UDOTableField()
                {
                    Name="MinExtremeWO",
                    Description="Min. Extreme WO",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region MaxExtreme

                new UDOTableField()
                {
                    Name="MaxExtreme",
                    Description="Max. Extreme",
                    Type=BoFieldTypes.db_Float,
                    SubType=BoFldSubTypes.st_Quantity,
                },

                #endregion

                #region MaxCritical

                new UDOTableField()
                {
                    Name="MaxCritical",
                    Description="Max. Critical",
                    Type=BoFieldTypes.db_Float,
                    SubType=BoFldSubTypes.st_Quantity,
                },

                #endregion

                #region MaxPreventive

                new UDOTableField()
                {
                    Name="MaxPreventive",
                    Description="Max. Preventive",
                    Type=BoFieldTypes.db_Float,
                    SubType=BoFldSubTypes.st_Quantity,
                },

                #endregion

                #region MaxStdWO

                new UDOTableField()
                {
                    Name="MaxStdWO",
                    Description="Max. Standard WO",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region MaxPrevWO

                new UDOTableField()
                {
                    Name="MaxPrevWO",
                    Description="Max. Preventive WO",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region MaxExtremeWO

                new UDOTableField()
                {
                    Name="MaxExtremeWO",
                    Description="Max. Extreme WO",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region PointId

                new UDOTableField()
                {
                    Name="PointId",
                    Description="Point Id",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 32,
                },

                #endregion

                #region PointDescription

                new UDOTableField()
                {
                    Name="PointDescription",
                    Description="Point Description",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 250,
                },

                #endregion

                #region PointType

                new UDOTableField()
                {
                    Name="PointType",
                    Description="Point Type",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region PointTypeDescription

                new UDOTableField()
                {
                    Name="PointTypeDescription",
                    Description="Point Type Description",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 250,
                },

                #endregion

                #region MESRWID

                new UDOTableField()
                {
                    Name="MESRWID",
                    Description="MES Read/Write ID",
                    Type=BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion
            };

            // Returns a new list on every call, so callers cannot share or change one cached
            // column set.
            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // Defines no keys, so nothing at the table level stops two rows from sharing an
            // AspectPointId or PointId.
            List<IUDOTableKey> keys = new List<IUDOTableKey>
            {
            };

            return keys;
        }
    }
}
