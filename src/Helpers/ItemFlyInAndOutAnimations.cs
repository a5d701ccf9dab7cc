/*
 * Builds short storyboards through StoryBoardManager, each on a fresh TranslateTransform or
 * PlaneProjection that replaces whatever transform or projection the element had. ItemFlyOut and
 * PageCollapsed run the caller's action from the storyboard's Completed handler, so it happens
 * only after the motion ends, and then put the element back in place so it can be shown again.
 * TitleFlyIn starts its animation and returns with no callback.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AppMarket.Helpers
{
    /// <summary>
    /// 标题飞入、列表项飞出、页面收起的动画：动画播放完之后再执行传入的操作
    /// </summary>
    public class ItemFlyInAndOutAnimations
    {
        /// <summary>
        /// 选中的列表项向右飞出，结束后执行 action，再把列表项放回原处
        /// </summary>
        public void ItemFlyOut(FrameworkElement element, Action action)
        {
            TranslateTransform trans = new TranslateTransform();
            element.RenderTransform = trans;
            List<Timeline> animations = new List<Timeline>();
            // Both animations last 300 ms, so the item moves 480 to the right while fading from
            // fully visible to invisible.
            animations.Add(StoryBoardManager.CreateDoubleAnimation(0, 480, new SineEase { EasingMode = EasingMode.EaseIn }, trans, TranslateTransform.XProperty, TimeSpan.FromMilliseconds(300)));
            animations.Add(StoryBoardManager.CreateDoubleAnimation(1, 0, null, element, UIElement.OpacityProperty, TimeSpan.FromMilliseconds(300)));
            Storyboard sb = StoryBoardManager.CreateStoryBoard(animations);
            sb.Completed += (s, e) =>
            {
                // The action runs before the reset, so the item is still hidden and off to the
                // right while the action executes.
                action();
                trans.X = 0;
                element.Opacity = 1;
            };
            sb.Begin();
        }

        /// <summary>
        /// 标题从左边飞入；duration 是毫秒，from 是起始的水平位置（默认从左边屏幕外）
        /// </summary>
        public static void TitleFlyIn(FrameworkElement title, int duration = 400, double? from = null)
        {
            if (title == null)
            {
                return;
            }
            TranslateTransform trans = new TranslateTransform();
            title.RenderTransform = trans;
            List<Timeline> animations = new List<Timeline>();
            // Without from, the title starts at -480 and eases out to 0; with from = 100 it slides
            // from 100 back to 0, its layout position.
            animations.Add(StoryBoardManager.CreateDoubleAnimation(from ?? -480, 0, new CircleEase { EasingMode = EasingMode.EaseOut }, trans, TranslateTransform.XProperty, TimeSpan.FromMilliseconds(duration)));
            StoryBoardManager.CreateStoryBoard(animations).Begin();
        }

        /// <summary>
        /// 页面向后翻转收起，结束后执行 action（例如返回上一页）
        /// </summary>
        public static void PageCollapsed(Action action, FrameworkElement page)
        {
            PlaneProjection plane = new PlaneProjection();
            page.Projection = plane;
            List<Timeline> animations = new List<Timeline>();
            animations.Add(StoryBoardManager.CreateDoubleAnimation(0, 90, new SineEase { EasingMode = EasingMode.EaseIn }, plane, PlaneProjection.RotationXProperty, TimeSpan.FromMilliseconds(250)));
            Storyboard sb = StoryBoardManager.CreateStoryBoard(animations);
            sb.Completed += (s, e) =>
            {
                // Here the reset comes before the action, the reverse of ItemFlyOut.
                plane.RotationX = 0;
                action();
            };
            sb.Begin();
        }
    }
}
