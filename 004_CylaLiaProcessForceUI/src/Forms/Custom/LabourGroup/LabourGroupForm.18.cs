/*
 * Registers the CT_PC_OLGR form with its XML layout and DORBEFEN_74 through LoadForm, listing the
 * Labour and Small licence types where the other forms here list Standard and Small. The class
 * supplies only a constructor that forwards the Application to AbstractFormInitializer, and its
 * nested classes are empty.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.WindowsForm;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new[] { "DORBEFEN_74" }, Models.RequiredLicenceType.Labour, Models.RequiredLicenceType.Small)]
    internal class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(Application application) : base(application)
        {
        }

        #region "Classes"
        

        // Controls groups an EditTexts class one level down; both hold no members.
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
        {
      
        }

        #endregion

    }
}
