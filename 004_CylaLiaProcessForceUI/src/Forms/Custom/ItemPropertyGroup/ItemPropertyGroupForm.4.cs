namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;

    using SAPbouiCOM;

    /// <summary>
    /// The attribute ties form type "DORBEFEN_ItemPrpGrp" to its layout file and the "DORBEFEN_30" menu
    /// entry, and lists the licence types the screen requires.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp"
        , "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml"
        , new string[] { "DORBEFEN_30" }
        , RequiredLicenceType.CorePP
        , RequiredLicenceType.Standard
        )
    ]
    internal class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // The override only calls the base initialisation, so this screen adds no setup of its
            // own.
            base.InitializeForm(form);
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
