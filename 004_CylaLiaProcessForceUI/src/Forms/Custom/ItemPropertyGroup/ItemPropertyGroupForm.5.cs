/*
 * Declares the item property group form for LoadForm with its type ID, XML layout, one further ID
 * and PF plus System licences. InitializeForm adds no steps, and Controls nests Subgroups and
 * Columns classes as places for IDs.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.DatabaseObjects;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
  using static ItemPropertyGroupForm.Controls;
  using static ItemPropertyGroupForm.DataSources.UserDataSources;
  [LoadForm("DORBEFEN_ItemPrpGrp", @"UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new[] { "DORBEFEN_30" },
    requiredLicenceTypes: new[] { RequiredLicenceType.PF, RequiredLicenceType.System })]
  internal class ItemPropertyGroupForm : AbstractFormInitializer
  {
    public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application) { }

    public override void InitializeForm(Form form)
    {
    }

    internal class Controls
    {
      internal class Subgroups
      {
        internal class Columns
        {
        }
      }
    }

    internal class DataSources
    {
      internal class UserDataSources { }
    }
  }
}
