/*
 * Produces the extra text shown for a machine item. It takes the TaskItem behind either an
 * Assignment's parent task or a Task, then picks one of its fields by the selector string in
 * GantModel.MachineExtraFieldType. An unknown selector, unset inputs or any exception all give an
 * empty string.
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using DlhSoft.Windows.Data;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class ResourceTipValueConverter2 : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null first value is checked before AreValuesSet is called.
            if (values[0] == null) return string.Empty;
            if (!ConverterHelper.AreValuesSet(values)) return string.Empty;
            try
            {
                TaskItem res = null;

                // This is an exact type match, so any value whose runtime type is not exactly
                // Assignment goes to the else branch and is cast to Task.
                if (values[0].GetType() == typeof(Assignment))
                {
                    Assignment ass = (Assignment)values[0];
                    res = ass.ParentTask.Item as TaskItem; 
                }
                else
                {
                    Task task = (Task)values[0];
                    res = (TaskItem)task.Item;
                }
                // The second bound value must be the GantModel; a different type fails the cast
                // and ends in the catch.
                var gantModel = (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.GantModel)values[1];
                var selectetTip = gantModel.MachineExtraFieldType;
                switch (selectetTip)
                {
                    case "Rel":
                        if (res.RelatedTools == null) return string.Empty;

                        // "Rel" shows the code of the first related tool whose code differs from
                        // the item's own code.
                        var el = res.RelatedTools.FirstOrDefault(p => p.ResourceCode != res.ResourceCode);
                        if (el == null) return string.Empty;
                        return el.ResourceCode;

                    case "Remarks":
                        if (res == null) return string.Empty;
                        return res.Remarks;

                    case "DocNum":
                        return res.ManufacturingOrderDocNumber;

                    case "Priority":
                        return res.ManufacturingOrderPriority.ToString();

                    case "ItemCode":
                        return res.ManufacturingItemCode;

                    case "PlanedQty":
                        return res.HeaderQuantity;

                    case "ActualQty":
                        return res.HeaderActualQuantity;

                    case "ReqDate":
                        return res.ManufacturingOrderReqDate.ToShortDateString();

                    case "Operation":
                        // "Operation" reads TextInfo from the ExchangeData of the parent TaskItem,
                        // viewed as an IOperationTask.
                        return (((TaskItem)res.Parent).ExchangeData as CylaLia.ProcessForce.Scheduling.Task.IOperationTask).TextInfo;
                }
                return string.Empty;
            }
            catch (Exception)
            {
                // Any failure, for example a null item or a failed cast, shows nothing.
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
          object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
