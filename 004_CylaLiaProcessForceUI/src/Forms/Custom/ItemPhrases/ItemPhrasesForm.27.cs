/*
 * Initializer for the item phrases layout, with an empty InitializeForm. Its only logic is the two
 * static constructors. They put fixed strings into the static members Rectangle and PhCodeETB of
 * the partial Controls class and GroupCFL of the partial ChooseFromLists struct, so other code can
 * read these names without repeating the literals.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm(@"UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ProFormaB)]
    partial class ItemPhrasesForm : AbstractFormInitializer

    {
        public ItemPhrasesForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        internal partial class Controls
        {
            /// <summary>
            /// Runs once, before any static member of Controls is first used, so Rectangle and
            /// PhCodeETB already hold these strings when read.
            /// </summary>
            static Controls()
            {
                Rectangle = "ClassRect";
                PhCodeETB = "CodBox";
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
        public partial struct ChooseFromLists
        {
            /// <summary>
            /// Like the Controls static constructor, this one runs once before first use, so
            /// GroupCFL reads "CFL_1".
            /// </summary>
            static ChooseFromLists()
            {
                GroupCFL = "CFL_1";
            }
        }

    }
}
