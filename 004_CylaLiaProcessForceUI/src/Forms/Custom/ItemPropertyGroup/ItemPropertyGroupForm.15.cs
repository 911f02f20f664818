namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.Core;

    using SAPbouiCOM;

    /// <summary>
    /// Opens only when both the ProcessForce and Base licences are present; the form is tied to the
    /// DORBEFEN_30 menu entry and its layout file.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new[] { "DORBEFEN_30" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    internal class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application)
        : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
            // Runs after the base setup, so edit texts created by the layout are locked against
            // editing when the form opens.
            ToggleEditTextsEditability(form, false);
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
