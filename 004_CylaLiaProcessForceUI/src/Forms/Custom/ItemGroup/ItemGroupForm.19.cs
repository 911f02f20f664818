/*
 * Pairs a form class with its XML layout through the LoadForm attribute and passes the SAPbouiCOM
 * Application straight to AbstractFormInitializer. The InitializeForm override has an empty body,
 * so this class adds no setup beyond the attribute data.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.WindowsForm;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new[] { "DORBEFEN_37" }, Models.RequiredLicenceType.Standard, Models.RequiredLicenceType.Small)]
    class ItemGroupForm : AbstractFormInitializer
    {

        public ItemGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }

        #region "Classes"

        // The nested classes below hold no members; they only give the form a fixed place for
        // control, data source and choose-from-list names.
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
