 using CylaLia.Core.UI.Attributes;
 using CylaLia.Core.UI.Forms;
 using SAPbouiCOM;

 namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
 {
     /// <summary>
     /// Registers the item group group screen under menu entry DORBEFEN_38; the layout path is
     /// relative to the add-on.
     /// </summary>
     [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, ProcessForceLicenceTypes.ProcessForceBaseLicence)]
     class ItemGroupGroupForm : AbstractFormInitializer
     {
         public ItemGroupGroupForm(Application application)
             : base(application)
         {
         }
         // Left empty: the layout file alone defines this screen.
         public override void InitializeForm(Form form)
         {
         }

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
