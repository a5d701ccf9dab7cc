/*
 * A Button whose template holds an Image part that shows the ImageSource property. The image is
 * pushed both when the template is applied and when the property changes, because either may
 * happen first. Each click plays the shared "ButtonClicked" storyboard from the application
 * resources against that Image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AppMarket.Helpers;
using System.Windows.Media.Animation;

namespace AppMarket
{
    public class ImageButton : Button
    {
        /// <summary>
        /// Registered once for the type; the callback is static and casts the sender back to
        /// ImageButton.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(OnImageSourceChanged));
        /// <summary>
        /// Its change callback does nothing; the value is only stored.
        /// </summary>
        public static readonly DependencyProperty ButtonIdProperty =
            DependencyProperty.Register("ButtonId", typeof(string), typeof(ImageButton), new PropertyMetadata(OnButtonIdChanged));

        private const string OpacityImageBrushName = "OpacityImageBrush";

        /// <summary>
        /// Stays null until OnApplyTemplate finds the part, which is why SetImageBrush checks it.
        /// </summary>
        protected System.Windows.Controls.Image OpacityImageBrush;

        public ImageButton()
        {
            // Makes the control use the default style registered for ImageButton rather than
            // Button's.
            DefaultStyleKey = typeof(ImageButton);
            MouseLeftButtonDown += ImageButton_MouseLeftButtonDown;
            Click += ImageButton_Click;
        }

        void ImageButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// The storyboard is one shared resource, so its first three animations are retargeted to
        /// this button's image on every click. A missing resource, fewer children or any other
        /// exception is swallowed, and the animation is skipped.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                    Storyboard sb = Application.Current.Resources["ButtonClicked"] as Storyboard;
                    System.Windows.Media.Animation.Storyboard.SetTarget(sb.Children[0], OpacityImageBrush);
                    System.Windows.Media.Animation.Storyboard.SetTarget(sb.Children[1], OpacityImageBrush);
                    System.Windows.Media.Animation.Storyboard.SetTarget(sb.Children[2], OpacityImageBrush);
                    sb.Completed += (s, e1) => { sb.Stop();};
                    sb.Begin();
            }
            catch (System.Exception)
            {
            }
        }
        private static void OnButtonIdChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {

        }
        /// <summary>
        /// Ignores senders that are not ImageButtons and changes to the same value.
        /// </summary>
        private static void OnImageSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ImageButton b = o as ImageButton;
            if (b == null || e.NewValue == e.OldValue)
            {
                return;
            }
            b.SetImageBrush(e.NewValue as ImageSource);
        }

        public string ButtonId
        {
            get { return (string)GetValue(ButtonIdProperty); }
            set { SetValue(ButtonIdProperty, value); }
        }
        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-cast yields null when the template lacks a part of that name; the image is
            // then never shown.
            OpacityImageBrush = GetTemplateChild(OpacityImageBrushName) as Image;
            SetImageBrush(ImageSource);
        }

        private void SetImageBrush(ImageSource imageSource)
        {
            if (OpacityImageBrush == null)
            {
                return;
            }
            OpacityImageBrush.Source = imageSource;
        }
    }
}
