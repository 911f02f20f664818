/*
 * Computes the vertical offset of an entity's row in a Gantt control by adding one ItemHeight for
 * each visible row loaded before it. Convert passes its first value through when that value is a
 * double, in three cases: when inputs are unset, when the flag in values[3] is true, or when
 * anything fails. There are two overloads of the row walk. The one for ExtendedGantt also skips
 * rows whose item is historical data.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class TaksTopConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A first value that is not a double yields UnsetValue, so the binding falls back.
            var previewValue = values[0] is double ? values[0] : DependencyProperty.UnsetValue;
            if (!ConverterHelper.AreValuesSet(values)) return previewValue;
            try
            {
                // The expected order is: values[1] the entity, values[2] the ExtendedGantt,
                // values[3] the flag. A value of the wrong type throws here and falls back to the
                // first value.
                var entity = (Entity)values[1];
                var gant = (Controls.ExtendedGantt)values[2];
                var getLastValue = (bool)values[3];

                if (getLastValue) return previewValue;
                return GetTopPosition(entity, gant);
            }
            catch (Exception)
            {
                return previewValue;
            }
        }

        /// <summary>
        /// For example, with rows A (visible), B (hidden) and C (visible) before the entity, the
        /// result is 2 * ItemHeight.
        /// </summary>
        public static double GetTopPosition(Entity entity, Controls.ExtendedResource gant)
        {
            var enumerator = gant.LoadedEntities.GetEnumerator();
            enumerator.Reset();
            double position = 0.0;
            while (enumerator.MoveNext())
            {
                var currentEntity = (Entity)enumerator.Current;
                if (entity != currentEntity)
                {
                    if (currentEntity.IsVisible)
                        position += gant.ItemHeight;
                }
                else return position;
            }
            // An entity that is not among the loaded entities gets 0, the same as the first row.
            return 0.0;
        }

        public static double GetTopPosition(Entity entity, Controls.ExtendedGantt gant)
        {
            var enumerator = gant.LoadedEntities.GetEnumerator();
            enumerator.Reset();
            double position = 0.0;
            while (enumerator.MoveNext())
            {
                var currentEntity = (Entity)enumerator.Current;
                if (entity != currentEntity)
                {
                    // Unlike the resource overload, rows whose IPFTaskItem has HistoricalData set
                    // take no height; the item must be an IPFTaskItem, or the null from "as"
                    // throws.
                    if (currentEntity.IsVisible && !(currentEntity.Item as IPFTaskItem).HistoricalData)
                        position += gant.ItemHeight;
                }
                else return position;
            }
            return 0.0;
        }

        #region Interface Implementation

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Interface Implementation
    }
}
