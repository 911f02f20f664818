/*
 * Registers a custom SAP Business One form through the LoadForm attribute, which pairs a form type
 * with its XML layout, one string entry and two BaseCommon keys. Like the ItemGroup form, it keeps
 * empty nested classes for control, data source and choose-from-list names.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
	[LoadForm("DORBEFEN_ItemGrpGrp","UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml",new String[] {"DORBEFEN_38"},BaseCommon.Keys.ItemDetails,BaseCommon.Keys.ProcessForce)]
    class ItemGroupGroupForm:AbstractFormInitializer
    {
        public ItemGroupGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {}

        // Empty override, so this form adds no setup of its own.
        public override void InitializeForm(Form form)
        {}

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {}
            internal class DataTables
            {}
            internal class DbDataSources
            {}
        }
        internal class ChooseFromLists
        {}
    }
}
