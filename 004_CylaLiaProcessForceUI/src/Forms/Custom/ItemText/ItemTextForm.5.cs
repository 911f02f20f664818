/*
 * Initializes the item text form, which needs no setup beyond freezing it and then unfreezing it.
 * The LoadForm attribute links the form to its XML layout and licence types.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    [LoadForm("DORBEFEN_IText", "UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", "DORBEFEN_39", RequiredLicenceType.PFFND, RequiredLicenceType.None)]
    internal class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(SAPbouiCOM.Application application) : base(application)
        { }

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
                // Unfreezing here keeps the form usable if the try block throws. The bare throw
                // then passes the same exception, with its stack trace, to the caller rather than
                // showing it on the status bar.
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
