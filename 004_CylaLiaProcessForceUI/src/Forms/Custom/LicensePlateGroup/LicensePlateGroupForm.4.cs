using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LicensePlateGroup
{
    /// <summary>
    /// Registers this form under DORBEFEN_LicPlateGroup with its XML layout and the DORBEFEN_20 entry,
    /// requiring the Costing and POST_PROD_OUTPUT_INPUT licence types.
    /// </summary>
    [LoadForm("DORBEFEN_LicPlateGroup", @"UI/Forms/Custom/LicensePlateGroup/DORBEFEN_LicensePlateGroupForm.xml", new string[] { "DORBEFEN_20" }, RequiredLicenceType.Costing, RequiredLicenceType.POST_PROD_OUTPUT_INPUT)]
    class LicensePlateGroupForm : AbstractFormInitializer
    {
        public LicensePlateGroupForm(SAPbouiCOM.Application application) : base(application) { }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Builds an empty License Plate Group document only so its user-defined fields can be
            // added to the form.
            UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicensePlateGroup) as ILicencePlateGroup, ref form);
        }
    }
}
