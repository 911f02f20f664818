/*
 * Initializes a quality-control form whose layout is loaded from the XML path in its LoadForm
 * attribute, under the same licence types as the other forms. InitializeForm freezes the form,
 * reports any exception on the status bar and through ExceptionHandler.RegisterError, and then
 * always shows and unfreezes it.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;    

    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.QAControl, RequiredLicenceType.Base )]
    class TestPropertyGroupForm : AbstractFormInitializer
    {

        internal class Controls
        {
            
        }

        public TestPropertyGroupForm( SAPbouiCOM.Application application )
            : base( application )
        {

        }

        public override void InitializeForm( SAPbouiCOM.Form form )
        {
            try
            {
                form.Freeze( true );


            }
            catch ( Exception ex )
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage( "DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message } );
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError( ex.Message, true, ex );
            }
            finally
            {
                // Because this is in finally, the form is displayed even when initialization
                // threw.
                form.Visible = true;
                form.Freeze( false );

            }

        }
    }
}
