/*
 * Holds the setup for the item phrases form. It is the only initializer here whose nested classes
 * hold values: two control IDs and one choose-from-list ID. The constructor forwards the
 * application to the base class, and InitializeForm makes no changes to the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("DORBEFEN_OIPhra", @"UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.ManagementCard, RequiredLicenceType.ProcessForce)]
    class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        // The strings are looked up by ID on the loaded form. They must match the item IDs in the
        // XML layout named in the attribute.
        internal class Controls
        {
            /// <summary>
            /// These are static readonly rather than const, so callers read the values at run time
            /// instead of copying them in at compile time.
            /// </summary>
            public static readonly string Rectangle = "ClassRect";
            public static readonly string PhCodeETB = "CodBox";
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

        // A struct with only static fields carries no instance state, so it works only as a holder
        // for names.
        public struct ChooseFromLists
        {
            public static readonly string GroupCFL = "CFL_1";
        }
    }
}
