/*
 * Sets up a quality control form with a single data matrix by freezing it, switching on arrow-key
 * navigation for the matrix, and then showing and unfreezing it. Any setup error is registered and
 * displayed instead of being thrown, so the form still becomes visible. The nested Controls,
 * DataSources, ChooseFromLists and ContextMenu classes are empty scopes that mirror the form's
 * layout.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    #region Controls

    [LoadForm(@"UI\Forms\Custom\QualityControl\QualityControlTest\MultipleTestResults\DORBEFEN_MultipleTestResults.xml", new string[] { "DORBEFEN_MulTsRes" }, RequiredLicenceType.ProcessForceQualityControlTests, RequiredLicenceType.None)]
    internal class MultipleTestResultsForm : AbstractFormInitializer
    {
        public MultipleTestResultsForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The freeze keeps the form from repainting while the matrix is changed; the
                // finally block always undoes it.
                form.Freeze(true);

                SetMatrix(form);
            }
            catch (Exception exc)
            {
                // Reported rather than rethrown so that form loading carries on into the finally
                // block.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Runs even after a failure, so the user always gets a visible form that is not
                // frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetMatrix(Form form)
        {
            // Every wrapper taken here is released in the finally block below, children before
            // parents.
            SAPbouiCOM.Items items = form.Items;
            Item item = items.Item("DataMtx");
            // A non-Matrix item makes this cast null, so the next line throws, and InitializeForm
            // reports that error.
            Matrix matrix = item.Specific as Matrix;
            CommonSetting commonSetting = matrix.CommonSetting;
            try
            {
                commonSetting.EnableArrowKey = true;
            }
            finally
            {
                // Release happens even when setting EnableArrowKey throws, so no COM reference is
                // left behind.
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        internal class Controls
        {
            public Controls() { }

            internal class Data
            {
                public Data() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }
            internal class Statistics
            {
                public Statistics() { }
            }
        }

        internal class DataSources
        {
            public DataSources() { }
            internal class DataTables
            {
                public DataTables() { }
                internal class Data
                {
                    public Data() { }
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
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        internal class ContextMenu
        {
            public ContextMenu() { }
        }

        #endregion Controls
    }
}
