/*
 * Prepares a quality-control form whose layout comes from the XML file in its LoadForm attribute,
 * under the same licence types as the other forms here. The application is passed through to
 * AbstractFormInitializer. InitializeForm follows a freeze, catch and report, then show and
 * unfreeze sequence, so the form is always displayed once initialization ends.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    [LoadForm( "DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.QAControl, RequiredLicenceType.Base )]
    class ReasonForm : AbstractFormInitializer
    {

        internal class Controls
        {

        }

        internal class DataSources
        {
            internal class UserDataSources
            {

            }
        }

        internal class ChooseFromLists
        {
        }

        public ReasonForm( SAPbouiCOM.Application application )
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
                // The exception is not rethrown: the user sees the form-init message key formatted
                // with the exception text as its only argument, and the message plus the exception
                // itself go to ExceptionHandler.RegisterError.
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
