/*
 * Sets up a quality-control form from the XML layout in its LoadForm attribute, with the same two
 * licence types as the others. Any exception raised during initialization goes to a status-bar
 * message and ExceptionHandler.RegisterError instead of propagating. The finally block guarantees
 * the form ends up visible and unfrozen.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools; 

    [LoadForm( "DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.QAControl, RequiredLicenceType.Base )]
    class ReasonGroupForm : AbstractFormInitializer
    {

        internal class Controls
        {
            
        }

        public ReasonGroupForm( SAPbouiCOM.Application application )
            : base( application )
        {

        }

        public override void InitializeForm( SAPbouiCOM.Form form )
        {
            try
            {
                // The form stays frozen until the finally block, so changes made during setup do
                // not redraw it one at a time.
                form.Freeze( true );


            }
            catch ( Exception ex )
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage( "DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message } );
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError( ex.Message, true, ex );
            }
            finally
            {
                form.Visible = true;
                form.Freeze( false );

            }

        }
    }
}
