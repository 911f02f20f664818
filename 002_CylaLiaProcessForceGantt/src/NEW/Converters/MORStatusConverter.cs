/*
 * Shows a manufacturing order status as its translated text and maps edited text back to a status.
 * Convert takes the status and the model, keeps the model in a field and asks it for the
 * translation of the status name. ConvertBack reuses that field, so it works only after a Convert
 * has stored a model.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using System;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class MORStatusConverter : IMultiValueConverter
    {
        GantModel model;
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                ManufacturingOrderStatus status = (ManufacturingOrderStatus)values[0];
                model = (GantModel)values[1];

                return model.GetTranslation(model.GetPath(status.ToString()));
            }
            catch
            {
                // A failed cast or lookup gives null to the binding.
                return null;
            }
        }

       
        /// <summary>
        /// Compares the text with the translations of Scheduled, Released and Started, in that
        /// order; any other text becomes NotScheduled. The stored model is returned as the second
        /// source value.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            var trans = model.GetTranslation(model.GetPath(ManufacturingOrderStatus.Scheduled.ToString()));
            if (value.ToString() == trans)
                return new object[] { ManufacturingOrderStatus.Scheduled, model };
            trans = model.GetTranslation(model.GetPath(ManufacturingOrderStatus.Released.ToString()));
            if (value.ToString() == trans)
                return new object[] { ManufacturingOrderStatus.Released, model };
            trans = model.GetTranslation(model.GetPath(ManufacturingOrderStatus.Started.ToString()));
            if (value.ToString() == trans)
                return new object[] { ManufacturingOrderStatus.Started, model };

            return new object[] { ManufacturingOrderStatus.NotScheduled, model };

        }       
    }
}
