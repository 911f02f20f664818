using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.InitialDataCreator
{
    /// <summary>
    /// Registers form type DORBEFEN_IDCF with its XML layout; the remaining arguments are passed to
    /// LoadForm as given.
    /// </summary>
    [LoadForm("DORBEFEN_IDCF", "UI/Forms/Custom/InitialDataCreator/DORBEFEN_InitialDataCreatorForm.xml", new[] { "DORBEFEN_15" }, RequiredLicenceType.Administration, RequiredLicenceType.Basic)]
    internal class InitialDataCreatorForm : AbstractFormInitializer
    {
        public InitialDataCreatorForm(Application application) : base(application)
        {
        }

        // Left empty, so the form opens with only what its XML layout defines.
        public override void InitializeForm(Form form)
        {
        }
    }
}
