/*
 * Lets the user drag an element around a Canvas with the left mouse button. A press subscribes
 * move and button-up handlers on the base element, records the mouse position and the target's
 * Canvas.Left/Top, and captures the mouse. Each move places the target at its start position plus
 * the total mouse offset, and the button-up releases the capture and unsubscribes. A separate
 * MouseUp handler classifies a hit against the item's rectangle and picks a cursor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;


namespace Fenvonix.BaseClasses
{
    public class DragOnCanvasBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// BaseElement is the element in whose coordinates the mouse is measured and which receives
        /// the move and button-up events; when it is null, the associated element is used. Target
        /// is the element that moves, again defaulting to the associated element.
        /// </summary>
        public static readonly DependencyProperty BaseElementProperty =
            DependencyProperty.Register("BaseElement", typeof(FrameworkElement), typeof(DragOnCanvasBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register ("Target", typeof(FrameworkElement), typeof(DragOnCanvasBehavior), new PropertyMetadata(null));

        public FrameworkElement BaseElement { get => (FrameworkElement)GetValue(BaseElementProperty); set => SetValue(BaseElementProperty, value); }
        public FrameworkElement Target { get => (FrameworkElement)GetValue(TargetProperty); set => SetValue(TargetProperty, value); }

        /// <summary>
        /// Drag state shared by the handlers. It is set on the press and read on every move;
        /// _lastMoveVec holds the total offset already applied to the children.
        /// </summary>
        private Point _initMousePosition;
        private Point _initItemPosition;
        private Vector _lastMoveVec;
        private bool _onDrag;

        enum HitType
        {
            None,
            Body,
            UpperLeft,
            UpperRight,
            LowerRight,
            LowerLeft,
            Left,
            Right,
            Top,
            Bottom,
        }

        private HitType hitType = HitType.None;

        /// <summary>
        /// Holds the cursor chosen by SetMouseCursor. OnAttached and OnDetaching assign it to the
        /// associated element; before any choice is made it is null, which leaves the inherited
        /// cursor in place.
        /// </summary>
        Cursor Cursor;

        protected override void OnAttached()
        {
            AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
            AssociatedObject.MouseUp += OnMouseDown;
            AssociatedObject.Cursor = Cursor;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            AssociatedObject.MouseUp -= OnMouseDown;
            AssociatedObject.Cursor = Cursor;
            base.OnDetaching();
        }

        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag keeps a second press before the button-up from subscribing the move and up
            // handlers twice.
            if (!_onDrag)
            {
                FrameworkElement baseObj = BaseElement ?? AssociatedObject;

                baseObj.MouseMove += OnMouseMove;
                baseObj.MouseLeftButtonUp += OnMouseLeftButtonUp;

                FrameworkElement targetObj = Target ?? AssociatedObject;

                _onDrag = true;
                _initMousePosition = e.GetPosition(baseObj);
                _lastMoveVec = new Vector();

                // _initItemPosition를 항상 최신 화하기 위해 AssociatedObject의 위치를 항상 체크
                double itemX = Canvas.GetLeft(targetObj);
                double itemY = Canvas.GetTop(targetObj);

                itemX = double.IsNaN(itemX) ? 0 : itemX;
                itemY = double.IsNaN(itemY) ? 0 : itemY;

                _initItemPosition = new Point(itemX, itemY);

                // Capture keeps move and up events arriving at the base element even after the
                // pointer leaves it, so the drag still ends.
                baseObj.CaptureMouse();
            }
        }

        void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _onDrag)
            {
                FrameworkElement baseObj = BaseElement ?? AssociatedObject;
                FrameworkElement targetObj = Target ?? AssociatedObject;

                // Target must be a TreeViewItem whose Header is a CanvasTreeDataObject. Otherwise
                // _dataObjet is null and only the element is moved.
                CanvasTreeDataObject _dataObjet = ((targetObj as TreeViewItem)?.Header as CanvasTreeDataObject);
                // The offset is measured from the press, not from the previous move. A press at
                // (100,100) on an item at (20,30), with the pointer now at (115,95), gives moveVec
                // (15,-5) and places the item at (35,25).
                Vector moveVec = e.GetPosition(baseObj) - _initMousePosition;

                Canvas.SetLeft(targetObj, _initItemPosition.X + moveVec.X);
                Canvas.SetTop(targetObj, _initItemPosition.Y + moveVec.Y);

                if (_dataObjet == null) return;

                _dataObjet.iCLeft = Canvas.GetLeft(targetObj);
                _dataObjet.iCTop = Canvas.GetTop(targetObj);

                if(_dataObjet.Children.Count > 0)
                {
                    // Children receive only the step since the previous move, because their values
                    // are shifted in place. If the last total offset was (10,-2) and it is now
                    // (15,-5), each descendant moves by (5,-3).
                    SetChildren(_dataObjet, moveVec.X - _lastMoveVec.X, moveVec.Y - _lastMoveVec.Y);
                }
                _lastMoveVec = moveVec;
            }
        }

        /// <summary>
        /// Recurses through every descendant, adding the same step to iCLeft and iCTop. Only the
        /// data values change; no element positions are set here.
        /// </summary>
        private void SetChildren(CanvasTreeDataObject _tvObjet, double _X, double _Y)
        {
            foreach(CanvasTreeDataObject _chObjet in _tvObjet._children)
            {
                _chObjet.iCLeft = _chObjet.iCLeft + _X;
                _chObjet.iCTop  = _chObjet.iCTop  + _Y;

                if(_chObjet.Children.Count > 0)
                {
                    SetChildren(_chObjet, _X, _Y);
                }
            }
        }

        void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the flag lets the next press start a new drag. BaseElement is read again so
            // the handlers come off the element they were added to.
            _onDrag = false;

            var baseObj = BaseElement ?? AssociatedObject;

            // 기본개체에서 이벤트를 제거하고 예약 된 마우스를 해제
            baseObj.ReleaseMouseCapture();
            baseObj.MouseMove -= OnMouseMove;
            baseObj.MouseLeftButtonUp -= OnMouseLeftButtonUp;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            FindHit();
            SetMouseCursor();

            if (hitType == HitType.None)
            {
                return;
            }
        }

        private void FindHit()
        {
            hitType = HitType.None;

            hitType = GetHitType();

            switch (hitType)
            {
                case HitType.None:
                    return;
            }
        }

        /// <summary>
        /// Tests the recorded item position against the rectangle from SetLRTB. Outside the
        /// rectangle gives None. Within 10 units of the left or right edge gives a corner when it
        /// is also within 10 of the top or bottom, and that side otherwise. Then come the top and
        /// bottom bands, and anything else is Body.
        /// </summary>
        private HitType GetHitType()
        {
            double left, right, top, bottom;

            SetLRTB(out left, out right, out top, out bottom);

            // 전체 개체 영역 밖에 있는 클릭일 경우
            if (_initItemPosition.X < left)
                return HitType.None;
            if (_initItemPosition.X > right)
                return HitType.None;
            if (_initItemPosition.Y < top)
                return HitType.None;
            if (_initItemPosition.Y > bottom)
                return HitType.None;

            if (_initItemPosition.X - left < 10)
            {
                // Left side.
                if (_initItemPosition.Y - top < 10)
                    return HitType.UpperLeft;
                if (bottom - _initItemPosition.Y < 10)
                    return HitType.LowerLeft;
                return HitType.Left;
            }

            if (right - _initItemPosition.X < 10)
            {
                // Right side.
                if (_initItemPosition.Y - top < 10)
                    return HitType.UpperRight;
                if (bottom - _initItemPosition.Y < 10)
                    return HitType.LowerRight;
                return HitType.Right;
            }

            if (_initItemPosition.Y - top < 10) return HitType.Top;
            if (bottom - _initItemPosition.Y < 10) return HitType.Bottom;

            return HitType.Body;
        }

        /// <summary>
        /// Maps each hit type to a move or resize cursor and stores the result in the Cursor field
        /// only.
        /// </summary>
        private void SetMouseCursor()
        {
            // See what cursor we should display.
            Cursor desired_cursor = Cursors.Arrow;
            switch (hitType)
            {
                case HitType.None:
                    desired_cursor = Cursors.Arrow;
                    break;
                case HitType.Body:
                    desired_cursor = Cursors.ScrollAll;
                    break;
                case HitType.UpperLeft:
                case HitType.LowerRight:
                    desired_cursor = Cursors.SizeNWSE;
                    break;
                case HitType.UpperRight:
                case HitType.LowerLeft:
                    desired_cursor = Cursors.SizeNESW;
                    break;
                case HitType.Top:
                case HitType.Bottom:
                    desired_cursor = Cursors.SizeNS;
                    break;
                case HitType.Left:
                case HitType.Right:
                    desired_cursor = Cursors.SizeWE;
                    break;
            }

            // Display the desired cursor.
            if (Cursor != desired_cursor) Cursor = desired_cursor;
        }

        /// <summary>
        /// The rectangle starts at the recorded item position and takes its size from the base
        /// element's rendered ActualWidth and ActualHeight.
        /// </summary>
        private void SetLRTB(out double left, out double right, out double top, out double bottom)
        {
            FrameworkElement baseObj = BaseElement ?? AssociatedObject;
            
            left = _initItemPosition.X;
            top = _initItemPosition.Y;
            right = left + baseObj.ActualWidth;
            bottom = top + baseObj.ActualHeight;
        }
    }
}
