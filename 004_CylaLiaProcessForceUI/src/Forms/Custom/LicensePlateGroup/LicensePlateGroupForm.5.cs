using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LicensePlateGroup
{
    /// <summary>
    /// Loads the screen layout for form type DORBEFEN_20; both listed licence types are passed, so the
    /// screen is tied to licence plates as well as the base licence.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/LicensePlateGroup/DORBEFEN_LicensePlateGroupForm.xml", new string[] { "DORBEFEN_20" }, RequiredLicenceType.PPT_LICENCEPLATES, RequiredLicenceType.PPT_BASE)]
    class LicensePlateGroupForm : AbstractFormInitializer
    {
        public LicensePlateGroupForm(Application application) : base(application)
        {
        }
      
        public override void InitializeForm(Form form)
        {

                // An empty document is created only so its user-defined fields can be added to the
                // form; the cast yields null if the factory returns another type.
                UDFInitializator.InitializeUserFields((Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.LicensePlateGroup) as API.Documents.LicencePlateGroup.ILicencePlateGroup), ref form);

            
        }
    }
}
