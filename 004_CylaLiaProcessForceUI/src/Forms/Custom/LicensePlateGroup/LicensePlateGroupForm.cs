/*
 * Initializes the licence plate group form, which the LoadForm attribute ties to an XML layout and
 * two licence types. It only hands a licence plate group document, created with an empty key, to
 * UDFInitializator, with the form passed by reference, to set up the form's user fields.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LicensePlateGroup
{
    [LoadForm("DORBEFEN_LicPlateGroup", "UI/Forms/Custom/LicensePlateGroup/DORBEFEN_LicensePlateGroupForm.xml", new[] { "DORBEFEN_20" }, new[] { RequiredLicenceType.GENERIC_HANLDING, RequiredLicenceType.FREE_1_YEAR })]
    [Log]
    class LicensePlateGroupForm : AbstractFormInitializer
    {
        public LicensePlateGroupForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            UDFInitializator.InitializeUserFields(API.Core.Factory.UdoFactoryClass
                .CreateDocument(string.Empty, API.Core.ObjectTypes.LicPlateGroup) as API.Documents.LicencePlateGroup.ILicencePlateGroup
                , ref form);
        }
    }
}
