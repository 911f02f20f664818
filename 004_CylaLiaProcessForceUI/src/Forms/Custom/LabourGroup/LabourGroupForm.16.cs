 /*
  * Declares the labour group screen to the form loader under menu entry DORBEFEN_74, gated on the
  * capacity licence instead of the base licence.
  */
 using CylaLia.Core.UI.Attributes;
 using CylaLia.Core.UI.Forms;
 using SAPbouiCOM;
 namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
 {
     /// <summary>
     /// The form type ID lacks the DORBEFEN_ prefix its layout file and menu entry use.
     /// </summary>
     [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, ProcessForceLicenceTypes.ProcessForceCapacityLicence)]
     class LabourGroupForm : AbstractFormInitializer
     {
         // There is no InitializeForm override, so the inherited behaviour applies unchanged.
         public LabourGroupForm(Application application) : base(application) { }

         internal new class Controls
         {
             internal class EditTexts { }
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
