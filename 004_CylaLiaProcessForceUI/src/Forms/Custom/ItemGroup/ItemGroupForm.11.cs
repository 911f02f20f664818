namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.Core.UI.Menu;
  using SAPbobsCOM;
  using SAPbouiCOM;
  using ProcessForce.API;
  using Core.UI.Extensions;

  /// <summary>
  /// Opens from menu entry DORBEFEN_37 and needs an MRP licence; the form type string must stay in
  /// step with the layout XML.
  /// </summary>
  [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.MRP, RequiredLicenceType.None)]
  partial class ItemGroupForm : AbstractFormInitializer
  {
    public ItemGroupForm(global::SAPbouiCOM.Application application) : base(application) { }

    // Empty on purpose: the layout file alone supplies the controls and data sources.
    public override void InitializeForm(Form form)
    {
    }

    internal class Controls
    { }

    internal class DataSources
    {
      internal class DataTables{}
      internal class DbDataSources{}
      internal class UserDataSources{}
    }

    internal class ChooseFromLists
    { }
  }
}
