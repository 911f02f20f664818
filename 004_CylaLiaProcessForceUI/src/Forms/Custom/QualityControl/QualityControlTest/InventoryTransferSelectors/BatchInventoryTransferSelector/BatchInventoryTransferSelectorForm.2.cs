/*
 * Sets up a quality control form that holds a batch data matrix and a serial data matrix. When the
 * form loads, it is frozen, arrow-key navigation is switched on for both matrices, and then the
 * form is shown and unfrozen whether or not setup succeeded. Errors during setup are registered
 * and displayed rather than rethrown, so a failure never stops the form from appearing. The nested
 * Controls and DataSources classes hold no members and only give the form's controls and data
 * sources named scopes. The LoadForm attribute ties the class to its XML layout, its form type id
 * and its licence requirements.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.InventoryTransferSelectors.BatchInventoryTransferSelector
{
    #region Controls

    [LoadForm(@"UI\Forms\Custom\QualityControl\QualityControlTest\InventoryTransferSelectors\DORBEFEN_BatchInventoryTransferSelector.xml", new string[] { "DORBEFEN_QCTBatchInvTsr" }, RequiredLicenceType.ProcessForceQualityControlTests, RequiredLicenceType.None)]
    class BatchInventoryTransferSelectorForm : AbstractFormInitializer
    {
        public BatchInventoryTransferSelectorForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops redraws while the matrices are changed; the finally block always
                // lifts it again.
                form.Freeze(true);

                SetMatrixes(form);
            }
            catch (Exception exc)
            {
                // The error is registered and shown to the user but not rethrown, so the finally
                // block below still shows the form.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // This runs on success and on failure alike, so a form whose setup threw is still
                // made visible and is never left frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Turns on arrow key navigation for the batch and serial matrices.
        private void SetMatrixes(Form form)
        {
            // Each COM wrapper taken in this method is released in the finally block, even if
            // setting a flag throws.
            SAPbouiCOM.Items items = form.Items;

            SAPbouiCOM.Item item1 = items.Item("BatDataMtx");
            // If the item is not a Matrix, the as cast yields null and reading CommonSetting
            // throws; InitializeForm catches and reports that exception.
            SAPbouiCOM.Matrix mtx1 = item1.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting setting1 = mtx1.CommonSetting;

            SAPbouiCOM.Item item2 = items.Item("SerDataMtx");
            SAPbouiCOM.Matrix mtx2 = item2.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting setting2 = mtx2.CommonSetting;

            try
            {
                setting1.EnableArrowKey = true;

                setting2.EnableArrowKey = true;
            }
            finally
            {
                // Wrappers are released in reverse order of acquisition, with each setting, matrix
                // and item released before the shared Items collection.
                Memory.ReleaseComObject(setting2);
                Memory.ReleaseComObject(mtx2);
                Memory.ReleaseComObject(item2);

                Memory.ReleaseComObject(setting1);
                Memory.ReleaseComObject(mtx1);
                Memory.ReleaseComObject(item1);

                Memory.ReleaseComObject(items);
            }
        }

        // These empty nested classes only mirror the layout of the form's controls and data
        // sources and carry no data or behaviour.
        internal class Controls
        {
            public Controls() { }

            internal class BatchData
            {
                public BatchData() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }

            internal class SerialData
            {
                public SerialData() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }
        }

        internal class DataSources
        {
            public DataSources() { }
            internal class DataTables
            {
                public DataTables() { }
                internal class BatchData
                {
                    public BatchData() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }

                internal class SerialData
                {
                    public SerialData() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
            }
            internal class UserDataSources
            {
                public UserDataSources() { }
                internal class Header
                {
                    public Header() { }
                }
            }
        }

        #endregion Controls
    }
}
