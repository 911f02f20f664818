using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    /// <summary>
    /// Registers form type "DORBEFEN_ItemGrpGrp" under menu "DORBEFEN_38" for the Lite or Advanced
    /// licence.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", @"UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new[] { "DORBEFEN_38" },
        RequiredLicenceType.ProcessForceLite, RequiredLicenceType.ProcessForceAdvanced)]
    // ReSharper disable once InconsistentNaming
    internal class ItemGroupGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemGroupGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Freeze and unfreeze bracket setup so the form paints once, fully configured.
            form.Freeze(true);
            // Restricts the form to find, add, OK and update modes.
            form.SupportedModes = (int)BoAutoFormMode.afm_Find | (int)BoAutoFormMode.afm_Add | (int)BoAutoFormMode.afm_Ok | (int)BoAutoFormMode.afm_Update;

            form.Visible = true;
            form.Freeze(false);
        }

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
    }
}
