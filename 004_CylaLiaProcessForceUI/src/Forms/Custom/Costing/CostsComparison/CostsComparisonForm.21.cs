/*
 * Prepares the costs comparison form once it is loaded. The LoadForm attribute pairs this
 * initializer with an XML layout and one identifier string. InitializeForm adds the user-defined
 * fields of a costs comparison document to the form while drawing is frozen, then shows and
 * unfreezes the form whether or not that step failed. The nested classes give the form's controls
 * and data sources a named outline but declare no members.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.DbStructure.User;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    [Log]
    [LoadForm(@"UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new[] { "DORBEFEN_OCMP" })]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
	            // Freezing stops the form from redrawing for each field added below, and the
	            // finally block undoes it.
	            form.Freeze(true);

	            // The UDO factory builds a costs comparison document object so that
	            // UDFInitializator can read its user fields and add them to the form; because form
	            // is passed by ref, the call may replace the reference that the finally block then
	            // uses.
	            UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CostsComparison) as ICostsComparison, ref form);
            }
            catch (System.Exception ex)
            {
                // The error is reported to the user and not rethrown, so the finally block still
                // opens the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, exception: ex);
            }
            finally
            {
	            form.VisibleEx = true;
	            form.Freeze(false);
            }
        }

        // This is an empty outline of the form's controls; none of these classes declares a
        // member.
        internal class Controls
        {
	        public Controls() : base()
	        {
	        }

	        internal class BatchSizes
	        {
		        public BatchSizes() : base()
		        {
		        }

		        internal class Columns
		        {
			        public Columns() : base()
			        {
			        }
		        }
	        }
        }

        internal class DataSources
        {
	        public DataSources() : base()
	        {
	        }

	        internal class UserDataSources
	        {
		        public UserDataSources() : base()
		        {
		        }
	        }
        }

        internal class ChooseFromLists
        {
	        public ChooseFromLists() : base()
	        {
	        }
        }

        internal class ContextMenu
        {
	        public ContextMenu() : base()
	        {
	        }
        }
    }
}
