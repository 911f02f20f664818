/*
 * Defines the layout of a master-data lines table where each row stores an aspect and a method,
 * each as a code and a description plus a class code and a class description, along with a nominal
 * value, a unit of measure, and lower and upper thresholds with work-order codes. CreateUDOTable
 * builds the definition by taking the column list from CreateFieldsForTable and an empty key list
 * from CreateKeysCollection, then switching individual object services on or off. SetChildTables
 * adds nothing, so the definition carries no child tables.
 */
using CylaLia.Core.Connection;

using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    [TableInstall(2)]
    public partial class AspectsTable : UDOManager
    {
        #region Constructors

        /// <summary>
        /// Hands the connection to UDOManager unchanged; the table definition itself is produced
        /// only by the overrides below.
        /// </summary>
        public AspectsTable(IUIDIConnection connection) : base(connection)
        {
        }

        #endregion Constructors

        #region Overrides

        /// <summary>
        /// Builds a new definition object on every call; the columns come first, so the field list
        /// must be complete before the UDOTable is constructed.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // bott_MasterDataLines makes this a lines table of a master-data object rather than a
            // standalone table; its name and description come from the TableName and
            // TableDescription members.
            var table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());

            // The registered object reuses TableName as its name and takes ObjectCode as its code,
            // so the table name and the object name stay identical.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;

            // Changes to rows are logged, but the object offers no Find service.
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;

            table.CanArchive = BoYesNoEnum.tNO;

            table.CanCancel = BoYesNoEnum.tNO;
            // Deleting is the only lifecycle action switched on; cancel and close are both turned
            // off.
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;

            // No default form is generated for this object, and its data is not carried over by
            // year transfer.
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;

            // The archive table name is recorded on the definition, while archiving itself stays
            // switched off through CanArchive above.
            table.ArchiveTableName = "DORBEFEN_AMIT5";

            return table;
        }

        /// <summary>
        /// Left empty so that no child tables are attached to this object.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        #endregion Overrides

        #region Private methods

        /// <summary>
        /// Returns the columns in the order they are added; every field gets a name and a label,
        /// and each alphanumeric field gets a maximum length through SetEditSize.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldsCollection = new List<IUDOField>();

            // Code-style columns here are 100 characters long, and the matching description
            // columns are 250 characters long, so an aspect code can hold up to 100 characters and
            // its description up to 250.
            var aspect = new UDOTableField();
            aspect.SetName("Aspect");
            aspect.SetDescription("Aspect");
            aspect.SetType(BoFieldTypes.db_Alpha);
            aspect.SetEditSize(100);
            fieldsCollection.Add(aspect);

            var aspectDescr = new UDOTableField();
            aspectDescr.SetName("AspectDescription");
            aspectDescr.SetDescription("Aspect Description");
            aspectDescr.SetType(BoFieldTypes.db_Alpha);
            aspectDescr.SetEditSize(250);
            fieldsCollection.Add(aspectDescr);

            var aspectclass = new UDOTableField();
            aspectclass.SetName("AspectClassCode");
            aspectclass.SetDescription("Aspect Class Code");
            aspectclass.SetType(BoFieldTypes.db_Alpha);
            aspectclass.SetEditSize(100);
            fieldsCollection.Add(aspectclass);

            var aspectClassDescription = new UDOTableField();
            aspectClassDescription.SetName("AspectClassDescription");
            aspectClassDescription.SetDescription("Aspect Class Description");
            aspectClassDescription.SetType(BoFieldTypes.db_Alpha);
            aspectClassDescription.SetEditSize(250);
            fieldsCollection.Add(aspectClassDescription);

            var MethodCode = new UDOTableField();
            MethodCode.SetName("MethodCode");
            MethodCode.SetDescription("Method Code");
            MethodCode.SetType(BoFieldTypes.db_Alpha);
            MethodCode.SetEditSize(100);
            fieldsCollection.Add(MethodCode);

            var MethodDescription = new UDOTableField();
            MethodDescription.SetName("MethodDescription");
            MethodDescription.SetDescription("Method Description");
            MethodDescription.SetType(BoFieldTypes.db_Alpha);
            MethodDescription.SetEditSize(250);
            fieldsCollection.Add(MethodDescription);

            var Methodclass = new UDOTableField();
            Methodclass.SetName("MethodClassCode");
            Methodclass.SetDescription("Method Class Code");
            Methodclass.SetType(BoFieldTypes.db_Alpha);
            Methodclass.SetEditSize(100);
            fieldsCollection.Add(Methodclass);

            var MethodClassDescription = new UDOTableField();
            MethodClassDescription.SetName("MethodClassDescription");
            // This field is named for the method class, and its description reads "Method Class
            // Description", which is what users see as its label.
            MethodClassDescription.SetDescription("Method Class Description");
            MethodClassDescription.SetType(BoFieldTypes.db_Alpha);
            MethodClassDescription.SetEditSize(250);
            fieldsCollection.Add(MethodClassDescription);

            // Numeric measurements use db_Float with the st_Quantity subtype, and this field sets
            // no edit size; the value is paired with the 20-character Uom column that follows.
            var nominalValue = new UDOTableField();
            nominalValue.SetName("NominalValue");
            nominalValue.SetDescription("Nominal Value");
            nominalValue.SetType(BoFieldTypes.db_Float);
            nominalValue.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsCollection.Add(nominalValue);

            var uom = new UDOTableField();
            uom.SetName("Uom");
            uom.SetDescription("Unit of Measure");
            uom.SetType(BoFieldTypes.db_Alpha);
            // The unit column sets st_None explicitly, marking it as plain text with no special
            // subtype.
            uom.SetSubType(BoFldSubTypes.st_None);
            uom.SetEditSize(20);
            fieldsCollection.Add(uom);

            // The lower limits come in three levels, extreme, critical and preventive, and each is
            // stored as a float quantity like the nominal value.
            var minExtreme = new UDOTableField();
            minExtreme.SetName("MinExtreme");
            minExtreme.SetDescription("Min. Extreme");
            minExtreme.SetType(BoFieldTypes.db_Float);
            minExtreme.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsCollection.Add(minExtreme);

            var minCritical = new UDOTableField();
            minCritical.SetName("MinCritical");
            minCritical.SetDescription("Min. Critical");
            minCritical.SetType(BoFieldTypes.db_Float);
            minCritical.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsCollection.Add(minCritical);

            var minPreventive = new UDOTableField();
            minPreventive.SetName("MinPreventive");
            minPreventive.SetDescription("Min. Preventive");
            minPreventive.SetType(BoFieldTypes.db_Float);
            minPreventive.SetSubType(BoFldSubTypes.st_Quantity);
            // Among the float columns, only the preventive limits, this one and MaxPreventive, set
            // an edit size, which is 11.
            minPreventive.SetEditSize(11);
            fieldsCollection.Add(minPreventive);

            // Work-order columns exist for the standard, preventive and extreme cases, but not for
            // the critical case, and each is a 100-character alphanumeric code.
            var minStdWO = new UDOTableField();
            minStdWO.SetName("MinStdWO");
            minStdWO.SetDescription("Min. Standard WO");
            minStdWO.SetType(BoFieldTypes.db_Alpha);
            minStdWO.SetEditSize(100);
            fieldsCollection.Add(minStdWO);

            var minPrevWO = new UDOTableField();
            minPrevWO.SetName("MinPrevWO");
            minPrevWO.SetDescription("Min. Preventive WO");
            minPrevWO.SetType(BoFieldTypes.db_Alpha);
            minPrevWO.SetEditSize(100);
            fieldsCollection.Add(minPrevWO);

            var minExtremeWO = new UDOTableField();
            minExtremeWO.SetName("MinExtremeWO");
            minExtremeWO.SetDescription("Min. Extreme WO");
            minExtremeWO.SetType(BoFieldTypes.db_Alpha);
            minExtremeWO.SetEditSize(100);
            fieldsCollection.Add(minExtremeWO);

            // The upper limits repeat the lower set field for field, with the Min prefix replaced
            // by Max.
            var maxExtreme = new UDOTableField();
            maxExtreme.SetName("MaxExtreme");
            maxExtreme.SetDescription("Max. Extreme");
            maxExtreme.SetType(BoFieldTypes.db_Float);
            maxExtreme.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsCollection.Add(maxExtreme);

            var maxCritical = new UDOTableField();
            maxCritical.SetName("MaxCritical");
            maxCritical.SetDescription("Max. Critical");
            maxCritical.SetType(BoFieldTypes.db_Float);
            maxCritical.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsCollection.Add(maxCritical);

            var maxPreventive = new UDOTableField();
            maxPreventive.SetName("MaxPreventive");
            maxPreventive.SetDescription("Max. Preventive");
            maxPreventive.SetType(BoFieldTypes.db_Float);
            maxPreventive.SetSubType(BoFldSubTypes.st_Quantity);
            maxPreventive.SetEditSize(11);
            fieldsCollection.Add(maxPreventive);

            var maxStdWO = new UDOTableField();
            maxStdWO.SetName("MaxStdWO");
            maxStdWO.SetDescription("Max. Standard WO");
            maxStdWO.SetType(BoFieldTypes.db_Alpha);
            maxStdWO.SetEditSize(100);
            fieldsCollection.Add(maxStdWO);

            var maxPrevWO = new UDOTableField();
            maxPrevWO.SetName("MaxPrevWO");
            maxPrevWO.SetDescription("Max. Preventive WO");
            maxPrevWO.SetType(BoFieldTypes.db_Alpha);
            maxPrevWO.SetEditSize(100);
            fieldsCollection.Add(maxPrevWO);

            var maxExtremeWO = new UDOTableField();
            maxExtremeWO.SetName("MaxExtremeWO");
            maxExtremeWO.SetDescription("Max. Extreme WO");
            maxExtremeWO.SetType(BoFieldTypes.db_Alpha);
            maxExtremeWO.SetEditSize(100);
            fieldsCollection.Add(maxExtremeWO);

            return fieldsCollection;
        }

        /// <summary>
        /// No user-defined keys are declared, so an empty list is returned; a new list is created
        /// on every call.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }

        #endregion Private methods
    }
}
