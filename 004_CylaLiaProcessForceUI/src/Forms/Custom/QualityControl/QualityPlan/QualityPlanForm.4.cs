/*
 * Finishes setup of the quality plan form after its XML layout loads. InitializeForm freezes the
 * form, adds user-defined fields based on a quality plan document object, then sets two header
 * combo boxes and two matrix columns to show descriptions only. Any exception is registered and
 * displayed, and the finally block makes the form visible and unfrozen. Each helper releases the
 * COM wrappers it fetches before returning.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityPlan
{
    /// <summary>
    /// The LoadForm attribute ties this class to form type DORBEFEN_OQPL; user fields and dropdown
    /// display are adjusted after the XML layout loads.
    /// </summary>
    [UsedImplicitly]
    [LoadForm("UI/Forms/Custom/QualityControl/QualityPlan/DORBEFEN_QualityPlanForm.xml", new[] { "DORBEFEN_OQPL" })]
    class QualityPlanForm : AbstractFormInitializer
    {
        [Log]
        public QualityPlanForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws while fields and combo settings change. The unfreeze is
                // in finally so that a failure partway through cannot leave the form frozen.
                form.Freeze(true);

                // The new quality plan object and the form go to UDFInitializator. The form is
                // passed by ref, so the initializer can replace the reference that the combo steps
                // then use.
                API.Documents.QualityControl.QualityPlan.IQualityPlan qualityPlan = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                UDFInitializator.InitializeUserFields(qualityPlan, ref form);

                // A missing item ID or a failed cast in either step skips the steps after it and
                // ends up in the catch below.
                SetComboBoxes(form);
                SetMatrixComboBoxes(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Sets the CodeLetter and Sample columns of the QPLinesMtx matrix to show descriptions
        // instead of stored values. The chain from Items down to the two columns is fetched before
        // the try, and the finally releases all six wrappers from the innermost outward.
        private void SetMatrixComboBoxes(Form form)
        {
            var items = form.Items;
            var item = items.Item("QPLinesMtx");
            var matrix = item.Specific as Matrix;
            var matrixColumns = matrix.Columns;
            var codeLetter = matrixColumns.Item("CodeLetter");
            var sample = matrixColumns.Item("Sample");
            try
            {
                codeLetter.ExpandType = BoExpandType.et_DescriptionOnly;
                sample.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(sample, codeLetter, matrixColumns, matrix, item, items);
            }
        }

        // Sets the TypeCmb and InsSevCmb combo boxes to show descriptions only. Each item and its
        // combo are released in the same loop pass, and the shared Items collection is released
        // once after the loop, even if a lookup throws.
        private void SetComboBoxes(Form form)
        {
            List<string> comboBoxIDs = new List<string>(1)
            {
                "TypeCmb",
                "InsSevCmb"
            };

            var items = form.Items;
            try
            {
                foreach (string comboBoxID in comboBoxIDs)
                {
                    var item = items.Item(comboBoxID);
                    // If the item is not a combo box, the cast gives null and the next line
                    // throws, which InitializeForm catches.
                    var comboBox = item.Specific as ComboBox;
                    try
                    {
                        comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(comboBox);
                        Core.DI.Tools.Memory.ReleaseComObject(item);
                    }

                }

            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        // This and the nested classes below declare nothing but an empty constructor. They only
        // group names by form area.
        [UsedImplicitly]
        internal class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }

        [UsedImplicitly]
        internal class Controls
        {
            public Controls()
            {
            }

            [UsedImplicitly]
            internal class QualityPlanLines
            {
                public QualityPlanLines()
                {
                }

                [UsedImplicitly]
                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        [UsedImplicitly]
        internal class DataSources
        {
            public DataSources()
            {
            }

            [UsedImplicitly]
            internal class UserDataSources
            {
                public UserDataSources()
                {
                }

                [UsedImplicitly]
                internal class Header
                {
                    public Header()
                    {
                    }
                }

                [UsedImplicitly]
                internal class QualityPlanLines
                {
                    public QualityPlanLines()
                    {
                    }
                }
            }
        }

        [UsedImplicitly]
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
