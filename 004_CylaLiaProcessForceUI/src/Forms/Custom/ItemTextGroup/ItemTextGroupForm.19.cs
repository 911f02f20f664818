/*
 * Registers the item text group form for its form type and does no setup beyond the XML layout.
 * The constructor only forwards the application, and InitializeForm is empty, so controls and data
 * bindings come solely from the XML. The nested Controls, DataSources and ChooseFromLists classes
 * hold no constants or members.
 */
using System.Timers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Registered for form type "DORBEFEN_40" under the licence manager type; the layout and bindings
    /// come from the XML.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, Licencing.RequiredLicenceType.LicenceManager, Licencing.RequiredLicenceType.Administration)]
    class ItemTextGroupForm : AbstractFormInitializer
    {
        // Forwards the application to the base initializer and stores nothing locally.
        public ItemTextGroupForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        // Has no body, so nothing is frozen, filled or hidden when the form opens.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            
        }


        #region Helpers
        #region Inner classes
        #region Inner class Controls
        // The Constants region declares nothing, so no control IDs are kept in this class.
        internal class Controls
        {
            #region Constants
            #endregion
        }
        #endregion
        #region Inner class Data Sources
        // DataTables, DbDataSources and UserDataSources below are empty containers with no names
        // defined.
        internal class DataSources
        {
            #region Inner class DataTables
            internal class DataTables
            {
                #region Constants
                #endregion
            }
            #endregion
            #region Inner class DbDataSources
            internal class DbDataSources
            {
                #region Constants
                #endregion
            }
            #endregion
            #region Inner class UserDataSources
            internal class UserDataSources
            {
            }
            #endregion
        }
        #endregion
        #region Inner class ChooseFromLists
        internal class ChooseFromLists
        { }
        #endregion
        #endregion
        #endregion
    }
}
