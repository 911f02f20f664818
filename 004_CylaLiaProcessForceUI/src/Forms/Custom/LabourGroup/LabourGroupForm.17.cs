/*
 * Declares the initializer for the labour group screen. Unlike the sibling screens it does not
 * override InitializeForm, so the loaded form gets only what AbstractFormInitializer does.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// Needs the Core and SAP licence levels rather than Extreme. The form ID CT_PC_OLGR does not
    /// carry the DORBEFEN prefix used by its menu entry and layout.
    /// </summary>
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", "DORBEFEN_74", RequiredLicenceType.Core, RequiredLicenceType.SAP)]
    internal class LabourGroupForm : AbstractFormInitializer
    {

        #region - Contructor 
        public LabourGroupForm(Application application):base(application)
        {
        }
        #endregion

        #region - Public Methods 


        #endregion

        #region - Form's Specific Objects

        internal class Controls
        {
            /// <summary>
            /// Empty holder for edit text UIDs.
            /// </summary>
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
