/*
 * Links the phrases screen to its XML layout through the attribute and publishes the string ids of
 * two controls and one choose-from-list. InitializeForm does no work.
 */
using System.Linq;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.WPF;
using CylaLia.Core.UI.WPF.ChildForm;

namespace  CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{ 
    /// <summary>
    /// Registers the phrases screen with the "DORBEFEN_35" entry under the same licence pair as the
    /// other item screens.
    /// </summary>
    [LoadForm("DORBEFEN_OIPhra","UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] {"DORBEFEN_35"}, RequiredLicenceType.All, RequiredLicenceType.CrossOver)]
    class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }

        internal class Controls
        {
            /// <summary>
            /// Item ids are matched as exact strings, so each value here must equal the uid given
            /// to that item in the layout file.
            /// </summary>
            public static string Rectangle = "ClassRect";

            public static string PhCodeETB = "CodBox";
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

        // It holds only a static field, so reading the id needs no instance.
        public struct ChooseFromLists
        {
            public static string GroupCFL = "CFL_1";
        }
    }
}
