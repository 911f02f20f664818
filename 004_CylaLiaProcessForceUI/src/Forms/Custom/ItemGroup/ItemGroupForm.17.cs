/*
 * Declares the initializer for the item group screen. The LoadForm attribute ties it to a layout,
 * a menu entry and licences, and the base class receives the Application through the constructor.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    /// <summary>
    /// Binds the DORBEFEN_OIGroup screen to its layout and to menu entry DORBEFEN_37. It requires the
    /// Extreme and SAP licences.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", "DORBEFEN_37", RequiredLicenceType.Extreme, RequiredLicenceType.SAP)]
    internal class ItemGroupForm : AbstractFormInitializer
    {

        #region - Contructor 
        /// <summary>
        /// Only forwards the SAPbouiCOM Application to AbstractFormInitializer and keeps no state
        /// of its own.
        /// </summary>
        public ItemGroupForm(Application application):base(application)
        {
        }
        #endregion

        #region - Public Methods 
        /// <summary>
        /// This override is empty, so the form stays exactly as the layout file builds it.
        /// </summary>
        public override void InitializeForm(Form form)
        {
        }

        #endregion

        #region - Form's Specific Objects

        internal class Controls
        {
        }

        /// <summary>
        /// Grouped by data source kind; all three groups are empty here.
        /// </summary>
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
