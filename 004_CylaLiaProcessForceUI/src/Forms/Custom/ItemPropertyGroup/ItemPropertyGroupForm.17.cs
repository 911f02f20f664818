using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// The screen is opened from the menu entry DORBEFEN_30 and built from this layout file. It needs
    /// both the Extreme and the SAP licence levels.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_30", RequiredLicenceType.Extreme, RequiredLicenceType.SAP)]
    internal class ItemPropertyGroupForm : AbstractFormInitializer
    {
        #region - Contructor 

        public ItemPropertyGroupForm(Application application) : base(application)
        {
        }
        #endregion

        #region - Public Methods 
        /// <summary>
        /// This is intentionally empty. Everything on the screen comes from the XML layout.
        /// </summary>
        public override void InitializeForm(Form form)
        {
        }
        #endregion

        
        #region - Form's Specific Objects
        /// <summary>
        /// These are empty nested classes that hold the names of controls and data sources for this
        /// screen.
        /// </summary>
        internal class Controls
        {
            internal class Subgroups
            {
                internal class Columns
                {

                }

            }
           

            
        }

        internal class DataSources
        {
            internal class UserDataSources
            {

            }
            
        }

        #endregion
    }
}
