/*
 * Registers the label form and runs an initializer that only freezes and unfreezes the form. The
 * layout and bindings come from the XML, so no controls are read or changed in code. If freezing
 * throws, a translated status bar error is shown, and the finally block still unfreezes the form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Queries;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    /// <summary>
    /// Registered for form type "DORBEFEN_61" under the mixed licence type, with all layout defined in
    /// the XML.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, Licencing.RequiredLicenceType.Mixed, Licencing.RequiredLicenceType.Administration)]
    class LabelForm : AbstractFormInitializer
    {
        public LabelForm(SAPbouiCOM.Application application) : base(application)
        {
        }
       

        // Makes no changes between the freeze and the unfreeze, so the visible result is the XML
        // layout alone.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // An exception here goes to the shared "ProcessForceForm_FormInitError" message,
                // not to a message specific to this form.
                form.Freeze(true);
            }
            catch (Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { E.Message });
            }
            finally
            {
                // Runs on success and on failure, so this method does not leave the form frozen;
                // an exception thrown by this call itself is not caught here.
                form.Freeze(false);
            }
        }

        #region Helpers        
        #region Inner classes
        #region Inner class Controls
		// Empty holder; no control IDs, choose-from-lists or user data sources are defined for
		// this form.
		internal class Controls
		{}
		#endregion
		#region Inner class ChooseFromLists
		#endregion
		#region Inner Class Data Sources
		internal class DataSources
        {
            #region Inner class DataSources
            #endregion

            #region Inner class UserDataSources
            internal class UserDataSources
            {
            }
			#endregion
        }
		#endregion
		#endregion
		#endregion
	}
}
