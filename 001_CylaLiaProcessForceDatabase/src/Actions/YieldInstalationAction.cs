/*
 * Sets default yield and ignore-yield values across many @DORBEFEN tables. Each statement only
 * touches rows whose target column is still empty, so a second run leaves values unchanged. The
 * statements run in sequence through one recordset. The first exception stops the rest and becomes
 * an error entry in the returned Result, and finally releases the recordset if one was obtained.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(2.13)]
    public class YieldInstalationAction : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result result = new Result();
            // Starts as null so that finally can tell whether a recordset was obtained.
            // GetBusinessObject may throw, or the as cast may give null.
            Recordset rec = null;
            try
            {
                // A yield of 0 is treated like null, since isnull maps null to 0, so both get 100.
                // In the same rows, U_IgnoreYield is set to 'N'.
                string Query1 = @"update ""@DORBEFEN_OIDT"" set ""U_Yield""= 100,""U_IgnoreYield""='N' where isnull(""U_Yield"",0)=0 ";
                string Query2 = @"update ""@DORBEFEN_OBOM"" set ""U_Yield""= 100  where isnull(""U_Yield"",0)=0 ";
                string Query3 = @"update ""@DORBEFEN_BOM1"" set ""U_Yield""= 100 where isnull(""U_Yield"",0)=0 ";
                string Query4 = @"update ""@DORBEFEN_BOM3"" set ""U_Yield""= 100 where isnull(""U_Yield"",0)=0 ";
                string Query5 = @"update ""@DORBEFEN_BOM4"" set ""U_Yield""= 100 where isnull(""U_Yield"",0)=0 ";
                // U_TotalQty is also copied from U_Quantity for these rows. For example, a row
                // with null yield and quantity 50 ends with yield 100 and total 50.
                string Query6 = @"update ""@DORBEFEN_OMOR"" set ""U_Yield""= 100, ""U_TotalQty""=""U_Quantity"" where isnull(""U_Yield"",0)=0 ";
                string Query7 = @"update ""@DORBEFEN_MOR1"" set ""U_Yield""= 100 where isnull(""U_Yield"",0)=0 ";
                string Query8 = @"update ""@DORBEFEN_MOR4"" set ""U_Yield""= 100 where isnull(""U_Yield"",0)=0 ";
                string Query9 = @"update ""@DORBEFEN_MOR3"" set ""U_Yield""= 100 where isnull(""U_Yield"",0)=0 ";
                // Null becomes 'N', rows already 'N' are rewritten with the same value, and any
                // other value is left alone.
                string Query10 = @"Update ""@DORBEFEN_OOPR"" set ""U_IgnoreYield""='N' where isnull(""U_IgnoreYield"",'N')='N'";
                string Query11 = @"update  ""@DORBEFEN_RTG1"" set""U_IgnoreYield""='N' where isnull(""U_IgnoreYield"",'N')='N'";
                string Query12 = @"update  ""@DORBEFEN_BOM12"" set""U_IgnoreYield""='N' where isnull(""U_IgnoreYield"",'N')='N'";
                string Query13 = @"update  ""@DORBEFEN_MOR12"" set""U_IgnoreYield""='N' where isnull(""U_IgnoreYield"",'N')='N'";

                // These two rows are selected by U_NetQty being null and use no null function, so
                // they run unchanged on every database type.
                string Query14 = @"update ""@DORBEFEN_OTR1"" set ""U_Yield""=100 ,""U_NetQty""=""U_ReceiptedQty"" where ""U_NetQty"" is null";
                string Query15 = @"update ""@DORBEFEN_ATR1"" set ""U_Yield""=100 ,""U_NetQty""=""U_ReceiptedQty"" where ""U_NetQty"" is null";

                rec = ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
                // On SAP HANA, the lowercase text "isnull" is replaced with "ifnull". The
                // replacement is case-sensitive, and every statement from Query1 to Query13 spells
                // it in lowercase.
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query1.Replace("isnull", "ifnull") : Query1);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query2.Replace("isnull", "ifnull") : Query2);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query3.Replace("isnull", "ifnull") : Query3);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query4.Replace("isnull", "ifnull") : Query4);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query5.Replace("isnull", "ifnull") : Query5);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query6.Replace("isnull", "ifnull") : Query6);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query7.Replace("isnull", "ifnull") : Query7);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query8.Replace("isnull", "ifnull") : Query8);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query9.Replace("isnull", "ifnull") : Query9);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query10.Replace("isnull", "ifnull") : Query10);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query11.Replace("isnull", "ifnull") : Query11);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query12.Replace("isnull", "ifnull") : Query12);
                rec.DoQuery(ConnectionHolder.DbType == DatabaseType.SAP_HANA ? Query13.Replace("isnull", "ifnull") : Query13);
                rec.DoQuery(Query14);
                rec.DoQuery(Query15);
            }
            catch (System.Exception e)
            {
                // Only the message is kept. The method returns normally, and the queries after the
                // failing one are skipped.
                result.Add(new Core.Exceptions.Error(e.Message));
            }
            finally
            {
                if (rec != null)
                    Memory.ReleaseComObject(rec);
                
            }

            return result;
        }
    }
}
