/*
 * A Viewbox placed on a Canvas that sizes itself to the child's explicit Width and Height times
 * Scale times BaseScale, and recomputes whenever either scale or the child's desired size changes.
 * Once loaded, it listens to its parent's SizeChanged and its own DataContextChanged to recentre
 * itself through Canvas.Left and Canvas.Top, and it drops both handlers when unloaded.
 * UpdateScaleOnMouseWheel, given a wheel event with Control held, steps Scale along a fixed ladder
 * while keeping the point under the cursor in place. A left drag with Control held moves the box
 * through a ViewBoxDragMoveHelper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using WPF.Controls.Helpers;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;

namespace WPF.Controls
{
    public class CustomViewBox:Viewbox
    {

        

        /// <summary>
        /// Created in the constructor with this box as its element, so it handles left-button
        /// presses on the box from the start; StartDragMove also forwards to it.
        /// </summary>
        private ViewBoxDragMoveHelper _viewBoxDragMoveHelper;
        /// <summary>
        /// The parent whose SizeChanged is handled, kept so the handler can be removed after the
        /// box has left it.
        /// </summary>
        private FrameworkElement _parent;
        public CustomViewBox()
        {
            // Parent handlers are attached on Loaded rather than here, because Parent is still
            // null while the box is being constructed.
            this.Loaded += CustomViewBox_Loaded;
            this.Unloaded += CustomViewBox_Unloaded;
            _viewBoxDragMoveHelper = new ViewBoxDragMoveHelper(this);
        }

        void CustomViewBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the child's DataContext and running a layout pass before restoring the new
            // one puts the child through an empty state first; its size is then reapplied and the
            // box recentred.
            FrameworkElement child = this.Child as FrameworkElement;
            child.DataContext = null;
            this.Child.UpdateLayout();
            child.DataContext = this.DataContext;
            this.Child.UpdateLayout();
            OnChildDesiredSizeChanged(this.Child);//调用这个强制更新大小

            this.UpdateLayout();
            Utils.UIAction.DelayRun(MoveToParentCenter, 10);
        }


        void CustomViewBox_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement parent = this.Parent as FrameworkElement;
            // Removing before adding means a box that is loaded again after Unloaded never
            // attaches the handler twice.
            parent.SizeChanged -= Parent_SizeChanged;
            parent.SizeChanged += Parent_SizeChanged;
            this._parent = parent;

            MoveToParentCenter(); 
            this.DataContextChanged -= CustomViewBox_DataContextChanged;
            this.DataContextChanged += CustomViewBox_DataContextChanged;

        }

        /// <summary>
        /// Removed from its parent, the box stops following it, so the old parent neither keeps it
        /// alive nor centres it; Loaded attaches both handlers again.
        /// </summary>
        void CustomViewBox_Unloaded(object sender, RoutedEventArgs e)
        {
            this._parent.SizeChanged -= Parent_SizeChanged;
            this.DataContextChanged -= CustomViewBox_DataContextChanged;
        }

        private void Parent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MoveToParentCenter();
        }
        public void MoveToParentCenter()
        {
            FrameworkElement parent = this.Parent as FrameworkElement;
            // Centring uses Width and Height, the values set by UpdateSize: e.g. a 1000 by 600
            // parent and a 400 by 200 box give Left 300 and Top 200.
            double left = (parent.ActualWidth - this.Width) / 2;
            double top = (parent.ActualHeight - this.Height) / 2;

            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
        }
        /// <summary>
        /// The zoom level stepped by the mouse wheel; any change resizes the box through
        /// OnScaleChanged.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(CustomViewBox),
            new PropertyMetadata(1d, new PropertyChangedCallback(OnScaleChanged)));

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            // SetCurrentValue changes the value without removing a binding or style setter on the
            // property.
            set { this.SetCurrentValue(ScaleProperty, value); }
        }

        /// <summary>
        /// Multiplies Scale to give ActualScale, so the wheel steps apply on top of a base zoom; it
        /// shares the same resize callback.
        /// </summary>
        public static readonly DependencyProperty BaseScaleProperty =
            DependencyProperty.Register("BaseScale", typeof(double), typeof(CustomViewBox),
            new PropertyMetadata(1d, new PropertyChangedCallback(OnScaleChanged)));

        public double BaseScale
        {
            get { return (double)GetValue(BaseScaleProperty); }
            set { this.SetCurrentValue(BaseScaleProperty, value); }
        }
        private static void OnScaleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            CustomViewBox box = sender as CustomViewBox;
            box.UpdateSize();
        }

        /// <summary>
        /// The zoom ladder, in ascending order from 1/16 to 24 with 1 at index 8; the search in
        /// UpdateScaleOnMouseWheel relies on this order.
        /// </summary>
        private static List<double> _scales = new List<double>() { 1 / 16.0, 1 / 12.0, 1 / 8.0, 1 / 6.0, 1 / 4.0, 1 / 3.0, 1 / 2.0, 1 / 1.5,1, 1.5, 2, 3, 4, 6, 8, 12, 16, 24 };
        public double ActualScale
        {
            get
            {
                // Only the box's own size is scaled, and the Viewbox then scales the child to fit
                // it: e.g. a child of 200 by 100 with Scale 2 and BaseScale 1.5 gives a 600 by 300
                // box.
                return this.Scale * this.BaseScale;
            }
        }
        private void UpdateSize()
        {
            if (this.Child != null && this.Child is FrameworkElement)
            {
                FrameworkElement child = this.Child as FrameworkElement;
                // A child without explicit Width and Height gives no base size, so the box keeps
                // whatever size it has.
                if (double.IsNaN(child.Width) || double.IsNaN(child.Height))
                {
                    return;
                }
                this.Width = child.Width * this.ActualScale;
                this.Height = child.Height * this.ActualScale;
            }
        }
        /// <summary>
        /// Any change in the child's measured size reapplies the scaled size, using the same
        /// calculation as UpdateSize on the child passed in.
        /// </summary>
        protected override void OnChildDesiredSizeChanged(UIElement child)
        {
            base.OnChildDesiredSizeChanged(child);

            if (child != null && child is FrameworkElement)
            {
                FrameworkElement childElement = child as FrameworkElement;
                if (double.IsNaN(childElement.Width) || double.IsNaN(childElement.Height))
                {
                    return;
                }
                this.Width = childElement.Width * this.ActualScale;
                this.Height = childElement.Height * this.ActualScale;
            }
        }

        public static List<double> DefalutScaleList {
            // Returns a copy, so callers cannot alter the shared ladder the wheel uses.
            get { return new List<double>(_scales); }
        }


        public void StartDragMove()
        {
            this._viewBoxDragMoveHelper.StartDragMove();
        }
        /// <summary>
        /// Walks up through logical parents and returns the nearest CustomViewBox ancestor, or null
        /// if there is none. The element itself is not tested, and the walk stops at a parent that
        /// is not a FrameworkElement.
        /// </summary>
        public static CustomViewBox FindViewBox(FrameworkElement element)
        {
            while (element != null)
            {
                if (element.Parent != null && element.Parent is CustomViewBox)
                {
                    return element.Parent as CustomViewBox;
                }
                element = element.Parent as FrameworkElement;
            }
            return null;
        }
        public void UpdateScaleOnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)//ctrl按下
            {
                double oldScale = this.Scale;
                double oldWidth = this.Width;
                double oldHeight = this.Height;
                // boxPoint is relative to the box and parentPoint to its parent; both are taken
                // before the size changes.
                Point boxPoint = e.GetPosition(this);//鼠标在VIEWBOX的控件坐标
                Point parentPoint = e.GetPosition(this.Parent as IInputElement);
                // Finds the step at or just below the current Scale; a Scale below every step
                // leaves index -1, and one above every step leaves the last index.
                int index = 0;
                for (int i = 0; i < _scales.Count; i++)
                {
                    if (_scales[i] == oldScale)
                    {
                        index = i;
                        break;
                    }
                    else if (_scales[i] > oldScale)
                    {
                        index = i - 1;
                        break;
                    }
                    else
                    {
                        index = i;
                        continue;
                    }
                }


                // e.g. Scale 0.3 stops the search at index 4 (1/4) because 1/3 is larger; wheel up
                // then gives 1/3, and wheel down gives 1/6.
                if (e.Delta > 0)//Scale++
                {
                    index++;

                }
                else//Scale--
                {
                    index--;
                }

                // The clamps keep the index inside the ladder: at 1/16, wheel down leaves Scale
                // unchanged, and at 24, wheel up does the same.
                if (index < 0)
                {
                    index = 0;
                }

                if (index > _scales.Count - 1)
                {
                    index = _scales.Count - 1;
                }

                // Setting Scale runs OnScaleChanged synchronously, so Width and Height already
                // hold the new size when they are read below.
                this.Scale = _scales[index];

                double newScale = this.Scale;

                // Repositioning is skipped when the step was clamped back to the same value, or
                // when the cursor lay outside the old box.
                if (oldScale != newScale)
                {
                    Rect rect = new Rect(0, 0, oldWidth, oldHeight);
                    // Keeps the point under the cursor fixed: e.g. cursor at 25% of a 400-wide
                    // box, new width 800, point lands at 200, so Left = parentPoint.X - 200.
                    if (rect.Contains(boxPoint))
                    {
                        double rateX = boxPoint.X / oldWidth;
                        double rateY = boxPoint.Y / oldHeight;

                        double posX = this.Width * rateX;
                        double posY = this.Height * rateY;

                        double left = parentPoint.X - posX;
                        double top = parentPoint.Y - posY;

                        Canvas.SetLeft(this, left);
                        Canvas.SetTop(this, top);
                    }
                }
            }
        }
    }
}
