/*
 * Registers the item-text-group form through its LoadForm attribute. The attribute gives the form
 * id, its XML definition, a further identifier and two required licence types. InitializeForm is
 * empty, so the form gets no extra setup once it loads.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    [LoadForm("DORBEFEN_ItemTxtGrp", @"UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_40", RequiredLicenceType.ProcessForceProductionPlanning, RequiredLicenceType.ProcessForceCostAccounting)]
    internal class ItemTextGroupForm : AbstractFormInitializer
    {
        public ItemTextGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        /// <summary>
        /// Has no body, so nothing is done to the form here.
        /// </summary>
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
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
