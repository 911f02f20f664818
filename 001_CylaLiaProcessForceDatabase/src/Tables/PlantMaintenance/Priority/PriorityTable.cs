/*
 * Defines the master-data user-defined object for maintenance priorities and seeds it with three
 * rows once it is installed. CreateUDOTable builds the definition from the header fields, the find
 * columns and an empty key list. It also sets which standard operations the object allows and
 * attaches one authorization entry under a Process Force group. AfterInstall then opens a general
 * service for each row, adds the row by code, and reads it back by that same code to fill in a
 * translated description and the default flag. The COM objects obtained along the way are released
 * in finally blocks.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Priority
{
    [TableInstall]
    public partial class PriorityTable : UDOManager
    {
        public PriorityTable(IUIDIConnection connection) : base(connection)
        { }

        #region Methods

        /// <summary>
        /// Builds the object definition; rows of this master-data object are later addressed by
        /// their Code property, as AfterInstall does.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> authorizations = new List<DocumentAuthorizationInfo>();
            // A single authorization entry carries the object's own name and description, sits
            // under the "DORBEFEN_PMSET" node, offers full, read-only or no access, and is linked
            // to the plant maintenance role.
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, JsonRoles.PlantMaintenance, ObjectCode));
            // The header fields, find columns and keys are built fresh by the helper methods below
            // each time this runs.
            IUDOTable _table = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetHeaderKeys());
            _table.RegisteredUDOCode = ObjectCode;
            _table.RegisteredUDOName = TableName;
            _table.ArchiveTableName = ArchiveTableName;

            // Logging, find and delete are on; archive, cancel, close, default-form generation and
            // year transfer are off, so a row can be removed outright but not closed or cancelled.
            _table.CanLog = BoYesNoEnum.tYES;
            _table.CanFind = BoYesNoEnum.tYES;
            _table.CanArchive = BoYesNoEnum.tNO;
            _table.CanCancel = BoYesNoEnum.tNO;
            _table.CanDelete = BoYesNoEnum.tYES;
            _table.CanClose = BoYesNoEnum.tNO;
            _table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            _table.CanYearTransfer = BoYesNoEnum.tNO;
            // The entry list is wrapped in a top-level "CT_ProcessForce" group that uses the same
            // full/read/none option set.
            _table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations);

            return _table;
        }

        /// <summary>
        /// The priority object has no child tables, so nothing is registered here.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Field names are given without a prefix; the find columns and UpdateEntry refer to the
        /// same fields as "U_Description" and "U_IsDefault".
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> fields = new List<IUDOField>();

            #region Order

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Order");
                field.SetDescription("Order");
                field.SetType(BoFieldTypes.db_Numeric);
                // Numeric field with an edit size of 11.
                field.SetEditSize(11);

                fields.Add(field);
            }

            #endregion Order

            #region U_Description

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Description");
                field.SetDescription("Description");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(200);

                fields.Add(field);
            }

            #endregion U_Description

            #region U_IsDefault

            {
                UDOTableField field = new UDOTableField();
                field.SetName("IsDefault");
                field.SetDescription("Is Default?");
                field.SetType(BoFieldTypes.db_Alpha);
                // Only "Y" and "N" are accepted, and a row starts as "N" unless a value is
                // supplied.
                field.ValidValuesMD.Add("Y", "Yes");
                field.ValidValuesMD.Add("N", "No");
                field.SetEditSize(1);
                field.DefaultValue = "N";

                fields.Add(field);
            }

            #endregion

            return fields;
        }

        /// <summary>
        /// The find dialog lists and searches on the Code and the description.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

            #region Code

            {
                UDOFindColumn column = new UDOFindColumn();
                column.SetColumnAlias("Code");
                column.SetColumnDescription("Priority Code");

                columns.Add(column);
            }

            #endregion Code

            #region U_Description

            {
                UDOFindColumn column = new UDOFindColumn();
                column.SetColumnAlias("U_Description");
                column.SetColumnDescription("Description");

                columns.Add(column);
            }

            #endregion U_Description
            return columns;
        }

        /// <summary>
        /// Returns an empty list, so no keys are declared for this table.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            return keys;
        }

        /// <summary>
        /// Runs after installation and does not read its version arguments or Obj. Each priority
        /// goes through its own general service: for example, the first pass adds a row with Code
        /// "H" and then sets its U_Description to the translated high-priority text. One catch
        /// surrounds all three passes, so an exception from Add or Update on one row skips the rows
        /// after it and is registered through ExceptionHandler.
        /// </summary>
        public override void AfterInstall(double current_version, double Final_Version, object Obj)
        {
            CompanyService cs = null;
            GeneralService gs = null;
            try
            {
                try
                {
                    // If the company service cannot be obtained, the error is registered and the
                    // method returns before any row is touched.
                    cs = ConnectionHolder.Company.GetCompanyService();
                }
                catch (System.Exception exc)
                {
                    ExceptionHandler.RegisterError($"Default MO Priority entries could not be added: {exc.Message}", true, exc);
                    return;
                }

                try
                {
                    // Add High priority
                    gs = cs.GetGeneralService(ObjectCode);
                    try
                    {
                        // Add must come first, because UpdateEntry looks the row up by its code
                        // and needs it to exist.
                        AddEntry(gs, "H");
                        UpdateEntry(gs, "H", Translation.GetTranslatedMessage("DORBEFEN_MOPriority_HighValue"));
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gs);
                    }

                    // Add Medium priority
                    gs = cs.GetGeneralService(ObjectCode);
                    try
                    {
                        AddEntry(gs, "M");
                        UpdateEntry(gs, "M", Translation.GetTranslatedMessage("DORBEFEN_MOPriority_MediumValue"));
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gs);
                    }

                    // Add Low priority
                    gs = cs.GetGeneralService(ObjectCode);
                    try
                    {
                        AddEntry(gs, "L");
                        UpdateEntry(gs, "L", Translation.GetTranslatedMessage("DORBEFEN_MOPriority_LowValue"));
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gs);
                    }
                }
                catch (System.Exception exc)
                {
                    ExceptionHandler.RegisterError($"Default MO Priority entries could not be added: {exc.Message}", true, exc);
                    return;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cs);
            }
        }

        /// <summary>
        /// Creates an empty data record from the service, sets only Code and adds it; the other
        /// fields are filled in afterwards by UpdateEntry.
        /// </summary>
        private void AddEntry(GeneralService gs, string code)
        {
            GeneralData generalData = gs.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
            try
            {
                generalData.SetProperty("Code", code);
                gs.Add(generalData);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(generalData);
            }
        }

        /// <summary>
        /// Fetches the stored row through a params object keyed on Code, sets the description, sets
        /// U_IsDefault to "Y" and writes the row back with Update. The params and data objects are
        /// both released even when a call throws.
        /// </summary>
        private void UpdateEntry(GeneralService gs, string code, string description)
        {
            GeneralDataParams generalDataParams = gs.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
            try
            {
                generalDataParams.SetProperty("Code", code);
                GeneralData generalData = gs.GetByParams(generalDataParams);
                try
                {
                    generalData.SetProperty("U_Description", description);
                    generalData.SetProperty("U_IsDefault", "Y");
                    gs.Update(generalData);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(generalData);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(generalDataParams);
            }
        }
        #endregion Methods
    }
}
