/*
 * Decides whether one cell value passes a single filter rule given by its integer code. The codes
 * are the members of the FilterCondition enum. CheckIfValueMeetsFilter matches the code against
 * each member in turn and applies that member's test to the cell value, using one or two filter
 * bounds. String cells are ordered with string.Compare against the text of the bounds, while other
 * cells use the operators of their dynamic runtime types.
 */
using System;
using System.Windows;

namespace CylaLia.ProcessForce.Tools
{
    internal partial class FormTools
    {
        /// <summary>
        /// Integer codes of the filter rules; callers pass these numbers as filterRule, so changing
        /// a value changes which test runs.
        /// </summary>
        private enum FilterCondition
        {
            co_EQUAL = 1,
            co_NOT_EQUAL = 2,
            co_BETWEEN = 3,
            co_NOT_BETWEEN = 4,
            co_GRATER_THAN = 5,
            co_NOT_LESS_THAN = 6,
            co_LESS_THAN = 7,
            co_NOT_GRATER_THAN = 8,
            co_CONTAIN = 9,
            co_NOT_CONTAIN = 10,
            co_START = 11,
            co_END = 12,
            co_IS_NULL = 13,
            co_NOT_NULL = 14
        }

        /// <summary>
        /// Returns true only when dtValue passes the rule. valueTo is read only by the two range
        /// rules, and a code that matches no member falls through to false.
        /// </summary>
        private static bool CheckIfValueMeetsFilter(int filterRule, dynamic value, dynamic valueTo, dynamic dtValue)
        {
            // Each branch converts a member to int so the plain int argument can be matched
            // against it.
            if (filterRule == Convert.ToInt32(FilterCondition.co_EQUAL))
            {
                // Uses the dynamic == of the runtime types, so the result depends on how those
                // types define equality.
                if (dtValue == value)
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_NOT_EQUAL))
            {
                if (dtValue != value)
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_BETWEEN))
            {
                // Both bounds are inclusive: with value 10 and valueTo 20, a cell of 10 or 20
                // passes and 21 fails. String cells compare against the text of the bounds, so "B"
                // lies between "A" and "C".
                if ((dtValue.GetType() == typeof(string) && string.Compare(dtValue, value.ToString()) >= 0 && string.Compare(dtValue, valueTo.ToString()) <= 0)
                    || (dtValue.GetType() != typeof(string) && dtValue >= value && dtValue <= valueTo))
                {
                    return true;
                }
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_NOT_BETWEEN))
            {
                // This is the exact complement of the range above: only values strictly below
                // value or strictly above valueTo pass.
                if ((dtValue.GetType() == typeof(string) && (string.Compare(dtValue, value.ToString()) < 0 || string.Compare(dtValue, valueTo.ToString()) > 0))
                    || (dtValue.GetType() != typeof(string) && (dtValue < value || dtValue > valueTo)))
                {
                    return true;
                }
            }

            else if (filterRule == Convert.ToInt32(FilterCondition.co_GRATER_THAN))
            {
                // The same split between string and dynamic comparison is used by the four
                // single-bound rules from here on.
                if ((dtValue.GetType() == typeof(string) && string.Compare(dtValue, value.ToString()) > 0)
                    || (dtValue.GetType() != typeof(string) && dtValue > value))
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_NOT_LESS_THAN))
            {
                if ((dtValue.GetType() == typeof(string) && string.Compare(dtValue, value.ToString()) >= 0)
                    || (dtValue.GetType() != typeof(string) && dtValue >= value))
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_LESS_THAN))
            {
                if ((dtValue.GetType() == typeof(string) && string.Compare(dtValue, value.ToString()) < 0)
                    || (dtValue.GetType() != typeof(string) && dtValue < value))
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_NOT_GRATER_THAN))
            {
                if ((dtValue.GetType() == typeof(string) && string.Compare(dtValue, value.ToString()) <= 0)
                    || (dtValue.GetType() != typeof(string) && dtValue <= value))
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_CONTAIN))
            {
                // Both sides are turned into text, so a numeric cell 123 contains the filter value
                // 2, and the match is case-sensitive.
                if (dtValue.ToString().Contains(value.ToString()))
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_NOT_CONTAIN))
            {
                if (!dtValue.ToString().Contains(value.ToString()))
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_START))
            {
                if (dtValue.ToString().StartsWith(value.ToString()))
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_END))
            {
                if (dtValue.ToString().EndsWith(value.ToString()))
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_IS_NULL))
            {
                // dtValue is tested through its text form, so values of any type are accepted.
                if (string.IsNullOrEmpty(Convert.ToString((object)dtValue)))
                    return true;
            }
            else if (filterRule == Convert.ToInt32(FilterCondition.co_NOT_NULL))
            {
                // A null cell gives an empty string from Convert.ToString, so both null and empty
                // text fail this rule.
                if (!string.IsNullOrEmpty(Convert.ToString((object)dtValue)))
                    return true;
            }
            // Reached both when the chosen test fails and when the rule code is unknown.
            return false;
        }
    }
}
