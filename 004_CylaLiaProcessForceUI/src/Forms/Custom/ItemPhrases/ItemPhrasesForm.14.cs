/*
 * Registers a form type with its XML layout and licence types. It keeps control and
 * choose-from-list identifiers as static strings in nested types. Each nested type sets its
 * strings before they are first read, so callers always see the assigned values.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Standard)]
    internal partial class ItemPhrasesForm : AbstractFormInitializer
    {
        #region Constructors

        public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        #endregion Constructors

        #region Public Methods

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        #endregion Public Methods

        #region Constants

        internal partial class Controls
        {
            /// <summary>
            /// This runs once, before any static member of Controls is first used. As a result,
            /// Rectangle and PhCodeETB already hold "ClassRect" and "CodBox" on the first read.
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

        public struct ChooseFromLists
        {
            /// <summary>
            /// The static constructor is empty. GroupCFL gets "CFL_1" from its field initializer,
            /// which runs before this constructor.
            /// </summary>
            static ChooseFromLists()
            {
            }

            public static string GroupCFL = "CFL_1";
        }

        #endregion Constants
    }
}
