/*
 * Registers the item-text form through its LoadForm attribute. The attribute links the form id to
 * its XML definition, a further identifier and two required licence types. InitializeForm adds no
 * setup of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    [LoadForm("DORBEFEN_IText", @"UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", "DORBEFEN_39", RequiredLicenceType.ProcessForceProductionPlanning, RequiredLicenceType.ProcessForceCostAccounting)]
    internal class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        /// <summary>
        /// Runs no steps, so the form is not changed here.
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
