namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.Core.UI.Menu;

  using SAPbobsCOM;
  using SAPbouiCOM;
  using DataTable = SAPbouiCOM.DataTable;
  using API.CostCodeHelpers;

  /// <summary>
  /// Registered under the DORBEFEN_35 menu entry with an MRP licence; renaming the form type or moving
  /// the layout file breaks loading.
  /// </summary>
  [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.MRP, RequiredLicenceType.None)]
  class ItemPhrasesForm : AbstractFormInitializer
  {
    public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application){ }

    public override void InitializeForm(Form form)
    {
    }

    internal class Controls
    {
      /// <summary>
      /// These control IDs must match the unique IDs in the layout XML, or lookups by these names
      /// find nothing.
      /// </summary>
      public static string Rectangle   = "ClassRect";
      public static string PhCodeETB   = "CodBox";
    }
    public struct ChooseFromLists
    {
      /// <summary>
      /// The choose-from-list ID must equal the one declared in the layout file.
      /// </summary>
      public static string GroupCFL = "CFL_1";
    }
    internal class DataSources
    {
      internal class DataTables { }
      internal class DbDataSources { }
      internal class UserDataSources { }
    }
  }
}
