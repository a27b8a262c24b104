/*
 * Maps scroll offsets onto the Canvas position of a content element inside a panel, treating the
 * scrollable area as a virtual rectangle that extends beyond the panel on both sides. The two
 * rectangle properties are derived from the actual sizes of the panel and content and from the
 * content's Canvas.Left and Top. The two setters convert an offset into a new Canvas.Left or
 * Canvas.Top for the content.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPF.Controls
{
    /// <summary>
    /// 虚拟滚动页面系统
    /// </summary>
    public class VirtualScrollViewBox
    {
        /// <summary>
        /// 初始化一个VirtualScrollViewBox
        /// </summary>
        /// <param name="panel">滚动条的视口容器</param>
        /// <param name="content">视口容器下的可滚动内容</param>
        public VirtualScrollViewBox(FrameworkElement panel, FrameworkElement content)
        {
            this.Panel = panel;
            this.Content = content;
        }

        public FrameworkElement Panel { get;private set; }
        public FrameworkElement Content { get; private set; }
        /// <summary>
        /// 当前视口矩形
        /// </summary>
        public Rect ViewprotRect
        {
            get
            {
                // Built from how far the content's Left and Top lie from the panel's right and
                // bottom edges, with the panel's size as the rectangle's size.
                double left = Canvas.GetLeft(Content);
                double right =Panel.ActualWidth;
                double width = right - left;
                double top =Canvas.GetTop(Content);
                double bottom =Panel.ActualHeight;
                double height = bottom - top; 
                return new Rect(width, height,Panel.ActualWidth,Panel.ActualHeight);
            }
        }
        /// <summary>
        /// 虚拟视野矩形
        /// </summary>
        public Rect VirtualViewRect
        {
            get
            {
                double contentWidth = Content.ActualWidth;
                // The virtual area is the panel plus, on each side, half the panel's spare room
                // plus the full content size, so its width simplifies to twice the panel plus the
                // content: e.g. panel 800 and content 200 give left -500, right 1300, width 1800.
                double left = -((Panel.ActualWidth - contentWidth) / 2 + contentWidth);
                 
                double right =Panel.ActualWidth + (Panel.ActualWidth- contentWidth) / 2 + contentWidth ;

                double contentHeight = Content.ActualHeight;

                double top = -((Panel.ActualHeight - contentHeight) / 2 + contentHeight);
                double bottom =Panel.ActualHeight + (Panel.ActualHeight- contentHeight) / 2 + contentHeight;
                return new Rect(0, 0, right - left, bottom - top);
            }
        }
        /// <summary>
        /// 设置横向滚动Content的位置Left
        /// </summary>
        /// <param name="offset">Panel所显示的ContentCanvas的横向起始点</param>
        public void SetHorizontalOffset(double offset)
        {
            Rect virtualViewRect = this.VirtualViewRect;
          
            // The offset is scaled from panel units to virtual units, then measured back from the
            // panel's right edge: with width 1800 and panel 800, offset 400 gives 900, so Left =
            // 800 - 900 = -100.
            double contentCanvasLeft = virtualViewRect.Width * offset / Panel.ActualWidth; 
            double right = Panel.ActualWidth;
            double contentLeft = right - contentCanvasLeft;
            Canvas.SetLeft(Content, contentLeft);
        }
        /// <summary>
        /// 设置纵向滚动Content的位置Top
        /// </summary>
        /// <param name="offset">Panel所显示的ContentCanvas的纵向起始点</param>
        public void SetVerticalOffset(double offset)
        {
            Rect virtualViewRect = this.VirtualViewRect;

            // Same scaling as the horizontal case, using the virtual height and measuring back
            // from the panel's bottom edge.
            double contentCanvasTop = virtualViewRect.Height * offset / Panel.ActualHeight;
            double bottom = Panel.ActualHeight;
            double contentTop = bottom - contentCanvasTop;
            Canvas.SetTop(Content, contentTop);
        }
    }
}
