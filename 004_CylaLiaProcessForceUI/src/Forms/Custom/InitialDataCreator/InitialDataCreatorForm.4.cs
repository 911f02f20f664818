using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Services;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.InitialDataCreator
{
    /// <summary>
    /// The form is registered from this XML layout under the menu id DORBEFEN_15 and only when the
    /// system licence allows it.
    /// </summary>
    [LoadForm("UI/Forms/Custom/InitialDataCreator/DORBEFEN_InitialDataCreatorForm.xml", new string[] { "DORBEFEN_15" }, RequiredLicenceType.System)]

    class InitialDataCreatorForm : AbstractFormInitializer
    {
        public InitialDataCreatorForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        public override void InitializeForm(Form form)
        {
        }

        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool isAlive = false;

            foreach (Item item in form.Items)
            {
                // Match is exact and case-sensitive on UniqueID; the loop stops at the first
                // match, so false means no item on the form has that id.
                if (item.UniqueID == uniqueId)
                {
                    isAlive = true;
                    break;
                }
            }

            return isAlive;
        }
    }
}
