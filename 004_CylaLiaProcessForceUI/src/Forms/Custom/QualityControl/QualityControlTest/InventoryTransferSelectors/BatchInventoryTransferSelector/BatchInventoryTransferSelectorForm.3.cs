/*
 * Initializes the batch inventory transfer selector form when it loads. The form is frozen,
 * arrow-key navigation is turned on for its batch and serial matrices, and then the form is made
 * visible and unfrozen. Any exception during setup goes to the shared exception handler, which
 * registers and displays it. The finally block still shows and unfreezes the form, so a failed
 * setup leaves a visible, responsive form. The nested Controls and DataSources classes mirror the
 * form's matrices and data tables as empty declarations.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.InventoryTransferSelectors.BatchInventoryTransferSelector
{
    /// <summary>
    /// Binds this initializer to the form XML and the form type "DORBEFEN_QCTBatchInvTsr"; the form is
    /// offered only under the ProductionOrder licence.
    /// </summary>
    [LoadForm(@"UI\Forms\Custom\QualityControl\QualityControlTest\InventoryTransferSelectors\DORBEFEN_BatchInventoryTransferSelector.xml", new string[]
    {
        "DORBEFEN_QCTBatchInvTsr"
    }, RequiredLicenceType.ProductionOrder)]
    internal class BatchInventoryTransferSelectorForm : AbstractFormInitializer
    {
        // Passes the SAP Business One application object to the base initializer; this form adds
        // no state of its own.
        public BatchInventoryTransferSelectorForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing suppresses redraws while the matrices are changed. The finally block
                // undoes it, so the two calls pair up even when setup throws.
                form.Freeze(true);

                SetMatrixes(form);
            }
            catch (Exception e)
            {
                // Errors are reported rather than rethrown, so the form still opens with its
                // default matrix settings.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Enables arrow-key navigation on the batch ("BatDataMtx") and serial ("SerDataMtx") matrices.
        private void SetMatrixes(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;

            SAPbouiCOM.Item item = items.Item("BatDataMtx");
            // The as cast yields null if the item is not a matrix; the next line then throws, and
            // InitializeForm reports the error.
            SAPbouiCOM.Matrix matrix1 = item.Specific as Matrix;
            SAPbouiCOM.CommonSetting commonSetting = matrix1.CommonSetting;

            SAPbouiCOM.Item item2 = items.Item("SerDataMtx");
            SAPbouiCOM.Matrix matrix2 = item2.Specific as Matrix;
            SAPbouiCOM.CommonSetting commonSetting2 = matrix2.CommonSetting;
            // All six COM objects are fetched before the try, so the finally block releases only
            // objects that exist.
            try
            {
                commonSetting.EnableArrowKey = true;
                commonSetting2.EnableArrowKey = true;
            }
            finally
            {
                // References are released child before parent, serial objects first. The shared
                // Items collection goes last, since both items came from it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(commonSetting2, matrix2, item2);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(commonSetting, matrix1, item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }



        #region UI declarations

		internal partial class Controls
		{
			/// <summary>
			/// Controls and DataSources each nest a class per matrix, BatchData and SerialData, and
			/// each of those has a Columns class. These declarations hold only parameterless
			/// constructors.
			/// </summary>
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

		#region Form Parent Controls

		internal partial class Controls
		{
			internal partial class BatchData
			{
				public BatchData()
				{
				}
			}

			internal partial class SerialData
			{
				public SerialData()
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
			internal partial class BatchData
			{
				internal class Columns
				{
					public Columns()
					{
					}
				}
			}

			internal partial class SerialData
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
				internal partial class BatchData
				{
					public BatchData()
					{
					}
				}

				internal partial class SerialData
				{
					public SerialData()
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
				internal partial class BatchData
				{
					internal class Columns
					{
						public Columns()
						{
						}
					}
				}

				internal partial class SerialData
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
