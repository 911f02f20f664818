/*
 * Extension helpers for walking the WPF visual tree. FindVisualChildren lazily yields descendants
 * of a type, taking a node's matching direct children first and then each child's subtree in turn.
 * FindObject climbs from a node through its visual parents, the node included, and returns the
 * first object assignable to a type, or null when none is found.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.UI.Helpers
{
    public static class UIHelpers
    {
        /// <summary>
        /// Depth-first search that yields the node and descendants whose runtime type equals type
        /// exactly, so subclasses do not match.
        /// </summary>
        private static IEnumerable<DependencyObject> FindInVisualTreeDown(DependencyObject obj, Type type)
        {
            if (obj != null)
            {
                if (obj.GetType() == type)
                {
                    yield return obj;
                }
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    foreach (var child in FindInVisualTreeDown(VisualTreeHelper.GetChild(obj, i), type))
                    {
                        if (child != null)
                        {
                            yield return child;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazy: the tree is walked only as results are enumerated, and a null start yields
        /// nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }
                }

                // Recursing into every child, matches included, finds matches nested inside
                // matches; each is yielded once, because the first loop covers only direct
                // children.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        public static object FindObject(this DependencyObject obj, Type type)
        {

            while (obj != null)
            {
                if (type.IsAssignableFrom(obj.GetType()))
                {
                    return obj;
                }

                // At the root the parent is null, which ends the loop and returns null.
                obj = VisualTreeHelper.GetParent(obj);
            }

            return null;
        }
    }
}
