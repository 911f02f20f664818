/*
 * Initializes the licence plate group form. It creates an empty licence plate group document
 * through the factory and passes it, with the form, to UDFInitializator to set up user-defined
 * fields.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LicensePlateGroup
{
    /// <summary>
    /// The attribute carries the form's XML layout path, a one-entry identifier array and two
    /// licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/LicensePlateGroup/DORBEFEN_LicensePlateGroupForm.xml", new[] { "DORBEFEN_20" },
        ProcessForceRequiredLicenceType.PickOrderManagement, RequiredLicenceType.PROCESSFORCE)]
    internal class LicensePlateGroupForm : AbstractFormInitializer
    {
        public LicensePlateGroupForm(SAPbouiCOM.Application application)
           : base(application)
        { }

        #region Form Initialization
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            ILicencePlateGroup LicensePlateGroupUiUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;

            // The form is passed by ref, so InitializeUserFields can replace the form reference
            // this method holds.
            UDFInitializator.InitializeUserFields(LicensePlateGroupUiUdo, ref form);
        }
        #endregion
    }
}
