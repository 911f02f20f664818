/*
 * Opens the rework reason code form. The LoadForm attribute pairs the class with a form XML, a
 * permission key and two licence types, and InitializeForm only makes the loaded form visible.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using System.Xml.Serialization;
using CylaLia.Core.UI.Forms.Xml.LocalSettings;
using CylaLia.Core.Helpers.Serialization;
using CylaLia.Core;
using CylaLia.ProcessForce.Database.Items;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml",
        new string[] { Resources.Util.Constants.PERMISSION_PREFIX+"RWReason" },
        RequiredLicenceType.ProcessPF,
        RequiredLicenceType.CorePF)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Nothing else is set up, so the form shows exactly as its XML defines it.
            form.Visible = true;
        }
    }
}
