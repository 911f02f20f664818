/*
 * Declares an installable simple dictionary table for scrap reason groups, with its menu under
 * parent 43529 at position 1. The caption and table description share one translation key, and the
 * code and name column descriptions are fixed, untranslated strings.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Translations;
 using SAPbobsCOM;

 namespace CylaLia.ProcessForce.Database.Tables.Scrap.ScrapReasonGroup
 {
   [Install]
   public class ScrapReasonGroupTable : SimpleDictionary
   {
        public ScrapReasonGroupTable() 
        {
          MenuUid = "DORBEFEN_ScrapReasonGroup";
          MenuCaption = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
          ParentMenuUid = 43529;
          Position = 1;
          TableName = "DORBEFEN_OSCRG";
          TableDescription = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
          UdoCode = "DORBEFEN_SCReaonGroup";
          UdoDescription = "Scrap_Reason_Groups";
          CodeDescription = "SCReasonGroup_Code_Column";
          NameDescription = "SCReasonGroup_Name_Column";
        }
   }
 }
