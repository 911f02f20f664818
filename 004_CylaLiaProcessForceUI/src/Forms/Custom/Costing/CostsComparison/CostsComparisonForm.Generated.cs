/*
 * Prepares the costs comparison form when it opens. InitializeForm freezes the form, creates an
 * empty costs comparison document through the factory and passes it with the form to the
 * user-field initializer. Its finally block then shows and unfreezes the form, so the form appears
 * even when setup throws. Any exception goes with its message to the shared handler. The nested
 * classes have no members.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Enums;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
	[CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_CostsComp","UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[]{"DORBEFEN_OCMP"}, RequiredLicenceType.EasyReporting, RequiredLicenceType.CostAccounting)]
	internal class CostsComparisonForm: CylaLia.Core.UI.Forms.AbstractFormInitializer
	{
		public CostsComparisonForm(Application application)
			: base(application)
		{}
		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);
				// The as cast gives null instead of throwing if the factory returns an object that
				// is not an ICostsComparison. The form is passed by ref, so the initializer can
				// replace the reference.
				API.UI.Tools.UDFInitializator.InitializeUserFields(CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DocumentCostsComparison) as CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison, ref form);
				
			}
			catch (Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				form.VisibleEx = true;
				form.Freeze(false);
			}
		}
		
		internal class Controls
		{
			public Controls()
			{
			}
			
			internal class BatchSizes
			{
				public BatchSizes()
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
			
			internal class UserDataSources
			{
				public UserDataSources()
				{
				}
			}
		}		
		
		internal class ChooseFromLists
		{
			public ChooseFromLists()
			{
			}
		}
		
		internal class ContextMenu 
		{ 
			public ContextMenu()
			{
			}
		}		
	}
}
