/*
 * Initializes the item text group form the same way as the item text form: it only freezes and
 * then unfreezes the form, and all of its nested classes are empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    [LoadForm("DORBEFEN_ItemTxtGrp", "UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_40", RequiredLicenceType.PFFND, RequiredLicenceType.None)]
    internal class ItemTextGroupForm : AbstractFormInitializer
    {
        public ItemTextGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        [Log(AttributePriority = 0, AttributeExclude = true)]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            form.Freeze(true);
            try
            {
                form.Freeze(false);
            }
            catch (Exception)
            {
                // On an exception the form is unfrozen before the same exception is rethrown, so a
                // failure does not leave the form frozen. There is no finally block, so on success
                // the unfreeze happens inside the try.
                form.Freeze(false);
                throw;
            }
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
