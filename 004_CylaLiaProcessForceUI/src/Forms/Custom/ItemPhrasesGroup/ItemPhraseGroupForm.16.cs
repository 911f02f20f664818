 /*
  * Declares the phrase group screen to the form loader under menu entry DORBEFEN_36, with no setup
  * or ID constants.
  */
 using CylaLia.Core.UI.Attributes;
 using CylaLia.Core.UI.Forms;
 using SAPbouiCOM;

 namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
 {
     /// <summary>
     /// This layout path uses backslashes, unlike the forward slashes of the other forms.
     /// </summary>
     [LoadForm("DORBEFEN_ItemPhGrp", "UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, ProcessForceLicenceTypes.ProcessForceBaseLicence)]
     class ItemPhraseGroupForm : AbstractFormInitializer
     {
         public ItemPhraseGroupForm(Application appl) : base(appl)
         {
         }
         public override void InitializeForm(Form form)
         {
         }       

     }
 }
