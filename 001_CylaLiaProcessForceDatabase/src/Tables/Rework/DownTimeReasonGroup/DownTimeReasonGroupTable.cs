/*
 * Declares an installable simple dictionary table for downtime reason groups, with its menu under
 * parent 43529 and its own table and UDO codes. The menu caption and table description reuse one
 * translation key. The code and name column descriptions are fixed strings and are not translated.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Translations;
 using SAPbobsCOM;

 namespace CylaLia.ProcessForce.Database.Tables.Rework.DownTimeReasonGroup
 {
   [Install]
   public class DownTimeReasonGroupTable : SimpleDictionary
   {
        public DownTimeReasonGroupTable() 
        {
          MenuUid = "DORBEFEN_DownTimeReasonGroup";
          MenuCaption = Translation.GetTranslatedMessage("DORBEFEN_DownTimeReasonGroupTableUdoDescription");
          ParentMenuUid = 43529;
          Position = 1;
          TableName = "DORBEFEN_ODTRG";
          TableDescription = Translation.GetTranslatedMessage("DORBEFEN_DownTimeReasonGroupTableUdoDescription");
          UdoCode = "DORBEFEN_DTReaonGroup";
          UdoDescription = "Downtime_Reason_Groups";
          CodeDescription = "DTReasonGroup_Code_Column";
          NameDescription = "DTReasonGroup_Name_Column";
        }
   }
 }
