/*
 * Sets up an overhead-costs form and tells the resizing logic which controls it holds.
 * InitializeForm freezes the form and applies the base class's pane properties. Its finally block
 * then makes the form visible and unfreezes it, so a failed setup still leaves a usable form.
 * Errors go to the shared handler with their message. GetScalingData builds a new list of three
 * controls on each call. The nested classes have no members.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Enums;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
	/// <summary>
	/// The first licence argument joins two RequiredLicenceType values with a bitwise OR, and the
	/// second is a single value.
	/// </summary>
	[CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ITCOverCst","UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[]{"ITCOvrCst"}, RequiredLicenceType.ProcessForceProduction | RequiredLicenceType.ProcessForceReporting, RequiredLicenceType.FullFeature)]
	internal class ItemCostingOverheadCostsForm: CylaLia.Core.UI.Forms.AbstractFormInitializer
	{
		public ItemCostingOverheadCostsForm(Application application)
			: base(application)
		{}
		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);
				this.SetPaneProperties(form);
				
			}
			catch (Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				// Finally runs after success and after a caught error alike, so the Freeze(true)
				// above is always matched by Freeze(false).
				form.VisibleEx = true;
				form.Freeze(false);
			}
		}
		
		public override System.Collections.Generic.List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
		{
			// Controls "1" and "2" get the same single false flag. "DataMtx" is the only entry
			// built with a second flag, and both of its flags are true.
			System.Collections.Generic.List<CylaLia.Core.UI.Resizing.Control> formControls = new System.Collections.Generic.List<CylaLia.Core.UI.Resizing.Control>
				                                   {
				                                   	new CylaLia.Core.UI.Resizing.Control("1", false), 	new CylaLia.Core.UI.Resizing.Control("2", false), 	new CylaLia.Core.UI.Resizing.Control("DataMtx", true, true), 				                                   };

			return formControls;
		}


		internal class Controls
		{
			public Controls()
			{
			}
			
			internal class Data
			{
				public Data()
				{
				}
				
				internal class Columns
				{
					public Columns()
					{
					}
				}
			}
		}
		
		internal class DataSources
		{
			public DataSources()
			{
			}
			
			internal class DataTables
			{
				public DataTables()
				{
				}
				
				internal class Data
				{
					public Data()
					{
					}
					
					internal class Columns
					{
						public Columns()
						{
						}
					}
				}
			}
			
			internal class UserDataSources
			{
				public UserDataSources()
				{
				}
			
				internal class Header
				{
					public Header()
					{
					}
				}
			}
		}		
	}
}
