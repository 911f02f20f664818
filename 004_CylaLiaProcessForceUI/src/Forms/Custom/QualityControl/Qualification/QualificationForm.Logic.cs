/*
 * Sets up the qualification form tagged for RequiredLicenceType.Mrp. With the form frozen, it
 * reads rows through QualificationManager, loads them into the form, and then adds an empty row.
 * Any exception is reported through ExceptionHandler. The finally block shows and unfreezes the
 * form whether or not loading succeeded. The nested Controls, DataSources and DataTables classes
 * are empty partial shells split across regions, and each set merges into one class.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Qualification
{
	//This must be internal!
	[LoadForm("UI/Forms/Custom/QualityControl/Qualification/QualificationForm.xml", "DORBEFEN_OQCQ", RequiredLicenceType.Mrp)]

	internal class QualificationForm : AbstractFormInitializer
	{
		public QualificationForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			try
			{
				// Freezing stops redraw while rows are filled in, and the finally block always
				// undoes it, so a failed load cannot leave the form frozen.
				form.Freeze(true);
				// Reads the data first because LoadData below needs this list as its input.
				List<QualificationData> qualificationData = QualificationManager.GetDatabaseData();
				QualificationManager.LoadData(form, qualificationData);
				// Runs after LoadData, so the empty row is added once the fetched rows are in
				// place.
				QualificationManager.AddEmptyRow(form);
			}
			catch (Exception ex)
			{
				// The form still opens after this, because the finally block runs after the catch.
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				// Runs on both success and failure, so a load error still leaves the form shown.
				form.VisibleEx = true;
				form.Freeze(false);
			}
		}

		#region Control definitions

		internal partial class Controls
		{
			#region Data Mappings

			#endregion
		}

		#endregion Control definitions
		internal partial class DataSources
		{
		}
		#region Filters Definition

		internal class ChooseFromLists
		{
		}

		#endregion Filters Definition

		#region Menu Definition

		internal class ContextMenu
		{
		}

		#endregion Menu Definition

		#region User Datasources Definition

		internal partial class Controls
		{
			#region Data Mappings

			internal partial class Data
			{
			}

			#endregion
		}

		internal partial class DataSources
		{
			#region UDS & DBDS Declaration

			internal class UserDataSources
			{
			}

			#endregion UDS & DBDS Declaration

			#region DataTables Declaration

			internal partial class DataTables
			{
			}

			#endregion DataTables Declarations

			#region DBDataSources Declaration

			#endregion DBDataSources Declaration
		}
		#endregion User Datasources Definition
		#region Control definitions

		internal partial class Controls
		{
			#region Data Mappings

			internal partial class Data
			{
				#region Mappings

				#endregion

				internal class Columns
				{
				}
			}

			#endregion
		}

		#endregion Control definitions
		#region DBDataSource Definition

		internal partial class DataSources
		{
			#region DataTables Declaration

			internal partial class DataTables
			{
				#region Data Mappings

				/// <summary>
				/// Data and DeletedData each hold only an empty Columns class.
				/// </summary>
				internal class Data
				{
					internal class Columns
					{
					}
				}

				internal class DeletedData
				{
					internal class Columns
					{
					}
				}

				#endregion Data Mappings
			}

			#endregion DataTables Declaration
		}

		#endregion DBDataSource Definition
	}
}
