/*
 * Describes DORBEFEN_SIT1, the master-data lines table that lists substitute items for an item
 * revision. Each row holds the revision, the substitute item and its revision, a
 * default-for-all-BOMs flag, a validity window, a ratio, three replace flags and remarks.
 * CreateUDOTable combines the columns from GetFields with an empty key list, then sets the
 * registration, archive name and permitted operations to the same values as DORBEFEN_SIT2.
 * SubstituteTable lists this class first among its children by class-name string, so renaming the
 * class also means editing that string.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Substitute {
    [TableInstall]
    internal class SubstituteRevisionTable : UDOManager {
        /// <summary>
        /// The connection is handed to the base class unchanged.
        /// </summary>
        public SubstituteRevisionTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            // The columns are gathered first because the UDOTable constructor needs the finished
            // list.
            List<IUDOField> fields = this.GetFields();
            IUDOTable table = new UDOTable(fields,
                "DORBEFEN_SIT1",
                this.TableDescription,
                BoUTBTableType.bott_MasterDataLines,
                this.CreateKeysCollection());
            // The code literal is shared with SetChildTables in SubstituteTable by class name
            // only; keep it in step with DORBEFEN_ASIT1.
            table.RegisteredUDOCode = "DORBEFEN_SIT1";
            table.RegisteredUDOName = "DORBEFEN_SIT1";
            table.ArchiveTableName = "DORBEFEN_ASIT1";
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            return table;
        }
		
        protected override void SetChildTables() {
            
        }
        
        /// <summary>
        /// Creates eleven fields. Each starts from a fresh UDOTableField assigned to the reused
        /// variable before it is configured and added.
        /// </summary>
        private List<IUDOField> GetFields() {
            List<IUDOField> list = new List<IUDOField>();
            IUDOField field = new UDOTableField();
            field.SetName("Revision");
            field.SetDescription("Item Revision");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            list.Add(field);
            field = new UDOTableField();
            // Item codes get 50 characters and revision codes get 20, the same sizes DORBEFEN_SIT2
            // uses for BomCode and BomRevCode.
            field.SetName("SItemCode");
            field.SetDescription("Substitute Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            list.Add(field);
            field = new UDOTableField();
            field.SetName("SRevision");
            field.SetDescription("Substitute Revision Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            list.Add(field);
            field = new UDOTableField();
            // Y/N flag; when set, the substitute is intended for all BOMs, while DORBEFEN_SIT2 rows
            // hold the per-BOM rules.
            field.SetName("IsDefault");
            field.SetDescription("Is Default for All BOMs?");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            list.Add(field);
            field = new UDOTableField();
            field.SetName("ValidFrom");
            field.SetDescription("Valid From");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(1);
            list.Add(field);
            field = new UDOTableField();
            field.SetName("ValidTo");
            field.SetDescription("Valid To");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(1);
            list.Add(field);
            field = new UDOTableField();
            // The quantity float subtype ties the ratio's decimal places to the company's quantity
            // precision.
            field.SetName("Ratio");
            field.SetDescription("Ratio");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(11);
            list.Add(field);
            field = new UDOTableField();
            // Only RplItm defaults to Y among the three Replace flags, so a new row starts out
            // replacing the item but not the coproduct or scrap until someone changes those flags.
            field.SetName("RplItm");
            field.SetDescription("Replace Item");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            list.Add(field);
            field = new UDOTableField();
            field.SetName("RplCp");
            field.SetDescription("Replace Coproduct");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            list.Add(field);
            field = new UDOTableField();
            field.SetName("RplSc");
            field.SetDescription("Replace Scrap");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            list.Add(field);
            field = new UDOTableField();
            // The memo field has no edit size set.
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            list.Add(field);
            return list;
        }
    
       /// <summary>
       /// No user-defined keys are declared for this table.
       /// </summary>
       private List<IUDOTableKey> CreateKeysCollection() {
        return new List<IUDOTableKey>();
    }
        
        
    }
}
