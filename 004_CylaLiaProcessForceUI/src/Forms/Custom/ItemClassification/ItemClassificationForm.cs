/*
 * Registers the item classification form through the LoadForm attribute, which gives a form type,
 * an XML layout path, a one-element id array and two licence types; initialization leaves the form
 * as loaded.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    [LoadForm("DORBEFEN_ItemClass", @"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", new[] { "DORBEFEN_32" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Any)]
    internal class ItemClassificationForm : AbstractFormInitializer
    {
        public ItemClassificationForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // The try block is empty, so nothing changes; the bare throw would rethrow any
            // exception with its stack trace intact.
            try
            {
                
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
