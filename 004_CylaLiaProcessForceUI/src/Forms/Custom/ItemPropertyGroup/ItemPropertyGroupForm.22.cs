/*
 * Registers the item property group form through LoadForm with its XML layout and keys, and adds
 * no setup in InitializeForm. It nests empty classes under Controls.Subgroups.Columns and
 * DataSources.UserDataSources as places for control, column and data source names.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new String[] { "DORBEFEN_30" }, BaseCommon.Keys.ItemDetails, BaseCommon.Keys.ProcessForce)]
    class ItemPropertyGroupForm: AbstractFormInitializer
    {
        public ItemPropertyGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {}

        public override void InitializeForm(Form form)
        {}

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
            {}
        }
    }
}
