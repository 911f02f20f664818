/*
 * Sets up another quality-control form from the XML layout named in its LoadForm attribute, gated
 * by the same two licence types as the others. InitializeForm freezes the form inside a try block
 * and catches any exception so that setup never throws to its caller. The finally block then makes
 * the form visible and unfreezes it, whether setup failed or not.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{

    [LoadForm( "DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.QAControl, RequiredLicenceType.Base )]
    class InspectorGroupForm : AbstractFormInitializer
    {

        internal class Controls
        {           
        }

        public InspectorGroupForm( SAPbouiCOM.Application application )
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
                // This runs even after an exception, so a failed setup still leaves the form on
                // screen and responsive; visibility is set before unfreezing.
                form.Visible = true;
                form.Freeze( false );
            }

        }
    }
}
