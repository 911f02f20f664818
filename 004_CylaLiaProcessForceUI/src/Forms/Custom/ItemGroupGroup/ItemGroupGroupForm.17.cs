/*
 * Declares the initializer for the screen that groups item groups. Its LoadForm attribute supplies
 * the form ID, layout, menu entry and licences, and it keeps no state beyond what the base class
 * holds.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    /// <summary>
    /// Binds the DORBEFEN_ItemGrpGrp screen to its layout and to menu entry DORBEFEN_38. It requires the
    /// Extreme and SAP licences.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_38", RequiredLicenceType.Extreme, RequiredLicenceType.SAP)]
    internal class ItemGroupGroupForm : AbstractFormInitializer
    {

        #region - Contructor 
        /// <summary>
        /// The Application is passed straight to AbstractFormInitializer.
        /// </summary>
        public ItemGroupGroupForm(Application application):base(application)
        {
        }
        #endregion

        #region - Public Methods 
        /// <summary>
        /// No controls, data sources or choose-from lists are set up here, so the layout file alone
        /// defines the form.
        /// </summary>
        public override void InitializeForm(Form form)
        {
        }

        #endregion

        #region - Form's Specific Objects

        /// <summary>
        /// Empty, so this screen names no item UIDs in code.
        /// </summary>
        internal class Controls
        {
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
