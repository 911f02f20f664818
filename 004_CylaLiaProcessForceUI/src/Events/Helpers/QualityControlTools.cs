/*
 * Switches one matrix cell between editable and read-only according to a quality-control condition
 * type: only a condition entered manually leaves the cell open for input, and any failure while
 * finding the matrix or setting the cell goes to the shared error handler instead of propagating.
 */
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using System;
using CylaLia.ProcessForce.API.Items.QualityControl;
using CylaLia.Core;
using CylaLia.Core.DI.LayoutForms;
using CylaLia.ProcessForce.UI.Events.LayoutForms.QualityControl;
using CylaLia.ProcessForce.Threading.ExtendedTask;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.QualityControl;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    class QualityControlTools
    {
        [Log(Level = LogLevel.Debug)]
        public static void SetExpressionEditableState(Form form, string matrixUniqueId, ConditionType expression, int column, int row)
        {
            try
            {
                Matrix matrix = form.Items.Item(matrixUniqueId).Specific as Matrix;
                // Every other ConditionType value makes the cell read-only.
                if (expression == ConditionType.isEnteredManually)
                {
                    matrix.CommonSetting.SetCellEditable(row, column, true);
                }
                else
                {
                    matrix.CommonSetting.SetCellEditable(row, column, false);
                }

            }
            catch (Exception ex)
            {
                // The error is reported rather than thrown, so the caller carries on normally
                // after a failure.
                ExceptionHandler.RegisterError(ex.Message, true, ex); ;
            }
        }

    }
}
