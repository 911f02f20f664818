/*
 * Sets up the item costing overhead costs form, which the LoadForm attribute links to an XML
 * layout and one identifier string. InitializeForm adds no fields of its own: it freezes the form
 * and then, in the finally block, makes it visible and unfreezes it. Any error along the way is
 * reported through ExceptionHandler. GetScalingData supplies the list of Control entries for the
 * resizing support, and the nested classes give an empty named outline of the controls and data
 * sources.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    [Log]
    [LoadForm(@"UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new[] { "ITCOvrCst" })]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message,exception:ex);
            }
            finally
            {
	            // This runs even if freezing throws, so the form is always shown and never left
	            // frozen.
	            form.VisibleEx = true;
	            form.Freeze(false);
            }

        }

        [Log]
        public override List<Control> GetScalingData()
        {
            // Items 1 and 2, the standard OK and Cancel buttons in SAP Business One forms, get a
            // single false flag. DataMtx gets two true flags, and Control in the resizing
            // namespace decides what each flag does.
            return new List<Control>(){
	            new Control("1", false),
	            new Control("2", false),
	            new Control("DataMtx", true, true)
            };
        }

        // This is an empty outline of the controls, including a Data item with columns; no class
        // here declares a member.
        internal class Controls
        {
	        public Controls() : base()
	        {
	        }

	        internal class Data
	        {
		        public Data() : base()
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

        // This is the same kind of empty outline for the data tables and the header user data
        // sources.
        internal class DataSources
        {
	        public DataSources() : base()
	        {
	        }

	        internal class DataTables
	        {
		        public DataTables() : base()
		        {
		        }

		        internal class Data
		        {
			        public Data() : base()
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

	        internal class UserDataSources
	        {
		        public UserDataSources() : base()
		        {
		        }

		        internal class Header
		        {
			        public Header() : base()
			        {
			        }
		        }
	        }
        }
    }
}
