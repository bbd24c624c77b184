/*
 * Finds and caches the ScrollViewer in this viewer's visual tree and reports whether it is
 * scrolled to the end.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.iLogic.UI.Logger
{
    public class FlowDocumentScrollViewerEnhanced : FlowDocumentScrollViewer
    {
        private ScrollViewer? _scrollViewer;

        public ScrollViewer? ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    // Follows only the first child at each level; if that chain ends before a
                    // ScrollViewer, null is returned and nothing is cached, so the next read
                    // searches again.
                    DependencyObject child = this;
                    do
                    {
                        if (VisualTreeHelper.GetChildrenCount(child) > 0)
                            child = VisualTreeHelper.GetChild(child, 0);
                        else
                            return null;
                    } while (!(child is ScrollViewer));
                    _scrollViewer = (ScrollViewer)child;
                }
                return _scrollViewer;
            }
        }

        /// <summary>
        /// Allows one pixel of slack: with ScrollableHeight 500, an offset of 499.5 counts as the
        /// bottom.
        /// </summary>
        public bool ScrollViewerIsAtBottom => ScrollViewer != null && ScrollViewer.VerticalOffset >= ScrollViewer.ScrollableHeight - 1;
    }
}
