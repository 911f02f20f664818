namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    using CylaLia.ProcessForce;
    using CylaLia.ProcessForce.UI.Forms.Base;
    using SAPbouiCOM;

    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.UI;
    using CylaLia.ProcessForce.Models;
    using CylaLia.Core.DataBinding;

    using CylaLia.Core.ProcessForceForms.Forms.Base;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.ProcessForceForms;
    using CylaLia.Core.UI.Forms.MenuBase;
    using CylaLia.Core.Menu;
    /// <summary>
    /// The attribute binds the form type "DORBEFEN_ItemPrpGrp" to its layout file and to menu entry
    /// "DORBEFEN_30", and lists the licence levels that unlock it; renaming any of these strings
    /// breaks the link to the layout or menu.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.PF_Gold, RequiredLicenceType.PF_Silver)]
    internal class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // Left empty, so the screen runs on its layout file and the base class alone.
        public override void InitializeForm(Form form)
        {
        }



        // Nested holders for control and data-source identifiers; they are empty here.
        internal class Controls
        {
            public Controls()
            {
            }

            internal class Subgroups
            {
                public Subgroups()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }
    }
}
