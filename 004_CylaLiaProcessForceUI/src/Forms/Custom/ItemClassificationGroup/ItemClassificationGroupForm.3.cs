/*
 * Declares the item classification group form through the LoadForm attribute, giving its type id,
 * XML layout path, a string array and two licence types. Like its sibling form, it does no setup
 * in code.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.UserFields;
using CylaLia.Core.UI.UserFields.TableCreator;
using CylaLia.Core.UI.UserFields.TableCreator.IniFiles;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.UserFields;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup
{
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ItemClasGrp", "UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", new string[] { "DORBEFEN_31" }, CylaLia.Licence.RequiredLicenceType.FreeLicense, CylaLia.Licence.RequiredLicenceType.BaseLicense)]
    internal class ItemClassificationGroupForm : AbstractFormInitializer
    {
        // Only hands the application object to the base initializer.
        public ItemClassificationGroupForm(SAPbouiCOM.Application appl)
            : base(appl)
        {
        }

        // Left empty, so nothing is translated or bound at load time.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
