/*
 * Initializes the multiple test results form on load. It freezes the form, enables arrow-key
 * movement between the rows of its single "DataMtx" matrix, and then shows and unfreezes the form.
 * Setup errors go to the shared exception handler, which registers and displays them, while the
 * finally block makes the form visible and unfreezes it in every case. The nested Controls,
 * DataSources, ChooseFromLists and ContextMenu classes hold only empty constructors that mirror
 * the form's layout.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    /// <summary>
    /// Binds this initializer to the form XML and the form type "DORBEFEN_MulTsRes"; the form is
    /// offered only under the ProductionOrder licence.
    /// </summary>
    [LoadForm(@"UI\Forms\Custom\QualityControl\QualityControlTest\MultipleTestResults\DORBEFEN_MultipleTestResults.xml", new string[]
    {
        "DORBEFEN_MulTsRes"
    }, RequiredLicenceType.ProductionOrder)]
    internal class MultipleTestResultsForm : AbstractFormInitializer
    {
        public MultipleTestResultsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The form stays frozen until the finally block, so the matrix change is drawn
                // only once.
                form.Freeze(true);

                SetMatrix(form);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // This runs even after a reported error, so the user never gets a hidden or frozen
                // form.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Fetches the matrix through Items, Item and Specific and switches on arrow keys in its
        // common settings. It then releases every COM reference it took, whether or not the
        // setting succeeds.
        private void SetMatrix(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            // If the item is not a matrix, the cast gives null and the next line throws;
            // InitializeForm catches and reports that error.
            SAPbouiCOM.Matrix matrix1 = item.Specific as Matrix;
            SAPbouiCOM.CommonSetting commonSetting = matrix1.CommonSetting;
            try
            {
                commonSetting.EnableArrowKey = true;
            }
            finally
            {
                // References are released one at a time in reverse order of acquisition, from the
                // settings object back to the Items collection.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(commonSetting);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix1);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }



        #region UI declarations

		internal partial class Controls
		{
			public Controls()
			{
			}
		}

		internal partial class DataSources
		{
			public DataSources()
			{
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

		#region Form Parent Controls

		internal partial class Controls
		{
			internal partial class Data
			{
				public Data()
				{
				}
			}

			internal class Statistics
			{
				public Statistics()
				{
				}
			}
		}

		#endregion

		#region Form Parent DataSources

		internal partial class DataSources
		{
			internal partial class DataTables
			{
				public DataTables()
				{
				}
			}

			internal partial class UserDataSources
			{
				public UserDataSources()
				{
				}
			}
		}

		#endregion

		#region Main menu Parent Controls

		internal partial class Controls
		{
			internal partial class Data
			{
				internal class Columns
				{
					public Columns()
					{
					}
				}
			}
		}

		#endregion

		#region Main menu Parent DataSources

		internal partial class DataSources
		{
			internal partial class DataTables
			{
				internal partial class Data
				{
					public Data()
					{
					}
				}
			}

			internal partial class UserDataSources
			{
				internal class Header
				{
					public Header()
					{
					}
				}
			}

			internal partial class DataTables
			{
				internal partial class Data
				{
					internal class Columns
					{
						public Columns()
						{
						}
					}
				}
			}
		}

		#endregion

		#endregion
	}
}
