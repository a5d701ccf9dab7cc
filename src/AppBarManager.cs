/*
 * Builds and styles the phone application bar for pages, in one of two modes. Given a plain
 * ApplicationBar, the constructor wires its first three menu items to search, settings and a
 * day/night toggle, and SetAppBarStyle recolours the bar and relabels the toggle from
 * ThemeSettings. For a BindableApplicationBar, CreateAppBar builds a fresh bar of four menu items,
 * attaches it to a page and binds each item to an AppBarCommand through SetMenuItemCommand.
 * ExecuteMenuItemCommand later swaps the command of one item by index. The public
 * ChangeThemeAction delegate is where a page hooks in so it can recolour itself after the toggle
 * fires.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using AppMarket.Helpers;
using Microsoft.Phone.Tasks;
using System;
using System.Windows.Data;
using BindableApplicationBar;

namespace AppMarket
{
    /// <summary>
    /// Holds a plain bar, a bindable bar, or both; each constructor fills only one of them, and
    /// CreateAppBar replaces the bindable one.
    /// </summary>
    public class AppBarManager
    {
        private ApplicationBar bar;
        private BindableApplicationBar.BindableApplicationBar bindBar;

        // 设置App.AppBarManager.ChangeThemeAction
        public Action ChangeThemeAction;

        public AppBarManager()
        {
        }

        /// <summary>
        /// Expects a bar with at least three menu items: index 0 goes to search, index 1 to
        /// settings and index 2 switches day/night.
        /// </summary>
        public AppBarManager(ApplicationBar bar)
            : this()
        {
            this.bar = bar;
            (bar.MenuItems[0] as ApplicationBarMenuItem).Click += (sender, args) => ((Frame)Application.Current.RootVisual).Navigate(
                new Uri("/Views/SearchPage.xaml", UriKind.Relative));

            (bar.MenuItems[1] as ApplicationBarMenuItem).Click += (sender, args) => ((Frame)Application.Current.RootVisual).Navigate(
                new Uri("/Views/SettingPage.xaml", UriKind.Relative));
            // index 2 switches day/night, restyles the bar and lets the page showing it recolour itself
            (bar.MenuItems[2] as ApplicationBarMenuItem).Click += (sender, args) =>
            {
                // The current theme is read before it is written: "Night" becomes "Day" and any
                // other value becomes "Night". This must run before SetAppBarStyle, which reads
                // the theme back to pick the colours and the label.
                ThemeSettings.SetTheme(ThemeSettings.IsDay() == "Night" ? "Day" : "Night");
                SetAppBarStyle(bar);
                // The callback is optional; with none set, only the bar itself is restyled.
                if (ChangeThemeAction != null)
                {
                    ChangeThemeAction();
                }
            };
            // Styles the bar once at construction so its colours and toggle label match the theme
            // already saved.
            SetAppBarStyle(bar);
        }

        public AppBarManager(BindableApplicationBar.BindableApplicationBar bar)
            : this()
        {
            // Only stores the bar; no items or commands are wired here, so ExecuteMenuItemCommand
            // acts on whatever items this bar already holds.
            bindBar = bar;
        }

        // 设置项的命令
        private void SetMenuItemCommand(Action<BindableApplicationBar.BindableApplicationBarMenuItem> action, BindableApplicationBarMenuItem item)
        {
            AppBarCommand command = new AppBarCommand(action);
            command.item = item;
            // A Binding with a Source and no Path yields the source object itself, so the item's
            // Command property receives the AppBarCommand.
            Binding bind = new Binding();
            bind.Source = command;
            item.SetBinding(BindableApplicationBar.BindableApplicationBarMenuItem.CommandProperty, bind);
        }

        // 创建AppBar
        public BindableApplicationBar.BindableApplicationBar CreateAppBar(Action<BindableApplicationBar.BindableApplicationBarMenuItem> action, PhoneApplicationPage page, Action refreshData)
        {
            // 创建一个AppBar
            bindBar = new BindableApplicationBar.BindableApplicationBar();
            // The bar starts minimized and slightly translucent; the colours below follow the
            // theme at creation time only.
            bindBar.Opacity = 0.9;
            bindBar.Mode = ApplicationBarMode.Minimized;

            // 当前背景颜色下，文本显示的颜色
            #region 设置背景颜色
            if (ThemeSettings.IsDay() == "Day")
            {
                bindBar.ForegroundColor = ColorDef.CurBrushInDay.Color;
                bindBar.BackgroundColor = ColorDef.AppBarBackColorInDay;
            }
            else
            {
                bindBar.ForegroundColor = ColorDef.CurBrushInNight.Color;
                bindBar.BackgroundColor = ColorDef.AppBarBackColorInNight;
            }
            #endregion

            // 创建一个搜索按钮
            BindableApplicationBarMenuItem btnSearch = new BindableApplicationBarMenuItem()
            {
                Text = "搜索",
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            // 创建一个设置按钮
            BindableApplicationBarMenuItem setMenu = new BindableApplicationBarMenuItem()
            {
                Text = "设置"
            };

            // 创建一个夜间模式按钮
            BindableApplicationBarMenuItem themeMenu = new BindableApplicationBarMenuItem();
            // If IsDay returns neither "Day" nor "Night", the theme item is left without text.
            if (ThemeSettings.IsDay() == "Day")
            {
                themeMenu.Text = "夜间模式";
            }
            else if (ThemeSettings.IsDay() == "Night")
            {
                themeMenu.Text = "日间模式";
            }

            // 创建一个更新按钮
            BindableApplicationBarMenuItem updateMenu = new BindableApplicationBarMenuItem()
            {
                Text = "检查更新"
            };

            // 添加到AppBar中
            if (bindBar.MenuItems.Count > 0)
            {
                // Clearing keeps the bar at exactly the four items added below.
                bindBar.MenuItems.Clear();
            }
            if (bindBar.Buttons.Count > 0)
            {
                bindBar.Buttons.Clear();
            }
            // Order matters: SetAppBarStyle and ExecuteMenuItemCommand refer to items by index, and
            // index 2 must be the day/night item.
            bindBar.MenuItems.Add(btnSearch);
            bindBar.MenuItems.Add(setMenu);
            bindBar.MenuItems.Add(themeMenu);
            bindBar.MenuItems.Add(updateMenu);
            // Attaches the new bar to the page as its application bar; each call gives the page a
            // different bar object.
            Bindable.SetApplicationBar(page, bindBar);

            // 给按钮绑定命令
            SetMenuItemCommand(action, themeMenu);

            // 用以调用搜索界面
            SetMenuItemCommand(obj =>
            {
                // Navigation goes through the root Frame, and any exception it throws is caught
                // here, so a failed navigation leaves the user on the current page.
                try
                {
                    ((Frame)Application.Current.RootVisual).Navigate(new Uri("/Views/SearchPage.xaml", UriKind.Relative));
                }
                catch (System.Exception ex)
                {
                }
            }, btnSearch);

            // 用以打开设置界面
            SetMenuItemCommand(obj =>
            {
                try
                {
                    ((Frame)Application.Current.RootVisual).Navigate(new Uri("/Views/SettingPage.xaml", UriKind.Relative));
                }
                catch (System.Exception ex)
                {
                }
            }, setMenu);

            // 用以打开自身的更新界面
            SetMenuItemCommand(obj =>
            {
                try
                {
                    // Hands off to the store's application detail page through
                    // MarketplaceDetailTask; exceptions from Show are caught and ignored.
                    new MarketplaceDetailTask() { ContentIdentifier = "00000000-0000-0000-0000-000000000000", ContentType = MarketplaceContentType.Applications }.Show();
                }
                catch (System.Exception ex)
                {
                }
            }, updateMenu);

            // 返回创建的这个AppBar
            return bindBar;
        }

        // 响应menuItemIndex项动作
        public void ExecuteMenuItemCommand(Action<BindableApplicationBar.BindableApplicationBarMenuItem> action, int menuItemIndex)
        {
            // Negative or out-of-range indexes and an empty item list are ignored without error.
            // For example, with the four items from CreateAppBar, index 2 rebinds the day/night
            // item and index 4 does nothing.
            if (bindBar.MenuItems != null && bindBar.MenuItems.Count > 0 && (menuItemIndex >= 0 && menuItemIndex < bindBar.MenuItems.Count))
            {
                BindableApplicationBar.BindableApplicationBarMenuItem item = bindBar.MenuItems[menuItemIndex];
                // SetMenuItemCommand builds a new command and sets a fresh binding on the same
                // property, so this replaces the item's earlier command rather than adding a
                // second one.
                SetMenuItemCommand(action, item);
            }
        }

        // 目前已不再使用，使用的代码散落在各个需要AppBar的界面中
        // 使用 App.AppBarManager.ExecuteMenuItemCommand(action, 1);
        // 替代
        public void SetAppBarStyle()
        {
        }

        // 供App.AppBarManager.ChangeThemeAction方法的委托调用
        public void SetAppBarStyle(ApplicationBar bar)
        {
            // The first bar seen is kept; after that, the stored bar is styled even if a different
            // one is passed in.
            if (this.bar == null)
            {
                this.bar = bar;
            }
            // 判断当前是夜间模式还是日间模式
            #region 根据模式进行切换
            if (AppMarket.Helpers.ThemeSettings.IsDay() != "Night")
            {
                this.bar.ForegroundColor = ColorDef.AppBarForeColorInDay;
                this.bar.BackgroundColor = ColorDef.AppBarBackColorInDay;

                // The toggle is expected at index 2, so the bar must hold at least three menu
                // items.
                ApplicationBarMenuItem themeMenu = this.bar.MenuItems[2] as ApplicationBarMenuItem;
                themeMenu.Text = "夜间模式";
            }
            else
            {
                this.bar.ForegroundColor = ColorDef.AppBarForeColorInNight;
                this.bar.BackgroundColor = ColorDef.AppBarBackColorInNight;

                ApplicationBarMenuItem themeMenu = this.bar.MenuItems[2] as ApplicationBarMenuItem;
                themeMenu.Text = "日间模式";
            }
            #endregion
        }
    }
}
