/*
 * Defines the master-data user-defined object (UDO) for maintainable items, ready for installation
 * through the TableInstall attribute. CreateUDOTable calls GetHeaderColumns, GetFindColumns and
 * GetHeaderKeys and feeds their lists into one UDOTable. It adds the object's registration, a
 * single report layout and authorization settings to that table. SetChildTables separately lists
 * the child table classes that belong to the object. Header field names are written without a
 * prefix, but the find columns refer to them with the U_ prefix that SAP Business One adds to user
 * fields, so the two lists must be kept in step.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    [TableInstall]
    public partial class MaintainableItemTable : UDOManager
    {
        /// <summary>
        /// Hands the connection straight to the UDOManager base and adds no state of its own.
        /// </summary>
        public MaintainableItemTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Builds the complete UDO definition in one pass. Each call creates new field, find-column
        /// and key lists, so repeated calls never share list instances. TableName is reused as
        /// RegisteredUDOName, and ObjectCode is reused for the registration, the report type and
        /// the permission entry, so all of them carry the same code.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // This permission entry sits under the "DORBEFEN_PMSET" parent and covers only this
            // object code. BoUPTOptions.bou_FullReadNone offers full, read-only and none as the
            // access levels, matching the parent node set further down.
            var authorizations = new List<DocumentAuthorizationInfo>();
            // The object code is passed as a one-element array, so this permission entry covers
            // exactly one UDO. The numeric argument is passed through as it stands.
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));
            // Collects the print layouts to attach to the UDO's report type; only one English
            // layout is registered.
            var reportFiles = new List<DocumentLayoutInfo>();
            // The layout path is relative and uses an escaped backslash separator. The file name
            // must match the shipped report file character for character, including its spelling.
            reportFiles.Add(new DocumentLayoutInfo(TableDescription, "UI\\Reports\\PF_MaitanableItem_EN.rpt", true, BoLanguages.ln_English));

            // bott_MasterData makes this a master-data UDO, whose records are keyed by the system
            // Code column rather than a document number. That is why the find list below starts
            // with "Code". The constructor arguments run in this order: fields, find columns,
            // name, description, type, keys.
            var t = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetHeaderKeys())
            {
                RegisteredUDOCode = ObjectCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                ReportType = new ReportTypeUDO("MaintainableItemType", "", ObjectCode, reportFiles),
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations)
            };

            // Returns the definition without further changes; any extra setting must go into the
            // initializer above.
            return t;
        }

        /// <summary>
        /// Registers the child tables that belong to this master-data object, such as meters,
        /// attachments, activities, inspection points, aspects and conditions.
        /// </summary>
        protected override void SetChildTables()
        {
            // nameof turns each class into its name string at compile time. Renaming a child class
            // therefore updates this list automatically, while deleting one stops the build.
            ChildTablesClasses.AddRange(new[]{
                nameof(EffectiveMetersTable),
                nameof(AttachmentsTable),
                nameof(ActivitiesTable),
                nameof(InspectionPointsTable),
                nameof(AspectsTable),
                nameof(AspectsPointsTable),
                nameof(ConditionsTable),
                });
        }

        #region Header
        /// <summary>
        /// Builds the header fields in the order they are added, grouped into general, resource,
        /// item, asset, organisation, planning, meter and financial sections. Alpha fields set Size
        /// to their maximum length. Date, float, numeric and memo fields leave Size unset.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            var columns = new List<IUDOField>();

            // Free-text description of up to 250 characters, the widest alpha field in the header.
            columns.Add(new UDOTableField
            {
                // Description
                Name = "Description",
                Description = "Description",
                Type = BoFieldTypes.db_Alpha,
                Size = 250

            }
             );

            // ValidValuesMD maps each stored code to its display text. Size 2 exactly fits the
            // two-letter codes, and new records start as "LN".
            columns.Add(new UDOTableField
            {
                // MI Type
                Name = "MIType",
                Description = "MI Type",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    {"LN", "Location"},
                    {"SM", "System"},
                    {"PN", "Position"},
                    {"AT", "Asset"}
                },
                Size = 2,
                DefaultValue = "LN"
            });

            // Classification text of up to 100 characters, with no fixed value list.
            columns.Add(new UDOTableField
            {
                // MI Class
                Name = "MIClass",
                Description = "MI Class",
                Type = BoFieldTypes.db_Alpha,
                Size = 100

            });

            // Same shape as MIClass: free text, 100 characters.
            columns.Add(new UDOTableField
            {
                // MI Category
                Name = "MICategory",
                Description = "MI Category",
                Type = BoFieldTypes.db_Alpha,
                Size = 100

            });

            // Size 3 is needed for "CIR" and "CRR"; the one-letter codes fit as well. Any new
            // status code longer than three characters would need a larger Size.
            columns.Add(new UDOTableField
            {
                // MI Status
                Name = "MIStatus",
                Description = "MI Status",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    {"A", "Awaiting Purchase"},
                    {"B", "Purchased/In Store"},
                    {"C", "In Store"},
                    {"CIR", "In Repair"},
                    {"CRR", "To Be Repaired"},
                    {"D", "Withdrawn"},
                    {"I", "Installed"},
                    {"T", "In Transit"}
                },
                Size = 3,
                DefaultValue = "A"
            });

            // Plain date field with no time part.
            columns.Add(new UDOTableField
            {
                // Commission Date
                Name = "CommissionDate",
                Description = "Commission Date",
                Type = BoFieldTypes.db_Date
            });

            // Plain date, set independently of CommissionDate; the definition does not enforce any
            // order between the two dates.
            columns.Add(new UDOTableField
            {
                // Withdrawal Date
                Name = "WithdrawalDate",
                Description = "Withdrawal Date",
                Type = BoFieldTypes.db_Date
            });

            // Holds the code of a parent item as text, with the same 100-character width as the
            // other MI text fields.
            columns.Add(new UDOTableField
            {
                // Parent MI Code
                Name = "ParentMICode",
                Description = "Parent MI Code",
                Type = BoFieldTypes.db_Alpha,
                Size = 100

            });

            // Parent name, sized at 200 to match ItemName and FixedAssetName.
            columns.Add(new UDOTableField
            {
                // Parent MI Name
                Name = "ParentMIName",
                Description = "Parent MI Name",
                Type = BoFieldTypes.db_Alpha,
                Size = 200

            });

            // Uses the same four codes as MIType plus "NS" for no parent selection. The default is
            // still "LN", not "NS", so a new record starts with a parent type set.
            columns.Add(new UDOTableField
            {
                // Parent MI Type
                Name = "ParentMIType",
                Description = "Parent MI Type",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    {"LN", "Location"},
                    {"SM", "System"},
                    {"PN", "Position"},
                    {"AT", "Asset"},
                    {"NS", "NotSelected"}
                },
                Size = 2,
                DefaultValue = "LN"
            });

            // Yes/no flag stored as "Y" or "N" in one character, defaulting to "N".
            columns.Add(new UDOTableField
            {
                // Dependent
                Name = "Dependent",
                Description = "Dependent",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    {"Y", "Yes"},
                    {"N", "No"}
                },
                Size = 1,
                DefaultValue = "N"
            });

            // Same Y/N pattern as Dependent, defaulting to "N".
            columns.Add(new UDOTableField
            {
                // Assigned Objects
                Name = "AssignedObjects",
                Description = "Assigned Objects",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    {"Y", "Yes"},
                    {"N", "No"}
                },
                Size = 1,
                DefaultValue = "N"
            });
            // Resources
            columns.Add(new UDOTableField
            {
                Name = "ResourceCode",
                Description = "Resource Code",
                Type = BoFieldTypes.db_Alpha,
                Size = 20
            });
            // Resource name, 100 characters, next to the 20-character ResourceCode above.
            columns.Add(new UDOTableField
            {
                Name = "ResourceName",
                Description = "Resource Name",
                Type = BoFieldTypes.db_Alpha,
                Size = 100
            });
            // Only this field sets SubType to st_None explicitly; the other alpha fields leave it
            // unset. "N" means no resource type.
            columns.Add(new UDOTableField
            {
                Name = "ResourceType",
                Description = "Resource Type",
                Type = BoFieldTypes.db_Alpha,
                SubType = BoFldSubTypes.st_None,
                ValidValuesMD =
                {
                    {"N","None" },
                    {"M","Machine" },
                    {"T","Tool" }
                },
                Size = 1,
                DefaultValue = "N"
            });

            // Item
            columns.Add(new UDOTableField
            {
                Name = "ItemCode",
                Description = "Item Code",
                Type = BoFieldTypes.db_Alpha,
                Size = 50
            });
            // Revision code stored next to ItemCode, 20 characters.
            columns.Add(new UDOTableField
            {
                Name = "RevisionCode",
                Description = "Revision Code",
                Type = BoFieldTypes.db_Alpha,
                Size = 20
            });
            // Item name text, 200 characters.
            columns.Add(new UDOTableField
            {
                Name = "ItemName",
                Description = "Item Name",
                Type = BoFieldTypes.db_Alpha,
                Size = 200
            });
            // One-letter item classification, "N" for none by default; note that "T" means Tool
            // here and also in ResourceType.
            columns.Add(new UDOTableField
            {
                Name = "ItemType",
                Description = "Item Type",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    {"N","None" },
                    {"T","Tool" },
                    {"P","Part" }
                },
                Size = 1,
                DefaultValue = "N"
            });

            // Equipment card or serial number as free text, 100 characters.
            columns.Add(new UDOTableField
            {
                // Equipment Card/Serial No.
                Name = "EquipmentCard",
                Description = "Equipment Card/Serial No.",
                Type = BoFieldTypes.db_Alpha,
                Size = 100

            });

            // Asset number text, 100 characters.
            columns.Add(new UDOTableField
            {
                // Fixed Asset No.
                Name = "FixedAssetNo",
                Description = "Fixed Asset No.",
                Type = BoFieldTypes.db_Alpha,
                Size = 100

            });

            // Asset name, 200 characters, paired with FixedAssetNo.
            columns.Add(new UDOTableField
            {
                // Fixed Asset Name
                Name = "FixedAssetName",
                Description = "Fixed Asset Name",
                Type = BoFieldTypes.db_Alpha,
                Size = 200
            });

            // Branch text, 50 characters, the same width as the other organisation fields below.
            columns.Add(new UDOTableField
            {
                // Branch
                Name = "Branch",
                Description = "Branch",
                Type = BoFieldTypes.db_Alpha,
                Size = 50

            });

            // Department text, 50 characters.
            columns.Add(new UDOTableField
            {
                // Department
                Name = "Department",
                Description = "Department",
                Type = BoFieldTypes.db_Alpha,
                Size = 50
            });

            // Holds who made the assignment, as 50 characters of text.
            columns.Add(new UDOTableField
            {
                // Assigned By
                Name = "AssignedBy",
                Description = "Assigned By",
                Type = BoFieldTypes.db_Alpha,
                Size = 50
            });

            // Holds the assignee, as 50 characters of text.
            columns.Add(new UDOTableField
            {
                // Assigned To
                Name = "AssignedTo",
                Description = "Assigned To",
                Type = BoFieldTypes.db_Alpha,
                Size = 50
            });
            // Details to fix assets
            columns.Add(new UDOTableField
            {
                // Details Fixed Asset No.
                Name = "DetailsFixAsset",
                Description = "Details Fixed Asset No.",
                Type = BoFieldTypes.db_Alpha,
                Size = 100
            });
            //Planning
            columns.Add(new UDOTableField
            {
                // Inactive
                Name = "Inactive",
                Description = "Inactive",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                   { "N","No" },
                   { "Y","Yes" }
                },
                Size = 1,
                DefaultValue = "N"               
            });
            // Start of the inactive window; the matching time is kept in a separate field below.
            columns.Add(new UDOTableField
            {
                // Inactive Start Date
                Name = "InactiveStartDate",
                Description = "Inactive Start Date",
                Type = BoFieldTypes.db_Date
            });
            // In the SAP Business One SDK a time-of-day field is declared as db_Date with the
            // st_Time subtype, so this column stores a time, not a second date.
            columns.Add(new UDOTableField
            {
                // Inactive Start Time
                Name = "InactiveStartTime",
                Description = "Inactive Start Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            });
            // End date of the inactive window, paired with InactiveEndTime.
            columns.Add(new UDOTableField
            {
                // Inactive End Date
                Name = "InactiveEndDate",
                Description = "Inactive End Date",
                Type = BoFieldTypes.db_Date
            });
            // Same time declaration as InactiveStartTime.
            columns.Add(new UDOTableField
            {
                // Inactive End Time
                Name = "InactiveEndTime",
                Description = "Inactive End Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            });
            // One-letter recurrence unit, from year down to day, with "N" for none as the default.
            columns.Add(new UDOTableField
            {
                // Occurrence
                Name = "Occurrence",
                Description = "Occurrence",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    {"N","None" },
                    {"Y","Year" },
                    {"M","Month" },
                    {"W","Week" },
                    {"D","Day" }
                },
                Size = 1,
                DefaultValue = "N"
            });
            // Unit label for the meter values below, stored as text, 50 characters.
            columns.Add(new UDOTableField
            {
                // Meter Unit
                Name = "MeterUnit",
                Description = "Meter Unit",
                Type = BoFieldTypes.db_Alpha,
                Size = 50

            });
            // Meter
            columns.Add(new UDOTableField
            {
                // Maximum Value
                Name = "MaxValue",
                Description = "Maximum Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement,
            });
            // Floating-point measurement, like MaxValue and the other meter amounts.
            columns.Add(new UDOTableField
            {
                // Input Current Value
                Name = "InputValue",
                Description = "Input Current Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement,
            });
            // db_Numeric holds whole numbers, so turnover counts cannot be fractional. No Size is
            // set for this field.
            columns.Add(new UDOTableField
            {
                // Number of Counters Turns Over
                Name = "NumberTurnsOver",
                Description = "Number of Counters Turns Over",
                Type = BoFieldTypes.db_Numeric
            });
            // Meter reading stored as a float measurement.
            columns.Add(new UDOTableField
            {
                // Reading Value
                Name = "ReadingValue",
                Description = "Reading Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement,
            });
            // Accumulated usage amount, float measurement.
            columns.Add(new UDOTableField
            {
                // Total Usage
                Name = "TotalUsage",
                Description = "Total Usage",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement,
            });
            // Current usage amount, float measurement; the definition does not derive it from the
            // other meter fields.
            columns.Add(new UDOTableField
            {
                // Current Usage
                Name = "CurrentUsage",
                Description = "Current Usage",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement,
            });
            // Reference to the reading document as text, 50 characters.
            columns.Add(new UDOTableField
            {
                // Reading Document No.
                Name = "ReadingDocNo",
                Description = "Reading Document No.",
                Type = BoFieldTypes.db_Alpha,
                Size = 50

            });
            // Date of the last meter reading; it has no time part.
            columns.Add(new UDOTableField
            {
                // Last Reading Date
                Name = "LastReadingDate",
                Description = "Last Reading Date",
                Type = BoFieldTypes.db_Date
            });
            // Unlike the other Y/N flags, which default to "N", this one defaults to "Y", so new
            // records start with parameters frozen.
            columns.Add(new UDOTableField
            {
                // Parameters Freezed
                Name = "ParametersFreezed",
                Description = "Parameters Freezed",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    {"Y", "Yes"},
                    {"N", "No"}
                },
                Size = 1,
                DefaultValue = "Y"
            });
            // Financial
            columns.Add(new UDOTableField
            {
                // Financial Project
                Name = "FinancialProject",
                Description = "Financial Project",
                Type = BoFieldTypes.db_Alpha,
                Size = 20

            });
            // Financial dimension code, 20 characters; Dimension1 to Dimension5 share this shape.
            columns.Add(new UDOTableField
            {
                // Dimension1
                Name = "Dimension1",
                Description = "Dimension1",
                Type = BoFieldTypes.db_Alpha,
                Size = 20

            });
            // Same 20-character shape as Dimension1.
            columns.Add(new UDOTableField
            {
                // Dimension2
                Name = "Dimension2",
                Description = "Dimension2",
                Type = BoFieldTypes.db_Alpha,
                Size = 20

            });
            // Same 20-character shape as Dimension1.
            columns.Add(new UDOTableField
            {
                // Dimension3
                Name = "Dimension3",
                Description = "Dimension3",
                Type = BoFieldTypes.db_Alpha,
                Size = 20

            });
            // Same 20-character shape as Dimension1.
            columns.Add(new UDOTableField
            {
                // Dimension4
                Name = "Dimension4",
                Description = "Dimension4",
                Type = BoFieldTypes.db_Alpha,
                Size = 20

            });
            // Same 20-character shape as Dimension1.
            columns.Add(new UDOTableField
            {
                // Dimension5
                Name = "Dimension5",
                Description = "Dimension5",
                Type = BoFieldTypes.db_Alpha,
                Size = 20
            });


            // db_Memo holds long text, so no Size is given here.
            columns.Add(new UDOTableField
            {
                // Remarks
                Name = "Remarks",
                Description = "Remarks",
                Type = BoFieldTypes.db_Memo,
            });

            

            // The order of this list decides the order in which the fields are passed to UDOTable.
            return columns;
        }

        /// <summary>
        /// Lists the columns offered when searching records. Each alias is "U_" plus a header field
        /// Name, so renaming a header field means changing its alias here too. Not every header
        /// field is searchable: for example, ParentMIName, ItemName and Remarks are left out.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var columns = new List<IUDOFindColumn>();

            // Code is the system key column of a master-data table, so it has no U_ prefix, unlike
            // every other alias here.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "Code",
                ColumnDescription = "Code"
            });

            // Refers to the 250-character Description field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_Description",
                ColumnDescription = "Description"
            });

            // Searches on the stored two-letter code, not on the display text.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_MIType",
                ColumnDescription = "MI Type"
            });

            // Refers to the MIClass header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_MIClass",
                ColumnDescription = "MI Class"
            });

            // Refers to the MICategory header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_MICategory",
                ColumnDescription = "MI Category"
            });

            // Refers to the MIStatus header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_MIStatus",
                ColumnDescription = "MI Status"
            });

            // Refers to the CommissionDate header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_CommissionDate",
                ColumnDescription = "Commission Date"
            });

            // Refers to the WithdrawalDate header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_WithdrawalDate",
                ColumnDescription = "Withdrawal Date"
            });

            // Refers to the ParentMICode header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_ParentMICode",
                ColumnDescription = "Parent MI Code"
            });

            // Refers to the ParentMIType header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_ParentMIType",
                ColumnDescription = "Parent MI Type"
            });

            // Refers to the Dependent header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_Dependent",
                ColumnDescription = "Dependent"
            });

            // Refers to the AssignedObjects header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_AssignedObjects",
                ColumnDescription = "Assigned Objects"
            });

            // Refers to the ResourceCode header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_ResourceCode",
                ColumnDescription = "Resource Code"
            });

            // Refers to the ResourceType header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_ResourceType",
                ColumnDescription = "Resource Type"
            });

            // Refers to the ItemCode header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_ItemCode",
                ColumnDescription = "Item Code"
            });

            // Refers to the ItemType header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_ItemType",
                ColumnDescription = "Item Type"
            });
            // The description repeats the header field's text exactly.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_EquipmentCard",
                ColumnDescription = "Equipment Card/Serial No."
            });

            // Refers to the FixedAssetNo header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_FixedAssetNo",
                ColumnDescription = "Fixed Asset No."
            });

            // Refers to the Branch header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_Branch",
                ColumnDescription = "Branch"
            });

            // Refers to the Department header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_Department",
                ColumnDescription = "Department"
            });
            // The description is shorter than the field's "Inactive Start Date". Only the date
            // half of the window is searchable; the time fields are not listed.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_InactiveStartDate",
                ColumnDescription = "Inactive Start"
            });
            // Same pattern as the start column: the end date only, with a shortened description.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_InactiveEndDate",
                ColumnDescription = "Inactive End"
            });
            // Refers to the Occurrence header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_Occurrence",
                ColumnDescription = "Occurrence"
            });
            // Refers to the MeterUnit header field.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_MeterUnit",
                ColumnDescription = "Meter Unit"
            });
            // The last searchable column; none of the meter amounts or financial fields are
            // listed.
            columns.Add(new UDOFindColumn
            {
                ColumnAlias = "U_ParametersFreezed",
                ColumnDescription = "Parameters Freezed"
            });
            // Returned in insertion order, the same order the fields appear in.
            return columns;
        }

        /// <summary>
        /// Returns a new, empty list, so UDOTable receives no header keys from this class.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            var keys = new List<IUDOTableKey>();

            // Returning the empty list rather than null gives callers a list they can iterate
            // without a check.
            return keys;
        }

        #endregion
    }
}
