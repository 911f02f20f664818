/*
 * Loads this form from its XML layout for Lite or Advanced licences through the LoadForm
 * attribute, then InitializeForm sets it up before it is shown. Setup runs inside a freeze: it
 * sets the allowed modes, adds Tables.PH as a DB data source and sizes matrix "6" columns, then
 * shows and unfreezes the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    /// <summary>
    /// Registers form type "DORBEFEN_OIPhra" under menu "DORBEFEN_35" for the Lite or Advanced licence.
    /// </summary>
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new[] { "DORBEFEN_35" }, RequiredLicenceType.ProcessForceLite,
        RequiredLicenceType.ProcessForceAdvanced)]

    internal class ItemPhrasesForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Every change below must stay between this call and Freeze(false), or it is drawn
            // piece by piece.
            form.Freeze(true);
            form.SupportedModes = (int)BoAutoFormMode.afm_Find | (int)BoAutoFormMode.afm_Add | (int)BoAutoFormMode.afm_Ok | (int)BoAutoFormMode.afm_Update;

            // The source is added before the form is shown, so it exists once the form is drawn.
            form.DataSources.DBDataSources.Add(Tables.PH);

            // The cast throws if the layout gives ID "6" to something other than a matrix.
            Matrix matrix = (Matrix)form.Items.Item("6").Specific;
            matrix.AutoResizeColumns();

            form.Visible = true;
            form.Freeze(false);
        }

        internal class Controls
        {
            /// <summary>
            /// Each value must match an item UID in the XML layout.
            /// </summary>
            public const string PhCodeETB = "CodBox", Rectangle = "ClassRect";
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
            /// Group Choose From List ID
            /// </summary>
            public const string GroupCFL = "CFL_1";
        }
    }
}
