/*
 * Sets up a quality-control form whose layout is loaded from the XML path given in the LoadForm
 * attribute, along with a form type id, a string list and two licence types. The constructor hands
 * the SAP Business One application to AbstractFormInitializer. InitializeForm receives the form
 * instance, freezes it, and in every case shows and unfreezes it, reporting any failure on the
 * status bar and through the shared exception handler.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    [LoadForm( "DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.QAControl, RequiredLicenceType.Base )]
    class InspectorForm : AbstractFormInitializer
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

        public InspectorForm( SAPbouiCOM.Application application )
            : base( application )
        {

        }

        public override void InitializeForm( SAPbouiCOM.Form form )
        {
            try
            {
                // Freezing stops the client redrawing while the form is being changed; it has to
                // be paired with the Freeze(false) in the finally block, or the form stays frozen.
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
