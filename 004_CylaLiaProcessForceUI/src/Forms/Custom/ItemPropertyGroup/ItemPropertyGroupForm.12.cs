/*
 * Holds the setup for the item property group form. The constructor passes the application to the
 * base class, InitializeForm leaves the form as it is, and the nested classes group names without
 * holding any.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Database;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    [LoadForm("DORBEFEN_ItemPrpGrp", @"UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.ManagementCard, RequiredLicenceType.ProcessForce)]
    class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        internal class Controls
        {
            /// <summary>
            /// Subgroups and its Columns class nest names for one matrix-like control and its
            /// columns. Both are empty.
            /// </summary>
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
