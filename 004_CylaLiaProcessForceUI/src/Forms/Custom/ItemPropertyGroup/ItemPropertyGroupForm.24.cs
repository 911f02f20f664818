/*
 * Ties the item property group screen to form type DORBEFEN_30 through its XML layout, under the
 * same licence types as the item property screen. Its nested classes declare no members, and
 * opening the form runs no extra setup.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Loads this XML layout for form type DORBEFEN_30, gated on the same two licence types as the
    /// item property screen.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.CrmComaptibility, RequiredLicenceType.ResourceScheduler)]
    internal class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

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
            {  }
        }

        public override void InitializeForm(Form form)
        {
        }

        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool rtn = false;
            System.Collections.IEnumerator enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if ((enumerator.Current as global::SAPbouiCOM.Item).UniqueID == uniqueId)
                {
                    rtn = true;
                    break;
                }
            }
            return rtn;
        }
    }
}
