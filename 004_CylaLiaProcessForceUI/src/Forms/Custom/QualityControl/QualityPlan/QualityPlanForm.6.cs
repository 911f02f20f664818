/*
 * Prepares the quality plan form while it is frozen. A quality plan document object is created so
 * its user fields can be added to the form. Two header combo boxes and two matrix columns are then
 * set to show descriptions only. Each helper releases the COM wrappers it obtains, in reverse
 * order of fetching. Errors are registered and displayed, and the form is always made visible and
 * unfrozen afterwards. The nested classes are empty grouping containers.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityPlan
{
    [LoadForm("UI/Forms/Custom/QualityControl/QualityPlan/DORBEFEN_QualityPlanForm.xml", "DORBEFEN_OQPL")]
    class QualityPlanForm : AbstractFormInitializer
    {
        public QualityPlanForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The document object is needed only as the source for UDFInitializator. Passing
                // form by ref lets that call replace the form reference.
                IQualityPlan oQualityPlan = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                UDFInitializator.InitializeUserFields(oQualityPlan, ref form);
                SetComboBoxes(form);
                SetMatrixComboBoxes(form);
            }
            catch (Exception ex)
            {
                // After the error is shown, the finally block still displays and unfreezes the
                // form, which may be only partly set up.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is made visible before it is unfrozen, so it draws once with every
                // change applied.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Sets the CodeLetter and Sample columns of the QPLinesMtx matrix to show each valid
        /// value's description instead of its code.
        /// </summary>
        private void SetMatrixComboBoxes(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("QPLinesMtx");
            var matrix = item.Specific as Matrix;
            var columns = matrix.Columns;
            var codeLetterCol = columns.Item("CodeLetter");
            var sampleCol = columns.Item("Sample");
            try
            {
                // With et_DescriptionOnly, a column holding valid value "A" with description
                // "Attribute" shows "Attribute".
                codeLetterCol.ExpandType = BoExpandType.et_DescriptionOnly;
                sampleCol.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // Wrappers are released in the reverse order of fetching, columns first and the
                // Items collection last.
                Core.DI.Tools.Memory.ReleaseComObject(sampleCol);
                Core.DI.Tools.Memory.ReleaseComObject(codeLetterCol);
                Core.DI.Tools.Memory.ReleaseComObject(columns);
                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Applies description-only display to the TypeCmb and InsSevCmb combo boxes.
        /// </summary>
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            var combosToSetExpandType = new List<string>(1);
            combosToSetExpandType.Add("TypeCmb");
            combosToSetExpandType.Add("InsSevCmb");
            var items = form.Items;
            try
            {
                foreach (var cmb in combosToSetExpandType)
                {
                    // Each pass releases its own item and combo in the inner finally. If one combo
                    // fails, its wrappers are still freed before the exception leaves the loop.
                    var comboItem = items.Item(cmb);
                    var combo = comboItem.Specific as ComboBox;
                    try
                    {
                       combo.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                   finally
                   {
                       Core.DI.Tools.Memory.ReleaseComObject(combo);
                       Core.DI.Tools.Memory.ReleaseComObject(comboItem);
                   }
                }
            }
            finally
            {
                // The Items collection is fetched once and released after all combos are handled.
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// These nested classes only group names by area and hold no members.
        /// </summary>
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
                internal class QualityPlanLines
                {
                }
            }   
        }

        internal class Controls
        {
            internal class QualityPlanLines
            {
                internal class Columns
                {
                }
            }
        }

        internal class ChooseFromLists
        {

        }

        internal class ContextMenuItems
        {

        }
    }
}
