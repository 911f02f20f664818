/*
 * Initializes a form that shows multiple test results and is loaded from an XML layout when its
 * licence types are present. InitializeForm freezes the form, enables arrow-key navigation in the
 * "DataMtx" matrix, reports any exception through the shared handler, and then shows and unfreezes
 * the form in a finally block. The nested classes hold item IDs for controls and data sources.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    /// <summary>
    /// The array passed as the third argument is "DORBEFEN_MulTsRes", which differs from the form
    /// type ID "DORBEFEN_QCTMulTsRs".
    /// </summary>
    [LoadForm("DORBEFEN_QCTMulTsRs", "UI\\Forms\\Custom\\QualityControl\\QualityControlTest\\MultipleTestResults\\DORBEFEN_MultipleTestResults.xml", new[] { "DORBEFEN_MulTsRes" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    internal class MultipleTestResultsForm : AbstractFormInitializer
    {
        public MultipleTestResultsForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing batches the matrix change into one redraw, and the finally block
                // releases the freeze on both success and failure.
                form.Freeze(true);
                SetMatrix(form);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Setting visibility in finally means the form opens even when matrix setup has
                // thrown.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetMatrix(Form form)
        {
            var Items = form.Items;
            Item item = Items.Item(Controls.Data._);
            var mtx = (item.Specific as Matrix);
            var sett = mtx.CommonSetting;
            try
            {
                sett.EnableArrowKey = true;
            }
            finally
            {
                // Each wrapper is released in reverse order of acquisition, from the setting back
                // to the Items collection, and the finally block still runs if the property set
                // fails.
                Memory.ReleaseComObject(sett);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(Items);
            }
        }

        // Statistics, ChooseFromLists and ContextMenu define no members; only Data carries a
        // control UID.
        internal class Controls
        {
            internal class Data
            {
                public const string _ = "DataMtx";

                internal class Columns
                {
                }
            }

            internal class Statistics
            {
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Data
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class ContextMenu
        {
        }
    }
}
