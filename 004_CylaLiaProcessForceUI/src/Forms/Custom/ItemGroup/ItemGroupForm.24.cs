namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API;

    using SAPbouiCOM;

    using Application = SAPbouiCOM.Application;

    /// <summary>
    /// Registers form type "DORBEFEN_OIGroup" under menu "DORBEFEN_37" for the Lite or Advanced licence.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", @"UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new[] { "DORBEFEN_37" }, RequiredLicenceType.ProcessForceLite,
        RequiredLicenceType.ProcessForceAdvanced)]

    // ReSharper disable once InconsistentNaming
    internal class ItemGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemGroupForm(Application application)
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
