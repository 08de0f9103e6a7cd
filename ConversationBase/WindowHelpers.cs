using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace ConversationBase
{
    #region Helper Methods

    public class WindowHelpers
    {
        public static Point GetUpperLeft(Visual visual)
        {
            // PointToScreen returns device pixels and throws if the visual is not connected to a
            // PresentationSource.
            var point = visual.PointToScreen(new Point(0, 0));

            var source = PresentationSource.FromVisual(visual);
            // This converts device pixels back to WPF device-independent units so the point works
            // for positioning a Window.
            return source == null ? new Point(0, 0) : source.CompositionTarget.TransformFromDevice.Transform(point);
        }


        /// <summary>
        /// Finds the parent Window of a given item on the visual tree.
        /// </summary>
        /// <param name="child">A direct or indirect child of the
        /// queried item.</param>
        /// <returns>The first parent Window. If no matching item can be found, a null
        /// reference is being returned.</returns>
        public static Window FindParentWindow(DependencyObject child)
        {
            //get parent item
            var parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null)
                return null;

            //check if the parent matches the type we're looking for
            var parent = parentObject as Window;
            if (parent != null)
                return parent;

            // This walks the visual tree only, so elements reachable only through the logical
            // tree, such as popups, are not found.
            return FindParentWindow(parentObject);
        }

        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null)
                yield break;

            // The search is depth-first and pre-order: a matching child is yielded before its own
            // descendants.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                if (child is T)
                {
                    yield return (T)child;
                }

                foreach (var childOfChild in FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }

        /// <summary>
        /// finds the child element of the given element.
        /// </summary>
        /// <param name="parent">The parent which contain the child</param>
        /// <param name="childName">if this parameter is passed empty, the first child which is resulted will be returned.</param>
        /// <returns>child element</returns>
        public static T FindChild<T>(DependencyObject parent, string childName)
           where T : DependencyObject
        {

            // Confirm parent and childName are valid. 
            if (parent == null) return null;

            T foundChild = null;

            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                var childType = child as T;
                // The search only goes below children that are not of type T. A T whose name does
                // not match is not searched below.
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

        public static Rectangle GetDesktopRect(Point windowsPoint)
        {
            // The rounded point picks the monitor. The result is that monitor's working area,
            // which excludes the taskbar.
            var desktopContainingWindowPoint = System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point(Convert.ToInt32(windowsPoint.X), Convert.ToInt32(windowsPoint.Y)));
            return desktopContainingWindowPoint;
        }

        public static Point GetDialogOriginThatIsOnScreen(Size windowSize, Point dialogOrigin, bool useOriginAsLowerLeft = false)
        {
            var screenContainingNewWindow = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)dialogOrigin.X, (int)dialogOrigin.Y));

            uint dpiX, dpiY;
            // GetDpi is an extension defined elsewhere. The effective DPI is used so that a window
            // size in 96-DPI units can be converted to this monitor's pixels.
            screenContainingNewWindow.GetDpi(DpiType.Effective, out dpiX, out dpiY);

            var desktopContainingWindowPoint = screenContainingNewWindow.WorkingArea;
            // The size is scaled from 96-DPI units to device pixels, for example 400 wide at 144
            // DPI gives 600.
            windowSize = new Size((int) (windowSize.Width*(dpiX/96.0)), (int) (windowSize.Height*(dpiY/96.0)));
            if (useOriginAsLowerLeft)
            {
                // When the origin is the lower-left corner, the window is moved up by its own
                // height so that its bottom sits on the origin.
                dialogOrigin.Offset(0, -windowSize.Height);
            }
            else
            {
                // Otherwise the dialog opens 30 pixels below the origin.
                dialogOrigin.Offset(0, 30);
            }
            var newWindowRect = new System.Drawing.Rectangle((int)dialogOrigin.X, (int)dialogOrigin.Y, windowSize.Width, windowSize.Height);
            var secondRectangleTest = new System.Drawing.Rectangle(newWindowRect.X, newWindowRect.Y, newWindowRect.Width, newWindowRect.Height);
            var firstRectangleBackup = desktopContainingWindowPoint;
            var firstRectangleTest = firstRectangleBackup;
            // Rectangle is a struct, so Intersect changes only this copy. firstRectangleBackup
            // becomes the visible part of the window.
            firstRectangleBackup.Intersect(secondRectangleTest);
            if (firstRectangleBackup.IsEmpty)
            {
                dialogOrigin.Y = 0;
                dialogOrigin.X = 0;// The window is completely off-screen. Put it in the top-left corner.
            }
            else
            {
                // Vertical correction applies only when more than 1 pixel of the height is cut
                // off. The window is flipped to the other side of the origin by its height plus
                // the 30-pixel gap.
                if (firstRectangleBackup.Height + 1 < windowSize.Height) // We need a one pixel adjustment due to int casting
                {
                    if (useOriginAsLowerLeft)
                    {
                        if (secondRectangleTest.Top < desktopContainingWindowPoint.Top + 1)
                            dialogOrigin.Offset(0, secondRectangleTest.Height + 30);
                    }
                    else if (secondRectangleTest.Top + secondRectangleTest.Height > desktopContainingWindowPoint.Bottom + 1)
                    {
                        dialogOrigin.Offset(0, -(secondRectangleTest.Height + 30));
                    }
                }

                // The horizontal shift equals the hidden width, moving the window left or right
                // just enough to bring it fully into view.
                if (firstRectangleBackup.Width + 1 < windowSize.Width)  // We need a one pixel adjustment due to int casting
                {
                    if (secondRectangleTest.Left + secondRectangleTest.Width > desktopContainingWindowPoint.Right + 1)
                        dialogOrigin.Offset(-(secondRectangleTest.Width - firstRectangleBackup.Width), 0);
                    else
                        dialogOrigin.Offset((secondRectangleTest.Width - firstRectangleBackup.Width), 0);
                }
            }
            // This converts from device pixels back to the units the caller positions windows in.
            dialogOrigin = ScreenExtensions.ScaleUsingDpi(dialogOrigin, dpiX, dpiY);
            return dialogOrigin;
        }

        public static void SelectAllEnabledListItems(ListBox listbox, bool selectItems)
        {
            if (selectItems)
            {
                foreach (var item in listbox.Items)
                {
                    // ContainerFromItem returns null for items that are virtualized or not
                    // generated yet, and those items are skipped.
                    var listBoxItem = (ListBoxItem)listbox.ItemContainerGenerator.ContainerFromItem(item);
                    if (listBoxItem != null && listBoxItem.IsEnabled)
                        listBoxItem.IsSelected = true;
                }
            }
            else
            {
                // Clearing deselects every item, including disabled ones.
                listbox.SelectedItems.Clear();
            }
        }

        public static bool RunningInVisualStudio()
        {
            // This is true when any debugger is attached, not only Visual Studio.
            return Debugger.IsAttached;
        }
    }

    #endregion

    public class WordDataEventArgs : EventArgs
    {
        #region Properties

        public int WordFormIndex { get; private set; }

        #endregion

        #region Constructor

        public WordDataEventArgs(int wordFormIndex)
        {
            WordFormIndex = wordFormIndex;
        }

        #endregion
    }
}
