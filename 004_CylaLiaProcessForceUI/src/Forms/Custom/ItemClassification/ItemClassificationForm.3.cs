/*
 * Declares a form for the CylaLia UI layer through the LoadForm attribute, which pairs the form
 * type id with an XML layout path, a string array and two licence types. The form does no setup in
 * code.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.UserFields;
using CylaLia.Core.UI.UserFields.TableCreator;
using CylaLia.Core.UI.UserFields.TableCreator.IniFiles;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.UserFields;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ItemClass", "UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", new string[] { "DORBEFEN_32" }, CylaLia.Licence.RequiredLicenceType.FreeLicense, CylaLia.Licence.RequiredLicenceType.BaseLicense)]
    internal class ItemClassificationForm : AbstractFormInitializer
    {
        public ItemClassificationForm(SAPbouiCOM.Application appl)
            : base(appl)
        {
        }

        // Empty override: the form keeps exactly what its XML layout defines, with no captions or
        // controls changed here.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
