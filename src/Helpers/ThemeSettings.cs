/*
 * Chooses the app's day or night look from a theme name kept in isolated-storage settings under
 * the key "AppThemeName", and applies that look to pages and controls. Every reader first calls
 * AppThemeInit, which stores a name picked from the phone's dark-theme setting when none is stored
 * yet, so a first launch gets a definite theme. SetTheme writes the name as "AppTheme" plus the
 * type. The GetTheme overloads, IsDay and GetForegroundColor read the name back and compare it
 * with "AppThemeDay" and "AppThemeNight". The GetTheme overloads turn the name into a background
 * ImageBrush and a foreground brush, and set them on a Grid, a page or a Panorama, or return the
 * brush itself.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AppMarket.Helpers
{
    /// <summary>
    /// All members are static and the only state is the stored setting, so a name written by
    /// SetTheme is seen by the next call of any reader.
    /// </summary>
    public class ThemeSettings
    {      
        /// <summary>
        /// 获取主题背景画刷
        /// </summary>
        public static void GetTheme(Grid layout, PhoneApplicationPage phone)
        {
            //只有在 Background 报错的时候才调用此方法进行判断
            AppThemeInit();
            String themeName = string.Empty;
            // A stored name that is neither "AppThemeDay" nor "AppThemeNight" changes nothing in
            // this branch and leaves the grid's current background in place.
            if (IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<String>("AppThemeName", out themeName))
            {
                // The page foreground and the grid background are set as a pair: the day image
                // comes with black text and the night image with white text.
                if ("AppThemeDay" == themeName)
                {
                    phone.Foreground = new SolidColorBrush(Colors.Black);
                    layout.Background = new ImageBrush()
                    {
                        AlignmentX = AlignmentX.Left,
                        AlignmentY = AlignmentY.Top,
                        ImageSource = new BitmapImage(new Uri("/Images/Theme/back_day.png", UriKind.Relative)),
                    };             
                }
                else if ("AppThemeNight" == themeName)
                {
                    phone.Foreground = new SolidColorBrush(Colors.White);
                    layout.Background = new ImageBrush()
                    {
                        AlignmentX = AlignmentX.Left,
                        AlignmentY = AlignmentY.Top,
                        ImageSource = new BitmapImage(new Uri("/Images/Theme/back_night.png", UriKind.Relative)),
                    };        
                }
            }
            else
            {
                //设置初始主题
                layout.Style = App.Current.Resources["AppThemeDay"] as Style;
                // The fallback also applies the "AppThemeDay" style from the application resources
                // and centres the image, while the stored themes pin the image to the top-left
                // corner.
                layout.Background = new ImageBrush()
                {
                    AlignmentX = AlignmentX.Center,
                    AlignmentY = AlignmentY.Center,
                    ImageSource = new BitmapImage(new Uri("/Images/Theme/back_day.png", UriKind.Relative)),
                };                
                phone.Foreground = new SolidColorBrush(Colors.Black);
            }
            // Stretch.None draws the picture at its own pixel size, so the alignment chosen above
            // decides which part shows when the image and the grid differ in size.
            ImageBrush CurBackImageBrush = layout.Background as ImageBrush;
            CurBackImageBrush.Stretch = Stretch.None;
        }

        /// <summary>
        /// 获取主题背景画刷
        /// </summary>
        public static void GetTheme(PhoneApplicationPage phone)
        {
            //只有在 Background 报错的时候才调用此方法进行判断
            AppThemeInit();
            String themeName = string.Empty;
            // This is the same choice as in the Grid overload, but the brushes go on the page
            // itself and the fallback applies no style.
            if (IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<String>("AppThemeName", out themeName))
            {
                if ("AppThemeDay" == themeName)
                {                  
                    phone.Foreground = new SolidColorBrush(Colors.Black);
                    phone.Background = new ImageBrush()
                    {
                        AlignmentX = AlignmentX.Left,
                        AlignmentY = AlignmentY.Top,
                        ImageSource = new BitmapImage(new Uri("/Images/Theme/back_day.png", UriKind.Relative)),
                    };                    
                }
                else if ("AppThemeNight" == themeName)
                {
                    phone.Foreground = new SolidColorBrush(Colors.White);
                    phone.Background = new ImageBrush()
                    {
                        AlignmentX = AlignmentX.Left,
                        AlignmentY = AlignmentY.Top,
                        ImageSource = new BitmapImage(new Uri("/Images/Theme/back_night.png", UriKind.Relative)),
                    };
                }
            }
            else
            {
                //设置初始主题
                phone.Background = new ImageBrush()
                {
                    AlignmentX = AlignmentX.Center,
                    AlignmentY = AlignmentY.Center,
                    ImageSource = new BitmapImage(new Uri("/Images/Theme/back_day.png", UriKind.Relative)),
                };                
                phone.Foreground = new SolidColorBrush(Colors.Black);               
            }
            ImageBrush CurBackImageBrush = phone.Background as ImageBrush;
            CurBackImageBrush.Stretch = Stretch.None;
        }


        /// <summary>
        /// 获取主题图片
        /// </summary>
        public static ImageBrush GetTheme()
        {
            AppThemeInit();       
            String themeName = string.Empty;
            ImageBrush brush = null;
            // The brush is built without touching any control, and the caller applies it where it
            // is needed.
            if (IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<String>("AppThemeName", out themeName))
            {
                if ("AppThemeDay" == themeName)
                {
                    brush = new ImageBrush()
                    {
                        AlignmentX = AlignmentX.Left,
                        AlignmentY = AlignmentY.Top,
                        ImageSource = new BitmapImage(new Uri("/Images/Theme/back_day.png", UriKind.Relative)),
                    };
                }
                else if ("AppThemeNight" == themeName)
                {
                    brush = new ImageBrush()
                    {
                        AlignmentX = AlignmentX.Left,
                        AlignmentY = AlignmentY.Top,
                        ImageSource = new BitmapImage(new Uri("/Images/Theme/back_night.png", UriKind.Relative)),
                    };
                }
            }
            else
            {
                //设置初始主题
                brush = new ImageBrush()
                {
                    AlignmentX = AlignmentX.Center,
                    AlignmentY = AlignmentY.Center,
                    ImageSource = new BitmapImage(new Uri("/Images/Theme/back_day.png", UriKind.Relative)),
                };
            }
            // Stretch is set after the branches, so the brush drawn at natural size matches what
            // the other overloads apply.
            brush.Stretch = Stretch.None;
            return brush;
        }

        /// <summary>
        /// 获取主题背景画刷
        /// </summary>
        public static bool GetTheme(Panorama layout, PhoneApplicationPage phone, Action action = null, Action firstAction = null)
        {
            //只有在 Background 报错的时候才调用此方法进行判断
            AppThemeInit();
            String themeName = string.Empty;
            // Returns false only for the night theme; the day theme, the fallback and an unknown
            // stored name all return true.
            if (IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<String>("AppThemeName", out themeName))
            {
                if ("AppThemeDay" == themeName)
                {
                    phone.Foreground = new SolidColorBrush(Colors.Black);
                    ImageBrush day = new ImageBrush()
                    {
                        ImageSource = new BitmapImage(new Uri("/Images/Theme/back_day.png", UriKind.Relative)),
                    };
                    // The handler is attached before the brush is assigned, so action runs when
                    // the bitmap raises ImageOpened, which can be after this method has returned.
                    day.ImageOpened += (sender, args) =>
                    {
                        if (action != null)
                        {
                            action();
                        }
                    };
                    // firstAction runs at once, before the background is set, whereas action waits
                    // for the image to open.
                    if (firstAction != null)
                    {
                        firstAction();
                    }
                    layout.Background = day;
                    return true;
                }
                else if ("AppThemeNight" == themeName)
                {
                    phone.Foreground = new SolidColorBrush(Colors.White);
                    ImageBrush night = new ImageBrush()
                    {
                        ImageSource = new BitmapImage(new Uri("/Images/Theme/back_night.png", UriKind.Relative)),
                    };
                    night.ImageOpened += (sender, args) =>
                    {
                        if (action != null)
                        {
                            action();
                        }
                    };
                    if (firstAction != null)
                    {
                        firstAction();
                    }
                    layout.Background = night;
                    return false;
                }
            }
            else
            {
                //设置初始主题
                layout.Background = new ImageBrush()
                {
                    ImageSource = new BitmapImage(new Uri("/Images/Theme/back_day.png", UriKind.Relative)),
                };
                // The fallback calls neither firstAction nor action. No branch of this overload
                // sets Stretch, so the Panorama keeps the brush's default stretching.
                phone.Foreground = new SolidColorBrush(Colors.Black);
                return true;
            }
            // Reached only when the stored name is neither theme; nothing is applied, and the day
            // result is returned.
            return true;
        }

        /// <summary>
        /// 其他页面检测是初始化 主题
        /// </summary>
        public static void AppThemeInit()
        {          
            // Does nothing once any theme name is stored, so a name written by SetTheme is never
            // overwritten here.
            if (!IsSetTheme())
            {
                // The name stored depends on PhoneHelper.IsInDarkTheme(); either way SetTheme
                // writes the key, so the readers below find a value.
                if (PhoneHelper.IsInDarkTheme())
                {                
                    SetTheme("Day");
                }
                else
                {                   
                    SetTheme("Night");
                }
            }
        }

        /// <summary>
        /// 判断当前是否设置主题
        /// </summary>
        public static bool IsSetTheme()
        {
            // Tests only that the key exists, not that its value is a known theme name.
            if (IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).IsContainsKey("AppThemeName"))
            {             
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置主题 与用户交互设置 
        /// </summary>
        /// <param name="type">Day || Night</param>
        public static void SetTheme(String type)
        {
            // For example "Night" becomes "AppThemeNight". Any other text is stored as given, and
            // readers then treat it as not being day: IsDay reports "Night" and GetForegroundColor
            // returns white.
            string appThemeName = "AppTheme" + type;
            IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).SetValueToSet<String>("AppThemeName", appThemeName);
        }

        //判断时白天还是晚上 返回判断字符串 Day || night
        public static String IsDay()
        {
            AppThemeInit();
            String themeName = string.Empty;
            if (IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<String>("AppThemeName", out themeName))
            {
                // Only the exact text "AppThemeDay" counts as day. Every other stored value gives
                // "Night", and a failed read gives "Day".
                if ("AppThemeDay" == themeName)
                {
                    return "Day";
                }
                else
                {
                    return "Night";
                }
            }
            else
            {
                return "Day";
            }
        }

        /// <summary>
        /// 获取当前前前景色
        /// </summary>
        public static System.Windows.Media.Color GetForegroundColor()
        {
            AppThemeInit();
            String themeName = string.Empty;
            // Mirrors IsDay: black for day or a failed read, and white for any other stored name,
            // matching the foregrounds that the GetTheme overloads set.
            if (IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<String>("AppThemeName", out themeName))
            {
                if ("AppThemeDay" == themeName)
                {
                    return Colors.Black;
                }
                else
                {
                    return Colors.White;
                }
            }
            else
            {
                return Colors.Black;
            }
        }
    }
}
