/*
 * Registers the item phrases form to open from menu entry DORBEFEN_35 only when both the
 * ProcessForce and Base licences are present, with all initialization left to the base class. The
 * nested Controls and ChooseFromLists types carry string identifiers that their static
 * constructors assign.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    using System.Runtime.CompilerServices;

    using CylaLia.Core;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.Core;

    using SAPbouiCOM;

    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new[] { "DORBEFEN_35" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    internal partial class ItemPhrasesForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application)
        : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }

        internal partial class Controls
        {
            /// <summary>
            /// Runs once, before any static member of Controls is first read, so Rectangle and
            /// PhCodeETB already hold their values wherever they are used.
            /// </summary>
            static Controls()
            {
                Controls.Rectangle = "ClassRect";
                Controls.PhCodeETB = "CodBox";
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
            /// As with Controls, GroupCFL is assigned on first access to the struct's static
            /// members.
            /// </summary>
            static ChooseFromLists()
            {
                ChooseFromLists.GroupCFL = "CFL_1";
            }
        }
    }
}
