/*
 * Registers the item classification group form via LoadForm with its XML layout, one id in an
 * array and two licence types; InitializeForm makes no changes to the form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup
{
    [LoadForm("DORBEFEN_ItemClasGrp", @"UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", new[] { "DORBEFEN_31" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Any)]
    internal class ItemClassificationGroupForm : AbstractFormInitializer
    {
        public ItemClassificationGroupForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Nothing runs inside this try; the catch only rethrows unchanged, keeping the
            // original stack trace.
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
