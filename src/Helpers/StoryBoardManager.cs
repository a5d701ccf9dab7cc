/*
 * Builds Silverlight double animations and storyboards for the views. GetPeelAnimation attaches a
 * PlaneProjection to an element and returns an unstarted storyboard that turns the element away
 * over 0.3 s. The CreateAnimation overloads and CreateDoubleAnimation each return one
 * DoubleAnimation already bound to a target and a property, and CreateStoryBoard groups such
 * timelines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AppMarket.Helpers
{
    public static class StoryBoardManager
    {
        /// <summary>
        /// 测试动画（输入的是容器标签的动画）
        /// </summary>
        /// <param name="element">输入的控件（是指容器标签，如图片的外边框，而不是图片标签）</param>
        /// <param name="delay"></param>
        /// <returns></returns>
        internal static object GetPeelAnimation(FrameworkElement element, double delay)
        {
            // Replaces any Projection the element already has; CenterOfRotationX -0.1 puts the
            // pivot just left of the element's left edge.
            var plane = new PlaneProjection { CenterOfRotationX = -0.1 };
            element.Projection = plane;

            var width = element.ActualWidth;
            // Example: width 200 gives atan(1000/100) = 84.29°, so RotationY ends at -95.71°;
            // width 0 divides to infinity, giving 90° and an end of -90°.
            double angle = Math.Atan(1000 / (width / 2));
            angle = angle * 180 / Math.PI;

            //实例化动画对象
            Storyboard peelAway = new Storyboard();
            // The delay only shifts the start; the caller must still call Begin on the returned
            // object.
            peelAway.BeginTime = TimeSpan.FromMilliseconds(delay);

            //实例化倾斜角
            peelAway.Children.Add(CreateAnimation(0, -(180 - angle), 0.3, "RotationY", plane));

            //坐标Z旋转
            peelAway.Children.Add(CreateAnimation(0, 23, 0.3, "RotationZ", plane));

            //坐标偏移
            peelAway.Children.Add(CreateAnimation(0, -23, 0.3, "GlobalOffsetZ", plane));

            // Returned typed as object, so callers cast it to Storyboard before use.
            return peelAway;
        }

        /// <summary>
        /// 实例化动画对象
        /// </summary>
        /// <param name="from">起点</param>
        /// <param name="to">终点</param>
        /// <param name="duration">持续时间</param>
        /// <param name="targetProperty">进行动画处理的属性</param>
        /// <param name="target"></param>
        /// <returns></returns>
        internal static Timeline CreateAnimation(double from, double to, double duration, string targetProperty, DependencyObject target)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.To = to;
            animation.From = from;
            animation.EasingFunction = new SineEase() { };
            animation.Duration = TimeSpan.FromSeconds(duration);
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(targetProperty));
            return animation;
        }

        /// <summary>
        /// Same as the string overload except that the duration is in milliseconds. C# picks this
        /// overload whenever targetProperty is not typed as string, for example a
        /// DependencyProperty, so the same number then gives an animation a thousand times shorter.
        /// </summary>
        internal static Timeline CreateAnimation(double from, double to, double millSecond, object targetProperty, DependencyObject target)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.To = to;
            animation.From = from;
            animation.EasingFunction = new SineEase() { };
            animation.Duration = TimeSpan.FromMilliseconds(millSecond);
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(targetProperty));
            return animation;
        }

        /// <summary>
        /// 创建动画模型
        /// </summary>
        /// <param name="from">起始值</param>
        /// <param name="to">终点值</param>
        /// <param name="easing">曲线类型</param>
        /// <param name="target">目标对象</param>
        /// <param name="propertyPath">目标对象属性</param>
        /// <param name="duration">持续时间</param>
        /// <returns></returns>
        internal static DoubleAnimation CreateDoubleAnimation(double from, double to, IEasingFunction easing, DependencyObject target, object propertyPath, TimeSpan duration)
        {
            // Unlike CreateAnimation, the caller supplies the easing; a null easing gives linear
            // motion.
            DoubleAnimation animation = new DoubleAnimation();
            animation.To = to;
            animation.From = from;
            animation.EasingFunction = easing;
            animation.Duration = duration;
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(propertyPath));
            return animation;
        }

        /// <summary>
        /// 创建动画故事板
        /// </summary>
        /// <param name="timelines">动画模型集合</param>
        /// <returns>组合动画</returns>
        internal static Storyboard CreateStoryBoard(List<Timeline> timelines)
        {
            Storyboard storyBoard = new Storyboard();
            // Timelines are added in list order; an empty list gives an empty storyboard.
            foreach (var timeline in timelines)
            {
                storyBoard.Children.Add(timeline);
            }
            return storyBoard;
        }

        }
}
