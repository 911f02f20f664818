/*
 * Helpers that search the WPF visual tree downward for elements by type or by name, and upward
 * through parents for the first element of a type. All of them walk with VisualTreeHelper, so they
 * visit visual children, not logical ones.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Helpers
{
    public static class UIHelper
    {
        /// <summary>
        /// Depth-first, parent before children; yields obj itself when its runtime type equals type
        /// exactly, so derived types are not matched.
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
                    foreach (DependencyObject child in FindInVisualTreeDown(VisualTreeHelper.GetChild(obj, i), type))
                    {
                        if (child != null)
                            yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// Returns every descendant assignable to T, excluding depObj itself: all matching direct
        /// children come first, then each child's subtree in order. Each element is yielded once,
        /// because recursion on a child reports only that child's descendants.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject ithChild = VisualTreeHelper.GetChild(depObj, i);
                    if (ithChild != null && ithChild is T)
                    {
                        yield return (T)ithChild;
                    }
                }
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    foreach (T childOfChild in FindVisualChildren<T>(child)) yield return childOfChild;
                }
            }
        }

        /// <summary>
        /// Walks up from obj itself through visual parents and returns the first element whose type
        /// is type or derives from it, or null once the root is passed.
        /// </summary>
        public static object FindObject(DependencyObject obj, Type type)
        {
            while (obj != null)
            {
                if (type.IsAssignableFrom(obj.GetType()))
                    return obj;
                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }

        /// <summary>
        /// Depth-first search for the first child of type T whose Name equals childName, or the
        /// first of type T at all when childName is null or empty; returns null when nothing
        /// matches.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName)
   where T : DependencyObject
        {
            // Confirm parent and childName are valid. 
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                // Only children not of type T are searched recursively; a T whose name does not
                // match is skipped along with its whole subtree.
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }
    }
}
