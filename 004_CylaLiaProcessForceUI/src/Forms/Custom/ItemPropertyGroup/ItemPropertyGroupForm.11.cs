/*
 * Declares form type DORBEFEN_ItemPrpGrp with its layout XML, menu entry DORBEFEN_30 and an MRP
 * licence. The constructor only forwards the application, and InitializeForm adds nothing.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using SAPbouiCOM;
  using ProcessForce.API;

  [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.MRP, RequiredLicenceType.None)]
  class ItemPropertyGroupForm : AbstractFormInitializer
  {
    public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application) { }

    public override void InitializeForm(Form form)
    {
    }

    // Subgroups and its Columns are nested empty holders, so no control or column IDs are named
    // here.
    internal class Controls
    {
      internal class Subgroups
      {
        internal class Columns
        {}
      }
    }

    internal class DataSources
    {
      internal class UserDataSources { }
    }
  }
}
