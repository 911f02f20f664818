 using CylaLia.Core.UI.Attributes;
 using CylaLia.Core.UI.Forms;
 using SAPbouiCOM;

 namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
 {
     /// <summary>
     /// Registers the item group screen under menu entry DORBEFEN_37; the form type ID must stay
     /// unique among the registered forms.
     /// </summary>
     [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, ProcessForceLicenceTypes.ProcessForceBaseLicence)]
     class ItemGroupForm : AbstractFormInitializer
     {
         public ItemGroupForm(Application application)
             : base(application)
         {
         }
         public override void InitializeForm(Form form)
         {
         }

         // Hides the base Controls even though it declares nothing.
         internal new class Controls
         {
         }
         internal new class DataSources
         {
             internal class DataTables { }
             internal class DbDataSources { }
             internal class UserDataSources { }
         }
         internal class ChooseFromLists{ }
     }
 }
