/*
 * Ties the DORBEFEN_ItemPrpGrp form to its XML layout, DORBEFEN_30 and the Standard and Small
 * licence types through LoadForm. The constructor forwards the Application to
 * AbstractFormInitializer, InitializeForm runs no code, and the nested classes carry no members.
 */
using CylaLia.Core;
using CylaLia.Core.DataBinding.BindableControls;
using CylaLia.Core.DI.Database.MetaData;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.WindowsForm;
using CylaLia.ProcessForce.BusinessLogic;
using CylaLia.ProcessForce.BusinessLogic.Settings;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new [] { "DORBEFEN_30" }, Models.RequiredLicenceType.Standard, Models.RequiredLicenceType.Small)]
    class ItemPropertyGroupForm : AbstractFormInitializer
    {

        public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }

        #region "Classes"
        internal class Controls
        {
            /// <summary>
            /// Subgroups and its Columns class nest one level deeper than the other holders, giving
            /// the path Controls.Subgroups.Columns; all three classes are empty.
            /// </summary>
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
