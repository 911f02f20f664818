/*
 * Declares an installable simple dictionary table for overhead types, giving its menu entry, table
 * and UDO identifiers, and translated captions. Beyond the dictionary's code and name columns, it
 * adds a one-character Type field limited to the values F and V. Every text a user sees, including
 * the valid-value labels, comes from translation keys, so it follows the active language.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Translations;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Costing.OverheadTypes
{
  [Install]
  public class OverheadTypesTable : SimpleDictionary
  {
    public OverheadTypesTable()
    {
      MenuUid = "DORBEFEN_OverheadTypes";
      MenuCaption = Translation.GetTranslatedMessage("DORBEFEN_OverheadTypes_MenuCaption");
      // Places the menu entry at position 4 under parent menu 43526.
      ParentMenuUid = 43526;
      Position = 4;

      TableName = "DORBEFEN_OOHT";
      TableDescription = Translation.GetTranslatedMessage("DORBEFEN_OverheadTypes_TableDescription");
      UdoCode = "DORBEFEN_OverheadType";
      UdoDescription = "Overhead_Types";
      // These column descriptions are translated like the other descriptions in this table.
      CodeDescription = Translation.GetTranslatedMessage("DORBEFEN_OverheadTypes_CodeColumnDescription");
      NameDescription = Translation.GetTranslatedMessage("DORBEFEN_OverheadTypes_NameColumnDescription");

      // Because the field stores a single-letter code, an edit size of 1 fits exactly. The valid
      // values restrict entry to F or V with translated labels, and new rows start as F.
      var overheadTypeField = new UDOTableField();
      overheadTypeField.SetName("Type");
      overheadTypeField.SetDescription(Translation.GetTranslatedMessage("DORBEFEN_OverheadTypes_TypeColumnDescription"));
      overheadTypeField.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
      overheadTypeField.SetEditSize(1);
      overheadTypeField.ValidValuesMD.Add("F", Translation.GetTranslatedMessage("DORBEFEN_OverheadTypes_TypeColumn_FixedValidValue"));
      overheadTypeField.ValidValuesMD.Add("V", Translation.GetTranslatedMessage("DORBEFEN_OverheadTypes_TypeColumn_VariableValidValue"));
      overheadTypeField.DefaultValue = "F";
      ExtraFields.Add(overheadTypeField);
    }
  }
}
