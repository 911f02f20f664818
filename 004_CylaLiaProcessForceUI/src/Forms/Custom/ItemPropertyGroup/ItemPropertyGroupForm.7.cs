/*
 * Declares the item property group form with its XML layout, the DORBEFEN_30 entry, and the
 * ProcessForce and Basic licences, plus a mapping skeleton for its controls and data sources.
 * Controls nests Subgroups, which in turn nests Columns. These classes, like DataSources and its
 * UserDataSources, declare only empty public constructors, and InitializeForm also has an empty
 * body.
 */
using CylaLia.ProcessForce.API.Client;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Forms.Services.ChooseFromList;
using SAPbouiCOM;
using CylaLia.Core.Services;
using CylaLia.Core.UI.Actions;
using CylaLia.ProcessForce.Bridges.UILogic.CustomObjects.ItemProperty;
using CylaLia.Core.UI.Actions.CRM;
using CylaLia.ProcessForce.UI.Services;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
    class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        #region Controls Mapping Nested Class

        internal class Controls
        {
            #region Subgroups Nested Class
            /// <summary>
            /// The explicit empty constructor does the same as the one C# would supply, so creating
            /// a Subgroups or Columns instance sets no state.
            /// </summary>
            internal class Subgroups
            {
                public Subgroups() { }

                #region Columns Nested Class
                internal class Columns
                {
                    public Columns() { }
                }
                #endregion
            }
            #endregion
        }
        #endregion

        #region DataSources Mapping Nested Class
        // Holds only a UserDataSources class, with no DB data sources or data tables declared for
        // this form.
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
        #endregion
    }
}
