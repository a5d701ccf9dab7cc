/*
 * Holds the shared day and night palette as static fields that other code reads directly to paint
 * text, backgrounds and borders. Most entries come in InDay/InNight pairs, and a caller picks one
 * of each pair by the current mode. A few entries, such as the price, open-font and commenter
 * brushes, have no pair. Every value is fully opaque (alpha 255). Each brush field holds one
 * shared SolidColorBrush instance, so changing its Color repaints every element using it, while
 * assigning a new brush to a field affects only code that reads the field afterwards.
 */
using System.Windows.Media;

namespace AppMarket
{
    /// <summary>
    /// None of the fields is readonly, so any caller can replace one. The initializers run before
    /// the first field is read.
    /// </summary>
    public static class ColorDef
    {
        /// <summary>
        /// White and black brushes with no day/night counterpart.
        /// </summary>
        public static SolidColorBrush WhiteBrush = new SolidColorBrush(Colors.White);

        public static SolidColorBrush BlackBrush = new SolidColorBrush(Colors.Black);

        /// <summary>
        /// The app bar entries are plain Color values rather than brushes, so a caller must wrap
        /// them in a brush or assign them to a Color property. Day uses a light gray of 235 per
        /// channel and night a near-black 18; the initializer form and FromArgb yield the same kind
        /// of value.
        /// </summary>
        public static Color AppBarBackColorInDay = new Color() { A = 255, R = 235, G = 235, B = 235 };

        public static Color AppBarBackColorInNight = new Color() { A = 255, R = 18, G = 18, B = 18 };

        /// <summary>
        /// The app bar foreground is gray 51 by day and 102 at night, so the night foreground is
        /// the lighter of the two.
        /// </summary>
        public static Color AppBarForeColorInDay = Color.FromArgb(255, 51, 51, 51);

        public static Color AppBarForeColorInNight = Color.FromArgb(255, 102, 102, 102);

        /// <summary>
        /// Text brushes mostly follow one rule: a prominent role is 51 by day and 102 at night, and
        /// a secondary role is 102 by day and 51 at night, so the two swap brightness between
        /// modes. For example, NameForeColorInDay is 51 and NameForeColorInNight is 102, while
        /// LeftForeColorInDay is 102 and LeftForeColorInNight is 51.
        /// </summary>
        public static SolidColorBrush LeftForeColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        /// <summary>
        /// RightForeColor is 102 in both modes, an exception to the swap.
        /// </summary>
        public static SolidColorBrush RightForeColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush NameForeColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush LeftForeColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush NameForeColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush RightForeColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush CurBrushInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush CurBrushInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        /// <summary>
        /// RightBrush dims from 153 by day to 51 at night.
        /// </summary>
        public static SolidColorBrush RightBrushInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 153, 153, 153));

        public static SolidColorBrush RightBrushInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush AppSizeColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush AppNameColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush AppSizeColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush AppNameColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        /// <summary>
        /// AppMianFeiColorBrush and AppPriceColorBrush have no night variant; the price brush is a
        /// saturated red (253, 1, 1).
        /// </summary>
        public static SolidColorBrush AppMianFeiColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush AppPriceColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 253, 1, 1));

        /// <summary>
        /// The blue 0, 101, 181 is repeated in OpenFontColor, CommenterColor and
        /// BorderColorBrushInDay. Each is its own brush instance, so changing one does not change
        /// the others.
        /// </summary>
        public static SolidColorBrush OpenFontColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 101, 181));

        public static SolidColorBrush CloseFontColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush CloseFontColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 153, 153, 153));

        /// <summary>
        /// The switch-off fill sits close to the page background in each mode: 245 against the
        /// white day background and 20 against the black night one.
        /// </summary>
        public static SolidColorBrush SwitchCloseColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 20, 20, 20));

        public static SolidColorBrush SwitchCloseColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 245, 245, 245));

        public static SolidColorBrush SettingPageContentColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush SettingPageContentColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        /// <summary>
        /// ForeColorBrush is 153 in both modes, so switching modes leaves it unchanged.
        /// </summary>
        public static SolidColorBrush ForeColorBrushInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 153, 153, 153));

        public static SolidColorBrush ForeColorBrushInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 153, 153, 153));

        /// <summary>
        /// At night the border drops the blue accent and becomes gray 102.
        /// </summary>
        public static SolidColorBrush BorderColorBrushInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 101, 181));

        public static SolidColorBrush BorderColorBrushInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        /// <summary>
        /// Page backgrounds are pure white by day and pure black at night.
        /// </summary>
        public static SolidColorBrush BackColorBrushInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));

        public static SolidColorBrush BackColorBrushInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));

        /// <summary>
        /// The sub-description background is 217 by day and 51 at night. SubDesc text is 51 by day
        /// and 102 at night, so the night background takes the day text value.
        /// </summary>
        public static SolidColorBrush AppSubDesBackgroundBrushInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 217, 217, 217));

        public static SolidColorBrush AppSubDesBackgroundBrushInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush SubDescInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush SubDescInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush SubNameInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush SubNameInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        /// <summary>
        /// Both price colors are 102, so this pair does not change with the mode.
        /// </summary>
        public static SolidColorBrush AppPriceColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush AppPriceColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        /// <summary>
        /// ColorInDay/ColorInNight follow the secondary pattern (102 to 51), while AppColor follows
        /// the prominent one (51 to 102).
        /// </summary>
        public static SolidColorBrush ColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush ColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush AppColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush AppColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush CommenterColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 101, 181));

        /// <summary>
        /// In the comment group, dates and counts are secondary (102 by day, 51 at night), and
        /// content and evaluation text are prominent (51 by day, 102 at night).
        /// </summary>
        public static SolidColorBrush CommentDateColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush CommentContentColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush CommentDateColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush CommentContentColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush EvaluateContentColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush EvaluateContentColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush CommentNumsColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush CommentNumsColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        /// <summary>
        /// Header names and date/number text repeat the same prominent/secondary split.
        /// </summary>
        public static SolidColorBrush HeaderNameColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

        public static SolidColorBrush DateOrNumsColorInNight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush HeaderNameColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        public static SolidColorBrush DateOrNumsColorInDay = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 102, 102, 102));

    }
}
