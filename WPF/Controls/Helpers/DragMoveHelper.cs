/*
 * Drags a FrameworkElement with the left mouse button by changing its Canvas.Left and Canvas.Top.
 * Setting the attached IsDragMoveEnabled to true creates a helper for the element and keeps it in
 * a weak table; setting it false disposes that helper. A press records the start point and
 * position and subscribes to MouseMove and MouseUp. Each move adds the mouse travel to the start
 * position, clamps it to the virtual bounds unless drag-out is allowed, and raises events until
 * release unsubscribes. ViewBoxDragMoveHelper drags only while Control is held and lets the
 * element leave the parent by up to its own size.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Controls;

namespace WPF.Controls.Helpers
{
    public class DragMoveHelper:DependencyObject,IDisposable
    {
        /// <summary>
        /// 是否允许拖动
        /// </summary>
        public static DependencyProperty IsDragMoveEnabledProperty =
            DependencyProperty.RegisterAttached("IsDragMoveEnabled",
            typeof(bool),
            typeof(DragMoveHelper),
            new PropertyMetadata(false, new PropertyChangedCallback(OnIsDragMoveEnabledPropertyChanged)));
        /// <summary>
        /// 是否允许X轴拖动
        /// </summary>
        public static DependencyProperty IsDragMoveXEnabledProperty =
            DependencyProperty.RegisterAttached("IsDragMoveXEnabled",
            typeof(bool),
            typeof(DragMoveHelper),
            new PropertyMetadata(true));
        /// <summary>
        /// 是否允许Y轴拖动
        /// </summary>
        public static DependencyProperty IsDragMoveYEnabledProperty =
            DependencyProperty.RegisterAttached("IsDragMoveYEnabled",
            typeof(bool),
            typeof(DragMoveHelper),
            new PropertyMetadata(true));

        /// <summary>
        /// 是否允许拖出父容器
        /// </summary>
        public static DependencyProperty IsDragOutOfParentEnabledProperty=
            DependencyProperty.RegisterAttached("IsDragOutOfParentEnabled",
            typeof(bool),
            typeof(DragMoveHelper),
            new PropertyMetadata(false));
        /// <summary>
        /// Keyed by element so turning IsDragMoveEnabled off can find and dispose the helper it
        /// created. The keys are weak, so an element that is dropped with drag-move still on is
        /// collected together with its helper.
        /// </summary>
        private static ConditionalWeakTable<object, DragMoveHelper> _cache = new ConditionalWeakTable<object, DragMoveHelper>();
        /// <summary>
        /// Subscribes to MouseLeftButtonDown at once, so the element can be dragged as soon as the
        /// helper exists; Dispose is the only place that removes this handler.
        /// </summary>
        public DragMoveHelper(FrameworkElement element)
        {
            this.Element = element;
            element.MouseLeftButtonDown += Element_MouseLeftButtonDown;
        }
        /// <summary>
        /// 绑定元素
        /// </summary>
        public FrameworkElement Element { get; private set; }
        /// <summary>
        /// The setters use SetCurrentValue, which leaves any binding on the attached property in
        /// place.
        /// </summary>
        public static void SetIsDragMoveXEnabled(FrameworkElement element, bool value) {
            element.SetCurrentValue(IsDragMoveXEnabledProperty, value); 
        }
        public static bool GetIsDragMoveXEnabled(FrameworkElement element)
        {
            return (bool)element.GetValue(IsDragMoveXEnabledProperty);
        }
        public static void SetIsDragMoveYEnabled(FrameworkElement element, bool value) {  element.SetCurrentValue(IsDragMoveYEnabledProperty, value); }
        public static bool GetIsDragMoveYEnabled(FrameworkElement element)
        {
            return (bool)element.GetValue(IsDragMoveYEnabledProperty);
        }
        public static void SetIsDragOutOfParentEnabled(FrameworkElement element, bool value) {  
            element.SetCurrentValue(IsDragOutOfParentEnabledProperty, value);
        }
        public static bool GetIsDragOutOfParentEnabled(FrameworkElement element)
        {
            return (bool)element.GetValue(IsDragOutOfParentEnabledProperty);
        }
        /// <summary>
        /// True creates a helper and stores it under the element, removing any earlier entry first,
        /// because ConditionalWeakTable.Add throws when the key is already present. False disposes
        /// the stored helper and drops its entry.
        /// </summary>
        private static void OnIsDragMoveEnabledPropertyChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement uiElement = sender as FrameworkElement;
            bool value = (bool)args.NewValue;
            if (value)
            {
                DragMoveHelper helper = new DragMoveHelper(uiElement);
                _cache.Remove(uiElement);
                _cache.Add(uiElement, helper);
            }
            else
            {
                DragMoveHelper helper;
                if (_cache.TryGetValue(uiElement, out helper))
                {
                    helper.Dispose(); 
                    _cache.Remove(uiElement);
                }
            }
        }


        public static void SetIsDragMoveEnabled(FrameworkElement element, bool value)
        {
            element.SetCurrentValue(IsDragMoveEnabledProperty , value);
        }
        public static bool GetIsDragMoveEnabled(FrameworkElement element)
        {
            return (bool)element.GetValue(IsDragMoveEnabledProperty);
        }



        private void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StartDragMove();
        }

        private Point _dragStartPoint;
        private double _startLeft;
        private double _startTop;
        /// <summary>
        /// 开始拖拽移动
        /// </summary>
        public virtual  void StartDragMove()
        {
            // The start point is taken in the parent's coordinates, the same space MouseMove uses,
            // so moving the element does not shift the reference point.
            _dragStartPoint = Mouse.GetPosition(this.Element.Parent as UIElement);
            _startLeft = Canvas.GetLeft(Element);
            // An element with no Canvas.Left set reports NaN, and treating it as 0 keeps the
            // offset arithmetic finite.
            if (double.IsNaN(_startLeft))
            {
                _startLeft = 0;
            }
            _startTop = Canvas.GetTop(Element);
            if (double.IsNaN(_startTop))
            {
                _startTop = 0;
            }

            // Capture is taken only when dragging is allowed, but the move and up handlers are
            // subscribed either way, and MouseMove checks CanDragMove again on every move.
            if (CanDragMove())
            {
                Element.CaptureMouse();
            }

            // Unsubscribing first means repeated presses never stack duplicate handlers.
            Element.MouseMove -= Element_MouseMove;
            Element.MouseMove += Element_MouseMove;


            Element.MouseUp -= Element_MouseUp;
            Element.MouseUp += Element_MouseUp;

        }
        private bool _isDragMoving;

        private void Element_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OnMouseUp();
        }

        public bool IsDragMoving
        {
            get { return _isDragMoving; }
            set
            {
                // Events fire only on a real change. DragMoveStart is raised on the first move
                // that positions the element, not on the press, and DragMoveEnd on release; a
                // press and release without movement raises neither.
                if (_isDragMoving != value)
                {
                    _isDragMoving = value;
                    if (_isDragMoving)
                    {
                        if (DragMoveStart != null)
                        {

                            DragMoveStart(this, new EventArgs());
                        }
                    }
                    else
                    {
                        if (DragMoveEnd != null)
                        {
                            DragMoveEnd(this, new EventArgs());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 拖动开始事件
        /// </summary>
        public event EventHandler DragMoveStart;
        /// <summary>
        /// 拖动结束
        /// </summary>
        public event EventHandler DragMoveEnd;
        private void OnMouseUp()
        {
            // Ends the drag from either the MouseUp event or a MouseMove that finds the left
            // button already released, e.g. when it was let go where the element received no
            // MouseUp.
            IsDragMoving = false;
            this.Element.ReleaseMouseCapture();
            Element.MouseUp -= Element_MouseUp;
            Element.MouseMove -= Element_MouseMove;
        }

        /// <summary>
        /// 是否可以拖动
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanDragMove()
        {
            // The base helper always allows dragging; subclasses override this to add conditions.
            return true;
        }
        /// <summary>
        /// 位置改变
        /// </summary>
        public event EventHandler PositionChanged;
        private void Element_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                // Checked on every move. With ViewBoxDragMoveHelper, letting go of Control
                // mid-drag stops the element and frees the mouse, while the handlers stay
                // subscribed until the button comes up.
                if (!this.CanDragMove())
                {
                    this.Element.ReleaseMouseCapture();
                    return;
                }

                // Takes capture if it was not taken at press time, e.g. when Control was pressed
                // only after the button went down.
                if (!Element.IsMouseCaptured)
                {
                    Element.CaptureMouse();
                }


                FrameworkElement parent = this.Element.Parent as FrameworkElement;
                Point pos = e.GetPosition(parent);


                // Example: start point (100, 50) and start position (20, 30), with the mouse now
                // at (160, 40), give a vector of (60, -10) and a new position of (80, 20) before
                // clamping.
                Vector vector = pos - _dragStartPoint;
                double newLeft = this._startLeft + vector.X;
                double newTop = this._startTop + vector.Y;


                // By default the element stays fully inside the parent: with a 500-wide parent and
                // a 100-wide element, Left is clamped to 0 through 400. If the element is wider
                // than the parent, the maximum is negative and, being applied last, wins.
                if (!GetIsDragOutOfParentEnabled(this.Element))
                {
                    double minLeft = GetMinLeft();
                    double minTop = GetMinTop();
                    if (newLeft < minLeft)
                    {
                        newLeft = minLeft;
                    }
                    if (newTop < minTop)
                    {
                        newTop = minTop;
                    }

                    double maxLeft = GetMaxLeft();
                    double maxTop = GetMaxTop();

                    if (newLeft >
                       maxLeft)
                    {
                        newLeft = maxLeft;
                    }
                    if (newTop >
                        maxTop)
                    {
                        newTop = maxTop;
                    }
                }


                // dragMoved is true whenever either axis is enabled, even when the clamped value
                // equals the current one, so the events still fire in that case.
                bool dragMoved = false;
                if (GetIsDragMoveXEnabled(this.Element))
                {
                    Element.SetCurrentValue(Canvas.LeftProperty, newLeft);
                    dragMoved = true;
                }
                if (GetIsDragMoveYEnabled(this.Element))
                {
                    Element.SetCurrentValue(Canvas.TopProperty, newTop);
                    dragMoved = true;
                }
                if (dragMoved)
                {
                    IsDragMoving = true;
                    // An element implementing IDragMoveTarget is told of each move after its
                    // position has been set.
                    if (this.Element is IDragMoveTarget)
                    {
                        IDragMoveTarget target = this.Element as IDragMoveTarget;
                        target.OnDragMove();
                    }

                    if (this.PositionChanged != null)
                    {
                        this.PositionChanged(this, new EventArgs());
                    }
                }
            }
            else
            {
                OnMouseUp();
            }
        }


        /// <summary>
        /// The bounds are read on every move, so a change in the parent's size takes effect during
        /// a drag; subclasses override them to change the allowed area.
        /// </summary>
        protected virtual double GetMinLeft()
        {
            return 0;
        }
        protected virtual double GetMaxLeft()
        {
            FrameworkElement parent = this.Element.Parent as FrameworkElement;
            return parent.ActualWidth - this.Element.ActualWidth;
        }
        protected virtual double GetMinTop()
        {
            return 0;
        }
        protected virtual double GetMaxTop()
        {
            FrameworkElement parent = this.Element.Parent as FrameworkElement;
            return parent.ActualHeight - this.Element.ActualHeight;
        }



        #region IDisposable UIElement
        /// <summary>
        /// Detaches all three handlers so the element no longer refers to this helper, then clears
        /// Element.
        /// </summary>
        public void Dispose()
        {
            Element.MouseLeftButtonDown -= Element_MouseLeftButtonDown;
            Element.MouseMove -= Element_MouseMove;
            Element.MouseUp -= Element_MouseUp;
            Element = null;
        }
        #endregion
    }


    /// <summary>
    /// 用于ViewBox的拖动，只有在按下Control键的时候可以
    /// </summary>
    class ViewBoxDragMoveHelper : DragMoveHelper
    {
        public ViewBoxDragMoveHelper(FrameworkElement element)
            : base(element)
        { 

        }

        /// <summary>
        /// Requires Control in addition to the base rule, matching the Control-gated wheel zoom in
        /// CustomViewBox.
        /// </summary>
        protected override bool CanDragMove()
        {
            return (Keyboard.Modifiers & ModifierKeys.Control) != 0
                && base.CanDragMove();
        }

        /// <summary>
        /// The box may travel until only its edge meets the parent's: e.g. a 300-wide box in an
        /// 800-wide parent gets a Left from -300 to 800.
        /// </summary>
        protected override double GetMinLeft()
        {
            return -this.Element.ActualWidth;
        }
        protected override double GetMaxLeft()
        {
            return (this.Element.Parent as FrameworkElement).ActualWidth;
        }
        protected override double GetMinTop()
        {
            return -this.Element.ActualHeight;
        }
        protected override double GetMaxTop()
        {
            return (this.Element.Parent as FrameworkElement).ActualHeight;
        }
    }
}
