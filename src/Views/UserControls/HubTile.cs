/*
 * Wraps the toolkit HubTile: the constructor stores the main page, sets Name and attaches a
 * context menu holding the single public item, which gets no Click handler here; DynamicBackground
 * is only held.
 */
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace AppMarket.Views.UserControls
{
    /// <summary>
    /// 首页的磁贴：工具包的 HubTile 加上长按菜单里的“固定到开始屏幕”(item)，
    /// 以及自带的背景图片 DynamicBackground
    /// </summary>
    public class HubTile : Microsoft.Phone.Controls.HubTile
    {
        private MainPage mainPage;

        //固定到开始屏幕
        public MenuItem item;

        //自带的背景图片
        public ImageBrush DynamicBackground { get; set; }

        public HubTile(MainPage page, string name)
        {
            mainPage = page;
            Name = name;
            item = new MenuItem() { Header = "固定到开始屏幕" };
            ContextMenu menu = new ContextMenu();
            menu.Items.Add(item);
            ContextMenuService.SetContextMenu(this, menu);
        }
    }
}
