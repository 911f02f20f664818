/*
 * Registers the item group form with the add-on's form loading: the LoadForm attribute ties a form
 * type ID to its XML layout, one further ID and the PF and System licence types. The
 * InitializeForm override adds no setup steps of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
  using static ItemGroupForm.Controls;
  using static ItemGroupForm.ChooseFromLists;
  using static ItemGroupForm.DataSources.UserDataSources;

  [LoadForm("DORBEFEN_OIGroup", @"UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new[] { "DORBEFEN_37" },
    requiredLicenceTypes: new[] { RequiredLicenceType.PF, RequiredLicenceType.System })]
  internal class ItemGroupForm : AbstractFormInitializer
  {
    public ItemGroupForm(SAPbouiCOM.Application application) : base(application) { }

    public override void InitializeForm(Form form)
    {
    }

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
