/*
 * Binds a screen to its layout through LoadForm and does no per-form work: the constructor passes
 * the Application on, and InitializeForm is empty. Its nested name groups differ from the other
 * forms here, with a Subgroups level holding Columns under Controls, only user data sources under
 * DataSources, and no choose-from-list group.
 */
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Menus;
using CylaLia.ProcessForce.UI.Menus.Custom;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using SAPbobsCOM;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.LicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Binds this initializer to form type "DORBEFEN_ItemPrpGrp", its layout file and menu entry
    /// "DORBEFEN_30"; the two licence values list the licences this screen requires.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new[] { "DORBEFEN_30" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Service)]
    class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application) : base(application)
        {}

        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            public Controls()
            {
            }

            /// <summary>
            /// Columns sits inside Subgroups, so a column name would be reached as
            /// Controls.Subgroups.Columns; neither class declares one.
            /// </summary>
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
