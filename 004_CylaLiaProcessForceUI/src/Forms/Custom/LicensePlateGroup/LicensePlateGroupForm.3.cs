/*
 * Registers, via LoadForm, the license plate group form by UID, XML path and form name, loadable
 * only under the LicensePlate and Base licence types. Initializing it sets up the form's user
 * fields from a document made by the factory.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LicensePlateGroup
{
    [LoadForm(FormUID, FormPath, new[] { FormName }, RequiredLicenceType.LicensePlate, RequiredLicenceType.Base)]

    class LicensePlateGroupForm : AbstractFormInitializer
    {
        const string FormUID = "DORBEFEN_LicPlateGroup";
        const string FormPath = "UI/Forms/Custom/LicensePlateGroup/DORBEFEN_LicensePlateGroupForm.xml";
        const string FormName = "DORBEFEN_20";
        public LicensePlateGroupForm(Application application) : base(application)
        { }

        public override void InitializeForm(Form form)
        {
            // The as cast gives null rather than throwing if the factory result is not an
            // ILicencePlateGroup.
            UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as API.Documents.LicencePlateGroup.ILicencePlateGroup, ref form);
        }
    }
}
