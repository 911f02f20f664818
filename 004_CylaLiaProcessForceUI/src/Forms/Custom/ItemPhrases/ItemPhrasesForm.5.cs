/*
 * Declares the item phrases form for LoadForm with its type ID, XML layout and PF plus System
 * licences. After loading, InitializeForm hands one edit text's ID to a base-class helper, and
 * nested classes hold control and choose-from-list IDs as strings.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
using static ItemPhrasesForm.Controls;
using static ItemPhrasesForm.ChooseFromLists;
using static ItemPhrasesForm.DataSources.UserDataSources;

  [LoadForm("DORBEFEN_OIPhra", @"UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new[] { "DORBEFEN_35" }, requiredLicenceTypes: new[] { RequiredLicenceType.PF, RequiredLicenceType.System })]
  internal class ItemPhrasesForm : AbstractFormInitializer
  {
    public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application) { }

    public override void InitializeForm(Form form)
    {
      // PhCodeETB resolves through the static import of Controls, so this passes "CodBox".
      SetTextBoxClassOnlyForNumberValues(PhCodeETB);
    }

    public struct ChooseFromLists
    {
      /// <summary>
      /// This is a struct, unlike the other ID holders, but its static string is reached the same
      /// way.
      /// </summary>
      public static string GroupCFL = "CFL_1";
    }

    internal class Controls
    {
      public static string Rectangle = "ClassRect";
      public static string PhCodeETB = "CodBox";
    }

    internal class DataSources
    {
      internal class DataTables { }

      internal class DbDataSources { }

      internal class UserDataSources { }
    }
  }
}
