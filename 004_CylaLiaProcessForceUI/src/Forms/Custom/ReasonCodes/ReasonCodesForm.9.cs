using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonCodes
{
    /// <summary>
    /// Registered for form type "DORBEFEN_79"; the form layout and bindings come entirely from the
    /// XML.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ReasonCodes/ReasonCodesForm.xml", new string[] { "DORBEFEN_79" }, Licencing.RequiredLicenceType.Mixed, Licencing.RequiredLicenceType.Administration)]
    class ReasonCodesForm : AbstractFormInitializer
    {
        public ReasonCodesForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        // No setup beyond what the base initializer and the XML provide.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
           }
    }
}
