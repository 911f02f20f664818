/*
 * Loads this form from its XML layout for Lite or Advanced licences through the LoadForm
 * attribute. InitializeForm freezes the form, allows only find, add, OK and update modes, and then
 * shows and unfreezes it. The nested classes are empty, so no control or data source ID is
 * referenced from code.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API;

    using SAPbouiCOM;

    using Application = SAPbouiCOM.Application;
    using CylaLia.Core.UI.Attributes;

    /// <summary>
    /// Registers form type "DORBEFEN_ItemPrpGrp" from its XML layout under menu "DORBEFEN_30", available
    /// with either the Lite or the Advanced licence.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new[] { "DORBEFEN_30" },
        RequiredLicenceType.ProcessForceLite, RequiredLicenceType.ProcessForceAdvanced)]
    internal class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            // The modes are OR-ed into one bit mask, and any mode left out of it cannot be used on
            // this form.
            form.SupportedModes = (int)BoAutoFormMode.afm_Find | (int)BoAutoFormMode.afm_Add | (int)BoAutoFormMode.afm_Ok | (int)BoAutoFormMode.afm_Update;

            // Visible is set before unfreezing, so the form is drawn with its final setup.
            form.Visible = true;

            form.Freeze(false);
        }

        internal class Controls
        {
            internal class Subgroups
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
    }
}
