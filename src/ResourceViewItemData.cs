/*
 * Serves as the view model for one resource in a list. Callers fill the public fields, and
 * read-only properties turn them into display text, margins, colours and images for data binding.
 * The rating images and two measuring TextBlocks are static: the first constructor call builds
 * them and every instance then shares them, so the theme in force at that moment decides which
 * image set is used. Text that must fit a width is shortened once through AdjustText and cached in
 * the ...Value fields. The offset flag, fixed at construction, shifts every layout margin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using AppMarket;

namespace AppMarket
{
        public class ResourceViewItemData : INotifyPropertyChanged
        {
            /// <summary>
            /// Decimal text of m_uResourceID; ResourceInstallEventArgs.ItemID returns this value.
            /// </summary>
            public string ItemId
            {
                get
                {
                    return m_uResourceID.ToString();
                }
            }

            public string System
            {
                get
                {
                    return m_strSystem;
                }
                set
                {
                    m_strSystem = value;
                    // Setting System also sets m_bEnable: the item is enabled when the configured
                    // system string sorts at or after this requirement under string.Compare. For
                    // example, config "8.0" against "7.5" compares positive, so the item is
                    // enabled; a null requirement sorts lowest and also enables it.
                    if (string.Compare(Config.Instance().GetSystem(), m_strSystem) >= 0)
                    {
                        m_bEnable = true;
                    }
                    else
                    {
                        m_bEnable = false;
                    }
                }
            }

            public Visibility IsShouFa
            {
                get
                {
                    return isShouFa;
                }
                set
                {
                    // Only stores the value; no change notification is raised from here.
                    if (isShouFa != value)
                    {
                        isShouFa = value;
                    }
                }
            }
            private Visibility isShouFa = Visibility.Collapsed;
            public BitmapSource Source
            {
                get
                {
                    // The icon comes from IconStore, keyed by app ID and icon name, and is fetched
                    // again on every read.
                    return IconStore.GetInstance().GetSmallIcon(this.m_strAppID, this.m_strIcon);
                }
                set
                {
                   
                }
            }
            public BitmapImage ImageSource
            {
                get
                {
                    // Every read builds a new BitmapImage from a fixed remote base path with
                    // m_strIcon appended.
                    return new BitmapImage(new Uri("http://img.appstore.example/myapp/softimg/"+this.m_strIcon,UriKind.Absolute));
                }
            }
            
            /// <summary>
            /// Prompts bindings to call the Source getter again; PropertyChanged is raised only
            /// from here.
            /// </summary>
            public void SourceChanged()
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Source"));
                }
            }

            public string m_strSubDesc;

            public string SubDesc
            {
                get
                {
                    return m_strSubDesc;
                }
            }
            public string m_strPublisher;
            public string m_strVersion;
            public string m_strPublisherValue;
            public string m_strApplicationNameValue;

            /// <summary>
            /// Each margin is a Thickness string in left,top,right,bottom order. With m_bOffset the
            /// left edge moves right by 34 pixels for level and file size (294 to 328, 258 to 292)
            /// and by 26 for price and button.
            /// </summary>
            public string LevelMargin
            {
                get
                {
                    if (m_bOffset)
                    {
                        return "328,65,0,0";
                    }
                    return "294,65,0,0";
                }
            }

            public string FileSizeMargin
            {
                get
                {
                    if (m_bOffset)
                    {
                        return "292,38,0,0";
                    }
                    return "258,38,0,0";
                }
            }
            public string PriceMargin
            {
                get
                {
                    if (m_bOffset)
                    {
                        return "31,0,0,0";
                    }
                    return "5,0,0,0";
                }
            }

             public string ButtonMargin
            {
                get
                {
                    if (m_bOffset)
                    {
                        return "26,0,0,0";
                    }
                    return "0,0,0,0";
                }
            }

            public string m_strFileSize;
            public string m_strPrice;
            // 0:收费；1:免费
            public int m_nFree;
            /// <summary>
            /// LevelSource clamps this rating to 0–10 in place when it is read.
            /// </summary>
            public int m_nLevel;
            public ulong m_uResourceID;
            public string m_applicationName;
            public string m_strIcon;
            public string m_strAppID;
            public string m_strPackage; // the install link the old detail page opens
            public int m_nLanguage;
            /// <summary>
            /// Only codes 100 and 3 have names of their own; every other value, 0 included, is
            /// shown as English.
            /// </summary>
            public string TextLanguage
            {
                get
                {
                    if (m_nLanguage == 100)
                    {
                        return "中文";
                    }
                    else if (m_nLanguage == 3)
                    {
                        return "日语";
                    }
                    else
                    {
                        return "英文";
                    }
                }
            }
            public bool m_bEnable;
            public string TextFileSize
            {
                get
                {
                    // Strips the escaped "&lt;" marker, so "&lt;1MB" becomes "1MB"; m_strFileSize
                    // must be set before this is read, since Replace is called on it.
                    return m_strFileSize.Replace("&lt;", string.Empty);
                }
            }

            public string TextTitle
            {
                get
                {
                    // Measured on the first read only; setting m_strApplicationNameValue back to
                    // null forces a new fit after the name changes.
                    if (m_strApplicationNameValue == null)
                    {
                        m_strApplicationNameValue = AdjustText(m_applicationName, 310, sm_textTitle);
                    }
                    return m_strApplicationNameValue;
                }
            }
            public string Publisher
            {
                get
                {
                    if (m_strPublisherValue == null)
                    {
                        // Uses the same caching as TextTitle, but fits 290 pixels with the
                        // 20-point measuring block.
                        m_strPublisherValue = AdjustText(m_strPublisher, 290, sm_textBlock);
                    }
                    return m_strPublisherValue;
                }
            }

            public string TextInfo
            {
                get
                {
                    // The label is followed by "V" and the raw version, so "1.2" appears as V1.2.
                    return "版本：V" + m_strVersion;
                }
            }

            public string ColorPrice
            {
                get
                {
                    // m_nFree 0 picks the price colour; any other value picks the free colour.
                    if (m_nFree == 0)
                    {
                        return ColorDef.AppPriceColorBrush.Color.ToString();
                    }
                    else
                    {
                        return ColorDef.AppMianFeiColorBrush.Color.ToString();
                    }
                }
            }
            public string TextPrice
            {
                get
                {
                    // 收费
                    if (m_nFree == 0)
                    {
                        return m_strPrice;
                    }
                    else
                    {
                        // m_nFree 1 shows the free label unless m_bXianshi is set; a set
                        // m_bXianshi or any other non-zero code yields an empty string.
                        if (m_nFree == 1 && !m_bXianshi)
                        {
                            return "免费";
                        }
                        return "";
                    }
                }
            }

            public string BtnId
            {
                get
                {
                    return m_strAppID;
                }
            }

            public int Level
            {
                get
                {
                    return m_nLevel;
                }
            }

            public bool m_bXianshi;
            public BitmapImage LevelSource
            {
                get
                {
                    // Clamps m_nLevel to the array's 0–10 range and writes the result back, so a
                    // level of 12 becomes 10 and Level also reports 10 from then on.
                    if (m_nLevel < 0)
                    {
                        m_nLevel = 0;
                    }
                    else if (m_nLevel > 10)
                    {
                        m_nLevel = 10;
                    }
                    return sm_Source[m_nLevel];
                }
                set
                {
                    // Replaces the shared image for this rating slot, so every instance with the
                    // same level sees it; the index is not clamped here.
                    sm_Source[m_nLevel] = value;
                }
            }

            /// <summary>
            /// Eleven images indexed by rating, one for each score from 0 to 10, shared by all
            /// instances.
            /// </summary>
            private static BitmapImage[] sm_Source = null;

            /// <summary>
            /// Used by AdjustText only to measure text width; they are shared across instances and
            /// never placed in the shown layout.
            /// </summary>
            private static TextBlock sm_textBlock = null;
            private static TextBlock sm_textTitle = null;

            public ResourceViewItemData(bool bOffset)
            {
                m_bOffset = bOffset;
                // Built once per process, so the theme at first construction fixes Day or Night
                // rating images for all later instances.
                if (sm_Source == null)
                {
                    // Exceptions while loading are swallowed; sm_Source is already assigned by
                    // then, so later constructors do not try again.
                    try
                    {
                        sm_Source = new BitmapImage[11];
                        if (AppMarket.Helpers.ThemeSettings.IsDay() == "Day")
                        {
                            sm_Source[0] = new BitmapImage(new Uri("/Images/Day/0fen.png", UriKind.Relative));
                            sm_Source[1] = new BitmapImage(new Uri("/Images/Day/1fen.png", UriKind.Relative));
                            sm_Source[2] = new BitmapImage(new Uri("/Images/Day/2fen.png", UriKind.Relative));
                            sm_Source[3] = new BitmapImage(new Uri("/Images/Day/3fen.png", UriKind.Relative));
                            sm_Source[4] = new BitmapImage(new Uri("/Images/Day/4fen.png", UriKind.Relative));
                            sm_Source[5] = new BitmapImage(new Uri("/Images/Day/5fen.png", UriKind.Relative));
                            sm_Source[6] = new BitmapImage(new Uri("/Images/Day/6fen.png", UriKind.Relative));
                            sm_Source[7] = new BitmapImage(new Uri("/Images/Day/7fen.png", UriKind.Relative));
                            sm_Source[8] = new BitmapImage(new Uri("/Images/Day/8fen.png", UriKind.Relative));
                            sm_Source[9] = new BitmapImage(new Uri("/Images/Day/9fen.png", UriKind.Relative));
                            sm_Source[10] = new BitmapImage(new Uri("/Images/Day/10fen.png", UriKind.Relative));
                        }
                        else
                        {
                            sm_Source[0] = new BitmapImage(new Uri("/Images/Night/0fen.png", UriKind.Relative));
                            sm_Source[1] = new BitmapImage(new Uri("/Images/Night/1fen.png", UriKind.Relative));
                            sm_Source[2] = new BitmapImage(new Uri("/Images/Night/2fen.png", UriKind.Relative));
                            sm_Source[3] = new BitmapImage(new Uri("/Images/Night/3fen.png", UriKind.Relative));
                            sm_Source[4] = new BitmapImage(new Uri("/Images/Night/4fen.png", UriKind.Relative));
                            sm_Source[5] = new BitmapImage(new Uri("/Images/Night/5fen.png", UriKind.Relative));
                            sm_Source[6] = new BitmapImage(new Uri("/Images/Night/6fen.png", UriKind.Relative));
                            sm_Source[7] = new BitmapImage(new Uri("/Images/Night/7fen.png", UriKind.Relative));
                            sm_Source[8] = new BitmapImage(new Uri("/Images/Night/8fen.png", UriKind.Relative));
                            sm_Source[9] = new BitmapImage(new Uri("/Images/Night/9fen.png", UriKind.Relative));
                            sm_Source[10] = new BitmapImage(new Uri("/Images/Night/10fen.png", UriKind.Relative));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (sm_textBlock == null)
                {
                    sm_textBlock = new TextBlock();
                    sm_textBlock.Foreground = new SolidColorBrush(AppMarket.Helpers.ThemeSettings.GetForegroundColor());
                    sm_textTitle = new TextBlock();
                    sm_textTitle.Foreground = new SolidColorBrush(AppMarket.Helpers.ThemeSettings.GetForegroundColor());

                    // Publisher text is measured at 20 points and title text at 30, the fonts that
                    // decide where AdjustText cuts.
                    sm_textBlock.FontSize = 20;
                    sm_textTitle.FontSize = 30;
                }
                
            }
            private static BitmapImage sm_Xianshi = new BitmapImage(new Uri("./Images/Free.png", UriKind.Relative));
            /// <summary>
            /// Fixed by the constructor argument; it chooses between the two sets of margins.
            /// </summary>
            private bool m_bOffset = false;
            private string m_strSystem;

            /// <summary>
            /// Drops one trailing character at a time, adding "..." after the first cut, until the
            /// measuring block's ActualWidth fits within dbWidth. If even one character plus the
            /// ellipsis is too wide, it returns the full text. Example: when "Weather Pro" is too
            /// wide it tries "Weather Pr...", then "Weather P...", and so on. An empty string
            /// returns unchanged without being measured, and tb keeps the last text tried.
            /// </summary>
            public string AdjustText(string strText, double dbWidth, TextBlock tb)
            {
                int nLen = strText.Length;
                for (int i = 0; i < nLen; i++)
                {
                    string tempText = strText.Substring(0, nLen - i);
                    if (i >= 1)
                    {
                        tempText = tempText + "...";
                    }
                    tb.Text = tempText;
                    if (tb.ActualWidth <= dbWidth)
                    {
                        return tempText;
                    }
                }

                return strText;
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
}
