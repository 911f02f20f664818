/*
 * Fills blank U_Revision values on "@DORBEFEN_BOM5" and "@DORBEFEN_MOR2" lines with the U_Code of
 * the default "@DORBEFEN_IDT1" row whose U_ParentItemCode matches the line's item. The BOM table
 * is updated first, then the MOR table, through one recordset.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Setup.Actions;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.ProgressBars;
    using CylaLia.ProcessForce.API;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI;

    [ExecuteInstallAction(1.7995)]
    internal class RevisionOnPhantomsUpdate : SetupCustomAction
    {
        private const string UpdateBOMSQL =
@"
update t0 set t0.U_Revision=t1.U_Code 
 from [@DORBEFEN_BOM5] t0 inner join [@DORBEFEN_IDT1] t1 on t0.U_ItemCode= t1.U_ParentItemCode and t1.U_Default='Y'
where isnull(t0.U_Revision,'')=''
";
        private const string UpdateMORSQL =
@"
update t0 set t0.U_Revision=t1.U_Code 
 from [@DORBEFEN_MOR2] t0 inner join [@DORBEFEN_IDT1] t1 on t0.U_ItemCode= t1.U_ParentItemCode and t1.U_Default='Y'
where isnull(t0.U_Revision,'')=''
";
        private const string UpdateBOMHANA =
@"update t0 set t0.""U_Revision""=t1.""U_Code"" 
  from ""@DORBEFEN_BOM5"" t0 inner join ""@DORBEFEN_IDT1"" t1 on t0.""U_ItemCode""= t1.""U_ParentItemCode"" and t1.""U_Default""='Y'
where ifnull(t0.""U_Revision"",'')=''
";
        private const string UpdateMORHANA =
@"update t0 set t0.""U_Revision""=t1.""U_Code"" 
  from ""@DORBEFEN_MOR2"" t0 inner join ""@DORBEFEN_IDT1"" t1 on t0.""U_ItemCode""= t1.""U_ParentItemCode"" and t1.""U_Default""='Y'
where ifnull(t0.""U_Revision"",'')=''";
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Any database type other than HANA gets the MS SQL text.
            var UpdateBOM = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.Hana ? UpdateBOMHANA : UpdateBOMSQL;
            var UpdateMOR = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.Hana ? UpdateMORHANA : UpdateMORSQL;
            var rs = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;

            // No exception handling here, so a failure in the BOM update stops the MOR update from
            // running.
            rs.DoQuery(UpdateBOM);
            rs.DoQuery(UpdateMOR);
            return new Result();
        }
    }
}
