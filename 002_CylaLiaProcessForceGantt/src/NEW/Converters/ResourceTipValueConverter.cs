/*
 * Multi-value converter that produces tooltip text for an assignment bar. values[0] is the
 * assignment and values[1] the Gantt model, whose MachineExtraFieldType string chooses which field
 * of the assignment's parent task item to show. Input that is not an assignment and unknown
 * selectors give an empty string. Any exception, including one from a missing task item under most
 * selectors, shows a message box and also returns an empty string.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Scheduling.Task;
using System;
using System.Linq;
using System.Windows.Data;
using DlhSoft.Windows.Data;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class ResourceTipValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] == null)
            {
                return string.Empty;
            }
            try
            {
                // Exact type comparison, so a subclass of Assignment falls through to the empty
                // result.
                if (values[0].GetType() == typeof(Assignment))
                {
                    Assignment assignment = (Assignment)values[0];
                    TaskItem resource = assignment.ParentTask.Item as TaskItem;

                    GantModel model = (GantModel)values[1];
                    string extraFiled = model.MachineExtraFieldType;
                    switch (extraFiled)
                    {
                        case "Rel":
                            if (resource.RelatedTools == null)
                            {
                                return string.Empty;
                            }

                            // Returns the first related tool whose code differs from the task's
                            // own resource code; e.g. related codes [M1, T7] with own code M1 give
                            // T7.
                            var relType = resource.RelatedTools.FirstOrDefault(p => p.ResourceCode != resource.ResourceCode);
                            if (relType != null)
                            {
                                return relType.ResourceCode;

                            }
                            return string.Empty;
                        case "Remarks":
                            // Only this case checks for a missing task item; in the other cases a
                            // null resource throws and is reported by the catch below.
                            if (resource == null)
                            {
                                return string.Empty;
                            }
                            return resource.Remarks;
                        case "DocNum":
                            return resource.ManufacturingOrderDocNumber;
                        case "Priority":
                            return resource.ManufacturingOrderPriority.ToString();
                        case "ItemCode":
                            return resource.ManufacturingItemCode;
                        case "PlanedQty":
                            return resource.HeaderQuantity;
                        case "ActualQty":
                            return resource.HeaderActualQuantity;
                        case "ReqDate":
                            return resource.ManufacturingOrderReqDate.ToShortDateString();
                        case "Operation":
                            // The operation text comes from the parent task item's ExchangeData,
                            // read as an IOperationTask.
                            var opTask = (resource.Parent as TaskItem).ExchangeData as IOperationTask;
                            return opTask.TextInfo;
                        default:
                            return string.Empty;
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                // The error is shown through a WinForms message box, and the binding then renders
                // empty text.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null, so the binding can only work one way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
