/*
 * Trigger action that pops the attached TextBlock into view. When it is invoked while TBVisibility
 * is Visible, it fixes the block at 480 by 800 and animates its CompositeTransform scale on both
 * axes from 0 to 1 over AnimationDuration milliseconds. The block grows out of the top-left corner
 * set in OnAttached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using AppMarket.Helpers;
namespace AppMarket.Views.Behaviors
{
    public class ErrorTextTrigger : TriggerAction<TextBlock>
    {
        /// <summary>
        /// Length of each scale animation in milliseconds, 500 unless set.
        /// </summary>
        public static readonly DependencyProperty AnimationDurationProperty =
           DependencyProperty.Register("AnimationDuration", typeof(int), typeof(ErrorTextTrigger), new PropertyMetadata(500));

        public int AnimationDuration
        {
            get { return (int)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }

        /// <summary>
        /// Defaults to Collapsed, so Invoke does nothing until this is bound or set to Visible.
        /// </summary>
        public static readonly DependencyProperty TBVisibilityProperty =
           DependencyProperty.Register("TBVisibility", typeof(Visibility), typeof(ErrorTextTrigger), new PropertyMetadata(Visibility.Collapsed));

        public Visibility TBVisibility
        {
            get { return (Visibility)GetValue(TBVisibilityProperty); }
            set { SetValue(TBVisibilityProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
          if(this.TBVisibility==Visibility.Visible)
          { 
                 TextBlock text = this.AssociatedObject;
                if (text == null)
                {
                    return;
                }
                text.Width = 480;
                text.Height=800;
                // The animations target the TextBlock's existing RenderTransform only when it is a
                // CompositeTransform; this code does not create one.
                CompositeTransform comTrans = text.RenderTransform as CompositeTransform;
                Storyboard story = new Storyboard();
                DoubleAnimation xAnimation = StoryBoardManager.CreateDoubleAnimation(0.0, 1.0, null, comTrans, CompositeTransform.ScaleXProperty, TimeSpan.FromMilliseconds(this.AnimationDuration));
                DoubleAnimation yAnimation = StoryBoardManager.CreateDoubleAnimation(0.0, 1.0, null, comTrans, CompositeTransform.ScaleYProperty, TimeSpan.FromMilliseconds(this.AnimationDuration));
                story.Children.Add(xAnimation);
                story.Children.Add(yAnimation);
                story.Begin();
                // Stopping on completion clears the animated scale, so the block returns to its
                // base ScaleX and ScaleY once both animations finish.
                story.Completed += (s, e1) =>
                {
                    story.Stop();
                };
          }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // An origin of (0,0) makes the scale-up expand from the top-left corner rather than
            // from the centre.
            this.AssociatedObject.RenderTransformOrigin = new Point(0.0, 0.0);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
