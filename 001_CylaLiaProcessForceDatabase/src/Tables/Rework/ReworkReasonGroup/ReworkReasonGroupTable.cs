/*
 * Declares an installable simple dictionary table for rework reason groups, with its menu under
 * parent 43529 at position 1. One translation key supplies both the menu caption and the table
 * description, while the column descriptions are plain fixed strings.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Translations;
 using SAPbobsCOM;

 namespace CylaLia.ProcessForce.Database.Tables.Rework.ReworkReasonGroup
 {
   [Install]
   public class ReworkReasonGroupTable : SimpleDictionary
   {
        public ReworkReasonGroupTable() 
        {
          MenuUid = "DORBEFEN_ReworkReasonGroup";
          MenuCaption = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
          ParentMenuUid = 43529;
          Position = 1;
          TableName = "DORBEFEN_ORWRG";
          TableDescription = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
          UdoCode = "DORBEFEN_RWReaonGroup";
          UdoDescription = "Rework_Reason_Groups";
          CodeDescription = "RWReasonGroup_Code_Column";
          NameDescription = "RWReasonGroup_Name_Column";
        }
   }
 }
