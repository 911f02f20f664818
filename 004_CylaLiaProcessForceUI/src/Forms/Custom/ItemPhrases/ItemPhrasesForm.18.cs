/*
 * Registers the DORBEFEN_OIPhra form with its XML layout and licence types through LoadForm. It
 * keeps named string keys for two controls and one choose-from-list as static members, reachable
 * without a form instance. InitializeForm has an empty body, so nothing in this class reads those
 * names.
 */
using SAPbouiCOM;

using CylaLia.Core.UI.BindableControls;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.BusinessLogic.BindableControls;
using CylaLia.ProcessForce.BusinessLogic.Settings;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.WindowsForm;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.TreeNode;
using CylaLia.Core.DI.Database.QueryManager;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new[] { "DORBEFEN_35" }, Models.RequiredLicenceType.Standard, Models.RequiredLicenceType.Small)]
    class ItemPhrasesForm : AbstractFormInitializer
    {

        public ItemPhrasesForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {

        }

        #region "Classes"
        internal class Controls
        {
            public static string Rectangle = "ClassRect";
            public static string PhCodeETB = "CodBox";
            /// <summary>
            /// An explicit static constructor, even an empty one, stops the type being marked
            /// beforefieldinit. Rectangle and PhCodeETB are therefore set just before Controls is
            /// first used, rather than at a time the runtime chooses.
            /// </summary>
            static Controls()
            {
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
            }
            internal class UserDataSources
            {
            }
            internal class DbDataSources
            {
            }
        }
        // A struct used only to hold a static name; its instances carry no data.
        public struct ChooseFromLists
        {
            public static string GroupCFL = "CFL_1";
        }
        #endregion

    }
}
