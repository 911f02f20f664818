/*
 * Sets up the simple production planning form when it opens. InitializeForm first makes the status
 * tab the active folder, then binds each column of the status matrix to the column with the same
 * ID in the form's "statusDt" data table. The two steps keep no state between calls, and each
 * looks up its own item by ID on the form it is passed. The nested Controls, ChooseFromLists and
 * DataSources classes have only empty constructors and no other members.
 */
using System.Data;

using SAPbobsCOM;

using SAPbouiCOM;

using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.Common.ProductionPlaning.FormData;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.TeamAttendance;
using CylaLia.ProcessForce.Utility;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Forms.Custom.SimpleProductionPlanning
{
	/// <summary>
	/// Opens from menu "DORBEFEN_23" and needs both the basic and manufacturing licence types.
	/// </summary>
	[LoadForm("DORBEFEN_SimpleProdPlan", "UI/Forms/Custom/SimpleProductionPlanning/DORBEFEN_SimpleProductionPlanningForm.xml", new string[] {"DORBEFEN_23"}, RequiredLicenceType.ProcessForceBasic, RequiredLicenceType.ProcessForceManufacturing)]
	internal class SimpleProductionPlanningForm : AbstractFormInitializer
	{
		public SimpleProductionPlanningForm(Application application) :
			base(application)
		{
		}

		[ExceptionLog]
		[LogException(typeof(ExceptionDialogAttribute))]
		public override void InitializeForm(Form form)
		{
			// Each step reads items from the passed form by ID, so the form's layout must define
			// "sppStsTab", "sppStsMtx" and the "statusDt" data table.
			SelectDefaultFolder(form);
            BindStatusDataTable(form);
		}

		#region private functions
		
		private void SelectDefaultFolder(Form form)
		{
			(form.Items.Item("sppStsTab").Specific as Folder).Select();
		}

		private void BindStatusDataTable(Form form)
		{
			// The as-cast yields null if "sppStsMtx" is not a matrix, and the first Bind call
			// below would then throw a NullReferenceException.
			Matrix stsMtx = (form.Items.Item("sppStsMtx").Specific as Matrix);

			// Each column ID doubles as the data table column name, so "statusDt" must hold all
			// seven columns under exactly these names; renaming one side alone leaves that column
			// unbound.
			stsMtx.Columns.Item("rowNoCol").DataBind.Bind("statusDt", "rowNoCol");
			stsMtx.Columns.Item("morDcECol").DataBind.Bind("statusDt", "morDcECol");
			stsMtx.Columns.Item("morItCCol").DataBind.Bind("statusDt", "morItCCol");
			stsMtx.Columns.Item("morStsCol").DataBind.Bind("statusDt", "morStsCol");
			stsMtx.Columns.Item("oprCodCol").DataBind.Bind("statusDt", "oprCodCol");
			stsMtx.Columns.Item("oprAsgCol").DataBind.Bind("statusDt", "oprAsgCol");
			stsMtx.Columns.Item("oprDatCol").DataBind.Bind("statusDt", "oprDatCol");
		}
		#endregion

		#region items description
		// Grouping classes for item, choose-from-list and data source descriptions; none defines
		// anything beyond its constructor.
		internal class Controls
		{
			public Controls()
			{
			}

			internal class StatusMatrixColumns
			{
				public StatusMatrixColumns()
				{
				}
			}

			internal class OperationsMatrixColumns
			{
				public OperationsMatrixColumns()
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

			internal class DataTables
			{
				public DataTables()
				{
				}

				internal class StatusDataTableColumns
				{
					public StatusDataTableColumns()
					{
					}
				}
			}
		}
		#endregion
	}
}
