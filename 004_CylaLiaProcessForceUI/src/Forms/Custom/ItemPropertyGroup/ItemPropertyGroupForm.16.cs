 using CylaLia.Core.UI.Attributes;
 using CylaLia.Core.UI.Forms;
 using SAPbouiCOM;

 namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
 {
     /// <summary>
     /// Loads the layout file under the menu entry DORBEFEN_30, only when the base licence is held;
     /// the form type ID must match the one in the layout file.
     /// </summary>
     [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, ProcessForceLicenceTypes.ProcessForceBaseLicence)]
     class ItemPropertyGroupForm : AbstractFormInitializer
     {
         public ItemPropertyGroupForm(Application application)
             : base(application)
         {
         }
         public override void InitializeForm(Form form)
         {
         }

         // Hides the base Controls; nested names here are empty placeholders for control IDs.
         internal new class Controls
         {
             internal class Subgroups
             {
                 internal class Columns
                 {
                 }
             }
         }

         internal new class DataSources
         {
             internal class UserDataSources
             {
             }
         }
     }
 }
