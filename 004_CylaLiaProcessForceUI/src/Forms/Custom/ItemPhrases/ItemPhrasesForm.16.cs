 /*
  * Declares the phrases screen to the form loader and keeps the string IDs of its rectangle, code
  * edit box and choose-from-list as static fields, so handlers need no literals. The constructor
  * and InitializeForm add no setup of their own.
  */
 using CylaLia.Core.UI.Attributes;
 using CylaLia.Core.UI.Forms;
 using SAPbouiCOM;

 namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
 {
     /// <summary>
     /// Registers the phrases screen under menu entry DORBEFEN_35, gated on the base licence.
     /// </summary>
     [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, ProcessForceLicenceTypes.ProcessForceBaseLicence)]
     class ItemPhrasesForm : AbstractFormInitializer
     {
         public ItemPhrasesForm(Application application)
             : base(application)
         {
         }

         public override void InitializeForm(Form form)
         {
         }


         // The new modifier hides the Controls class of the same name in AbstractFormInitializer.
         internal new class Controls
         {
             public Controls() { }
             /// <summary>
             /// These values are item UIDs and must match the IDs used in the layout XML.
             /// </summary>
             public static readonly string Rectangle = "ClassRect";
             public static readonly string PhCodeETB = "CodBox";
         }
         internal new class DataSources
         {
             internal class DataTables{}
             internal class DbDataSources { }
             internal class UserDataSources { }
         }

         // Unlike the other nested holders, this one is a struct.
         public struct ChooseFromLists
         {
             public static readonly string GroupCFL = "CFL_1";
         }


     }
 }
