/*
 * Filters the search field types offered for a Resource. A field named ResourceInfo1 to
 * ResourceInfo8 is dropped when the resource's matching Info text starts with '#'. Every other
 * field is kept, in its original order. The result is always a new list, and it is empty when
 * inputs are unset.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class SearchPossibilitiesLimitationConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The list is created before the try block, so the catch returns whatever items were
            // gathered before a failure.
            var returnList = new List<ITaskFieldSerchType>();
            try
            {
                if (ConverterHelper.AreValuesSet(values))
                {
                    // If the first value is not a Resource, res is null; the first ResourceInfo1
                    // to 8 field then throws, and the catch returns only the items gathered so
                    // far.
                    var res = values[0] as Resource;
                    // A second value that is not a List<ITaskFieldSerchType> makes the loop throw
                    // at once, which ends with an empty list from the catch.
                    foreach (var item in values[1] as List<ITaskFieldSerchType>)
                    {
                        // Only fields whose property name begins with "ResourceInfo" are checked
                        // against the resource; all others go straight into the result in the else
                        // branch.
                        if (item.PropertyName.StartsWith("ResourceInfo"))
                        {
                            // Replace removes the prefix and leaves the number as the switch key;
                            // for example, "ResourceInfo3" becomes "3" and is checked against
                            // Info3.
                            switch (item.PropertyName.Replace("ResourceInfo", ""))
                            {
                                case "1":
                                    {
                                        // A null info text does not start with '#', so the field
                                        // is kept.
                                        if (res.Info1 == null || !res.Info1.StartsWith("#"))
                                            returnList.Add(item);
                                        break;
                                    }
                                // Cases 2 to 8 apply the same rule as case 1, each to its own Info
                                // property.
                                case "2":
                                    {
                                        if (res.Info2 == null || !res.Info2.StartsWith("#"))
                                            returnList.Add(item);
                                        break;
                                    }
                                case "3":
                                    {
                                        if (res.Info3 == null || !res.Info3.StartsWith("#"))
                                            returnList.Add(item);
                                        break;
                                    }
                                case "4":
                                    {
                                        if (res.Info4 == null || !res.Info4.StartsWith("#"))
                                            returnList.Add(item);
                                        break;
                                    }
                                case "5":
                                    {
                                        if (res.Info5 == null || !res.Info5.StartsWith("#"))
                                            returnList.Add(item);
                                        break;
                                    }
                                case "6":
                                    {
                                        if (res.Info6 == null || !res.Info6.StartsWith("#"))
                                            returnList.Add(item);
                                        break;
                                    }
                                case "7":
                                    {
                                        if (res.Info7 == null || !res.Info7.StartsWith("#"))
                                            returnList.Add(item);
                                        break;
                                    }
                                case "8":
                                    {
                                        if (res.Info8 == null || !res.Info8.StartsWith("#"))
                                            returnList.Add(item);
                                        break;
                                    }
                                // A suffix outside 1 to 8, such as "ResourceInfo9" or the bare
                                // "ResourceInfo", keeps the field with no check.
                                default:
                                    returnList.Add(item);
                                    break;
                            }
                        }
                        else
                        {
                            returnList.Add(item);
                        }
                    }
                    return returnList;
                }
                return returnList;
            }
            catch
            {
                return returnList;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
         object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
