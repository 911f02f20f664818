/*
 * Registers the item group group form through LoadForm with its type ID, XML layout, one further
 * ID and PF plus System licences. Initialization adds no steps.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
  using static ItemGroupGroupForm.ChooseFromLists;
  using static ItemGroupGroupForm.DataSources.UserDataSources;

  [LoadForm("DORBEFEN_ItemGrpGrp", @"UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new[] { "DORBEFEN_38" },
    requiredLicenceTypes: new[] { RequiredLicenceType.PF, RequiredLicenceType.System })]
  internal class ItemGroupGroupForm : AbstractFormInitializer
  {
    public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application)
    {
    }

    public override void InitializeForm(Form form)
    {
    }

    // Controls has no static import here, so any ID added to it needs qualifying.
    internal class Controls
    {
    }

    internal class DataSources
    {
      internal class DataTables { }

      internal class DbDataSources { }

      internal class UserDataSources { }
    }

    internal class ChooseFromLists { }
  }
}
