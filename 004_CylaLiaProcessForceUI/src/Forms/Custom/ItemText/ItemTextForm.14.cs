/*
 * Ties this form class to the ItemText XML layout through the LoadForm attribute and hands the SAP
 * Business One UI application to the base initializer; no controls, data sources or
 * choose-from-lists are named, and setup adds no steps.
 */
using System;
using CylaLia.ProcessForce.ARLogic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Utils;
using CylaLia.ProcessForce.UI.Constants;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    [LoadForm("UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new String[] { "DORBEFEN_39" }, RequiredLicenceType.DORBEFEN_39_E, RequiredLicenceType.DORBEFEN_39_R)]
    class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // The body is empty, so initializing a form of this kind leaves it unchanged here.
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
