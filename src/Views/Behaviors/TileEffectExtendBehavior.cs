/*
 * Gives the attached element a press effect on tap. OnAttached swaps in a new PlaneProjection and
 * a fresh CompositeTransform centred on the element. Each Tap queues a 200 ms storyboard on the
 * dispatcher that shrinks that transform to 0.8 on both axes and then stops, which restores the
 * scale. A second overload tilts a supplied projection according to which third of the element the
 * point falls in, judged by the width and height saved at attach time, so OnAttached must run
 * before either overload.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using System.Windows.Threading;
namespace AppMarket.Views.Behaviors
{
    public class TileEffectExtendBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Same element as AssociatedObject while the behavior is attached; OnDetaching sets it to
        /// null.
        /// </summary>
        FrameworkElement obj = null;
        /// <summary>
        /// Width and Height are read once at attach, so later resizing is not reflected; an element
        /// without explicit sizes yields NaN, which fails every zone comparison.
        /// </summary>
        double objWidth;
        double objHeight;
        /// <summary>
        /// Depth value exposed for XAML, defaulting to -20, the same depth the centre-zone
        /// storyboard animates to.
        /// </summary>
        public static readonly DependencyProperty GlobalOffsetZProperty =
            DependencyProperty.Register("GlobalOffsetZ", typeof(int), typeof(TileEffectExtendBehavior), new PropertyMetadata(-20));

        public int GlobalOffsetZ
        {
            get { return (int)GetValue(GlobalOffsetZProperty); }
            set { SetValue(GlobalOffsetZProperty, value); }
        }

        /// <summary>
        /// Holds the CompositeTransform that OnAttached creates and installs as the element's
        /// RenderTransform; the tap storyboard animates its ScaleX and ScaleY.
        /// </summary>
        public static readonly DependencyProperty TransFormProperty =
            DependencyProperty.Register("TransForm", typeof(CompositeTransform), typeof(TileEffectExtendBehavior), new PropertyMetadata(null));

        public CompositeTransform TransForm
        {
            get { return (CompositeTransform)GetValue(TransFormProperty); }
            set { SetValue(TransFormProperty, value); }
        }

        /// <summary>
        /// Projection dependency property, null by default; OnAttached sets the element's own
        /// Projection directly rather than this one.
        /// </summary>
        public static readonly DependencyProperty ProjectionProperty =
            DependencyProperty.Register("Projection", typeof(Projection), typeof(TileEffectExtendBehavior), new PropertyMetadata(null));

        public Projection Projection
        {
            get { return (Projection)GetValue(ProjectionProperty); }
            set { SetValue(ProjectionProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.obj = this.AssociatedObject;
            // Captured before the transform and projection are replaced, to serve as the reference
            // size for the zone tests.
            objWidth = obj.Width;
            objHeight = obj.Height;
            // Replaces any projection already set on the element.
            obj.Projection = new PlaneProjection();
            TransForm = new CompositeTransform();
            TransForm.CenterX = .5;
            TransForm.CenterY = .5;
            obj.RenderTransform = TransForm;
            // A relative origin of (0.5,0.5) makes the scale shrink toward the element's centre
            // instead of its top-left corner.
            obj.RenderTransformOrigin = new Point(.5, .5);
            // OnDetaching removes this handler, so a detached behavior stops reacting to taps.
            this.AssociatedObject.Tap += AssociatedObject_Tap;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (this.obj != null)
            {
                obj = null;
            }
            // AssociatedObject is still set during OnDetaching, so unsubscribing through it works
            // even though obj has just been cleared.
            this.AssociatedObject.Tap -= AssociatedObject_Tap;
        }

        private void AssociatedObject_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            double x, y;
            // The position is relative to the element, so x runs from 0 to its width and y from 0
            // to its height.
            x= (e.GetPosition(this.AssociatedObject)).X;
            y = e.GetPosition(this.AssociatedObject).Y;
            // Only the two-argument overload runs on tap, giving the scale press rather than the
            // projection tilt.
            PlayTileEffect(x, y);
        }
        
        /// <summary>
        /// 2D,3D投影效果
        /// </summary>
        /// <param name="tile">2D动画对象</param>
        /// <param name="pj">3D动画对象</param>
        /// <param name="x">点击的X位置</param>
        /// <param name="y">点击的Y位置</param>
        private void PlayTileEffect(FrameworkElement tile,Projection pj,  double x, double y)
        {
            // Splits the element into a three-by-three grid using the saved size and animates only
            // for the four corner cells and the centre cell; the four edge-middle cells match no
            // test and nothing plays. For a 300 by 300 tile, a tap at (250, 50) has x above 200
            // and y below 100 and hits the top-right branch, while (150, 50) hits none. The ranges
            // do not overlap, so at most one storyboard starts.
            string targetname=tile.Name;
            Projection target=pj;
            //右上
            if (x > (2 * this.objWidth) / 3 && x <= this.objWidth && y >= 0 && y < this.objHeight / 3)
            {
                // BeginInvoke queues the storyboard on the UI thread, so it starts after the
                // current handler returns rather than inside it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Storyboard sb = new Storyboard();
                    DoubleAnimation da1 = new DoubleAnimation();
                    // No From value is set, so each animation starts from the property's current
                    // value. The tilt signs encode the corner: RotationX is -10 for top cells and
                    // 10 for bottom cells, and RotationY is -10 for right cells and 10 for left
                    // cells.
                    da1.To = -10;
                    da1.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da1, targetname);
                    // Each animation targets the pj object directly; RotationX, RotationY and
                    // GlobalOffsetZ are PlaneProjection properties, so pj needs to be a
                    // PlaneProjection.
                    Storyboard.SetTarget(da1, target);
                    Storyboard.SetTargetProperty(da1, new PropertyPath("RotationX"));
                    sb.Children.Add(da1);
                    DoubleAnimation da2 = new DoubleAnimation();
                    da2.To = -10;
                    da2.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da2, targetname);
                    Storyboard.SetTarget(da2, target);
                    Storyboard.SetTargetProperty(da2, new PropertyPath("RotationY"));
                    sb.Children.Add(da2);
                    DoubleAnimation da3 = new DoubleAnimation();
                    da3.To = -10;
                    da3.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da3, targetname);
                    Storyboard.SetTarget(da3, target);
                    // Every corner pushes the tile back to -10 on the Z axis while it tilts.
                    Storyboard.SetTargetProperty(da3, new PropertyPath("GlobalOffsetZ"));
                    sb.Children.Add(da3);
                    // Stopping on completion removes the animated values, so the tile returns to
                    // its untilted state once the 200 ms animations end.
                    sb.Completed += (s1, e1) =>
                    {
                        (s1 as Storyboard).Stop();
                    };
                    sb.Begin();
                }));
            }
            //右下
            if (x > (2 * this.objWidth) / 3 && x <= this.objWidth && y > (2 * this.objHeight) / 3 && y <= this.objHeight)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Storyboard sb = new Storyboard();
                    DoubleAnimation da1 = new DoubleAnimation();
                    // Bottom-right: RotationX turns positive for the lower row, while RotationY
                    // stays -10 for the right column.
                    da1.To = 10;
                    da1.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da1, targetname);
                    Storyboard.SetTarget(da1, target);
                    Storyboard.SetTargetProperty(da1, new PropertyPath("RotationX"));
                    sb.Children.Add(da1);
                    DoubleAnimation da2 = new DoubleAnimation();
                    da2.To = -10;
                    da2.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da2, targetname);
                    Storyboard.SetTarget(da2, target);
                    Storyboard.SetTargetProperty(da2, new PropertyPath("RotationY"));
                    sb.Children.Add(da2);
                    DoubleAnimation da3 = new DoubleAnimation();
                    da3.To = -10;
                    da3.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da3, targetname);
                    Storyboard.SetTarget(da3, target);
                    Storyboard.SetTargetProperty(da3, new PropertyPath("GlobalOffsetZ"));
                    sb.Children.Add(da3);
                    sb.Completed += (s1, e1) =>
                    {
                        (s1 as Storyboard).Stop();
                    };
                    sb.Begin();
                }));
            }
            //左下
            if (x >= 0 && x < this.objWidth / 3 && y > (2 * this.objHeight) / 3 && y <= this.objHeight)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Storyboard sb = new Storyboard();
                    DoubleAnimation da1 = new DoubleAnimation();
                    // Bottom-left: both rotations are positive, the mirror of the top-right
                    // corner.
                    da1.To = 10;
                    da1.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da1, targetname);
                    Storyboard.SetTarget(da1, target);
                    Storyboard.SetTargetProperty(da1, new PropertyPath("RotationX"));
                    sb.Children.Add(da1);
                    DoubleAnimation da2 = new DoubleAnimation();
                    da2.To = 10;
                    da2.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da2, targetname);
                    Storyboard.SetTarget(da2, target);
                    Storyboard.SetTargetProperty(da2, new PropertyPath("RotationY"));
                    sb.Children.Add(da2);
                    DoubleAnimation da3 = new DoubleAnimation();
                    da3.To = -10;
                    da3.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da3, targetname);
                    Storyboard.SetTarget(da3, target);
                    Storyboard.SetTargetProperty(da3, new PropertyPath("GlobalOffsetZ"));
                    sb.Children.Add(da3);
                    sb.Completed += (s1, e1) =>
                    {
                        (s1 as Storyboard).Stop();
                    };
                    sb.Begin();
                }));
            }
            //左上
            if (x >= 0 && x < this.objWidth/3 && y >= 0 && y < this.objHeight/3)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Storyboard sb = new Storyboard();
                    DoubleAnimation da1 = new DoubleAnimation();
                    // Top-left: RotationX is -10 for the upper row and RotationY is 10 for the
                    // left column.
                    da1.To = -10;
                    da1.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da1, targetname);
                    Storyboard.SetTarget(da1, target);
                    Storyboard.SetTargetProperty(da1, new PropertyPath("RotationX"));
                    sb.Children.Add(da1);
                    DoubleAnimation da2 = new DoubleAnimation();
                    da2.To = 10;
                    da2.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da2, targetname);
                    Storyboard.SetTarget(da2, target);
                    Storyboard.SetTargetProperty(da2, new PropertyPath("RotationY"));
                    sb.Children.Add(da2);
                    DoubleAnimation da3 = new DoubleAnimation();
                    da3.To = -10;
                    da3.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da3, targetname);
                    Storyboard.SetTarget(da3, target);
                    Storyboard.SetTargetProperty(da3, new PropertyPath("GlobalOffsetZ"));
                    sb.Children.Add(da3);
                    sb.Completed += (s1, e1) =>
                    {
                        (s1 as Storyboard).Stop();
                    };
                    sb.Begin();
                }));
            }
            //中间
            if (x >= this.objWidth/3 && x <= (2*this.objWidth)/3 && y >=this.objHeight /3 && y <=(2*this.objHeight)/3)
            {
                // Centre cell: there is no tilt; the tile sinks to -20 on Z, twice the corner
                // depth, and shifts one unit on X and Y. Its bounds are inclusive at the one-third
                // and two-thirds lines, whereas the corner tests exclude them.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Storyboard sb = new Storyboard();
                    DoubleAnimation da1 = new DoubleAnimation();
                    da1.To = -20;
                    da1.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da1, targetname);
                    Storyboard.SetTarget(da1, target);
                    Storyboard.SetTargetProperty(da1, new PropertyPath("GlobalOffsetZ"));
                    sb.Children.Add(da1);
                    DoubleAnimation da2 = new DoubleAnimation();
                    da2.To = 1;
                    da2.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da2, targetname);
                    Storyboard.SetTarget(da2, target);
                    Storyboard.SetTargetProperty(da2, new PropertyPath("GlobalOffsetX"));
                    sb.Children.Add(da2);
                    DoubleAnimation da3 = new DoubleAnimation();
                    da3.To = 1;
                    da3.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    Storyboard.SetTargetName(da3, targetname);
                    Storyboard.SetTarget(da3, target);
                    Storyboard.SetTargetProperty(da3, new PropertyPath("GlobalOffsetY"));
                    sb.Children.Add(da3);
                    sb.Completed += (s1, e1) =>
                    {
                        (s1 as Storyboard).Stop();
                    };
                    sb.Begin();
                }));
            }
        }
        /// <summary>
        /// 2D动画点击效果
        /// </summary>
        private void PlayTileEffect(double x, double y)
        {
            // Animates ScaleX and ScaleY of TransForm from their current values to 0.8 over 200
            // ms, so with the centre origin set in OnAttached the element shrinks to 80% around
            // its middle.
            this.Dispatcher.BeginInvoke(new Action(() =>
               {          
                   Storyboard sb = new Storyboard();
                   DoubleAnimation da1 = new DoubleAnimation();
                   da1.To = 0.8;
                   da1.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                   // SetTarget uses the current TransForm property value, the CompositeTransform
                   // that OnAttached installed as RenderTransform; assigning a different TransForm
                   // later would animate a transform the element does not draw with.
                   Storyboard.SetTarget(da1, this.TransForm);
                   Storyboard.SetTargetProperty(da1, new PropertyPath("ScaleY"));
                   sb.Children.Add(da1);
                   DoubleAnimation da2 = new DoubleAnimation();
                   da2.To = 0.8;
                   da2.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                   Storyboard.SetTarget(da2, this.TransForm);
                   Storyboard.SetTargetProperty(da2, new PropertyPath("ScaleX"));
                   sb.Children.Add(da2);
                   // Stopping on completion drops the 0.8 scale, so the element springs back to
                   // full size right after the 200 ms shrink.
                   sb.Completed += (s1, e1) =>
                   {
                       (s1 as Storyboard).Stop();
                   };
                   sb.Begin();
               }));
            
        }
    }
}
