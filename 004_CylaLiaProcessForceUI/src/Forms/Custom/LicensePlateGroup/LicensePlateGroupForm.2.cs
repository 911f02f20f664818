/*
 * Sets up the licence plate group form. The attribute ties the form ID to its XML layout and two
 * licence types. Initialization then adds user-defined fields described by a blank licence plate
 * group document.
 */
using System;
using CylaLia.Core.Mathematics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.TouchDevice;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LicensePlateGroup
{
    [LoadForm("DORBEFEN_LicPlateGroup", "UI/Forms/Custom/LicensePlateGroup/DORBEFEN_LicensePlateGroupForm.xml", new[] { "DORBEFEN_20" },
        RequiredLicenceType.DORBEFEN_PROCESS_LICENCE_ISP, RequiredLicenceType.DORBEFEN_PRODUCTION_COST_CENTER_LICENCE)]
    internal class LicensePlateGroupForm : AbstractFormInitializer
    {
        public LicensePlateGroupForm(Application application) : base(application)
        { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The document is created with an empty key and used as the field source; the `as`
                // cast yields null instead of throwing if the factory returns another type.
                API.UI.Tools.UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as API.Documents.LicencePlateGroup.ILicencePlateGroup, ref form);
            }
            catch (Exception ex)
            {
                // Any failure during field setup goes through the inherited RethrowException.
                RethrowException(ex);
            }
        }
    }
}
