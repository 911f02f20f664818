/*
 * Declares the initializer for a custom SAP Business One form. The LoadForm attribute pairs a form
 * type with its XML layout, one string entry and two BaseCommon keys. The class adds no setup of
 * its own because InitializeForm is empty.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;

using BaseCommon = CylaLia.ProcessForce.UI.BaseCommon;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
	/// <summary>
	/// BaseCommon here resolves through the alias above to CylaLia.ProcessForce.UI.BaseCommon.
	/// </summary>
	[LoadForm("DORBEFEN_OIGroup","UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml",new String[] {"DORBEFEN_37"},BaseCommon.Keys.ItemDetails,BaseCommon.Keys.ProcessForce)]
    class ItemGroupForm:AbstractFormInitializer
    {
        public ItemGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {}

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
        {
            
            
        }
    }
}
