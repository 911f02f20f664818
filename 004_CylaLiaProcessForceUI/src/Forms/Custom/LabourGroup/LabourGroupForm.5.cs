/*
 * Declares the labour group form for LoadForm with its type ID, XML layout and one further ID.
 * Unlike the other forms here, it requires the PC licence type with System. It has no
 * InitializeForm override, so setup comes entirely from the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
  using static LabourGroupForm.Controls;
  using static LabourGroupForm.ChooseFromLists;
  using static LabourGroupForm.DataSources.UserDataSources;

  [LoadForm("CT_PC_OLGR", @"UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new[] { "DORBEFEN_74" },
    requiredLicenceTypes: new[] { RequiredLicenceType.PC, RequiredLicenceType.System })]
  internal class LabourGroupForm : AbstractFormInitializer
  {
    public LabourGroupForm(SAPbouiCOM.Application application) : base(application)
    {
    }

    // Controls nests an EditTexts class for edit text IDs.
    internal class Controls
    {
      internal class EditTexts
      {
      }
    }

    internal class DataSources
    {
      internal class DataTables
      {
      }

      internal class DbDataSources
      {
      }

      internal class UserDataSources
      {
      }
    }

    internal class ChooseFromLists
    { }
  }
}
