/*
 * Binds the DORBEFEN_ItemGrpGrp form identifier to its XML layout, one DORBEFEN_38 entry and the
 * Standard and Small licence types through LoadForm, then forwards the Application to the base
 * initializer.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new[] { "DORBEFEN_38" }, Models.RequiredLicenceType.Standard, Models.RequiredLicenceType.Small)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {

        public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // The override runs no code of its own and does not call base.InitializeForm.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }

        #region "Classes"
        internal class Controls
        {
            
        }

        // DataSources nests three empty holders, one for each data source kind, alongside the
        // equally empty Controls and ChooseFromLists.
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
