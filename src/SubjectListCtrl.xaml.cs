/*
 * Shows a list of subjects in one of two modes chosen by IsShouFa, and navigates to a page for an
 * item when it is tapped or its image button is clicked. The typed AppendItem overloads wrap each
 * record for display and also keep the raw record in a matching list. Ids carried by buttons are
 * resolved back to records through those lists. Selection plays a fly-out animation on the item's
 * name text, navigates only when that animation calls back, and clears the selection so the same
 * item can be picked again.
 */
using AppMarket.Helpers;
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using AppMarket.Model;

namespace AppMarket
{
    public partial class SubjectListCtrl : UserControl
    {
        /// <summary>
        /// Owning page whose NavigationService performs the navigation in Navigate.
        /// </summary>
        PhoneApplicationPage m_page;
        /// <summary>
        /// Must match the AppendItem overload in use, because the selection handler casts the added
        /// item to SubjectData or ShouFaSubjectData based on this flag.
        /// </summary>
        public bool IsShouFa { get; set; }
        public SubjectListCtrl(PhoneApplicationPage page)
        {
            InitializeComponent();
            m_page = page;
        }

        /// <summary>
        /// Raw records kept alongside the wrapped list items and searched linearly by
        /// GetSubjectById and GetShouFaItemById.
        /// </summary>
        List<Subject> m_listSub = new List<Subject>();
        List<ShouFaItemData> m_listShouFaSub = new List<ShouFaItemData>();
        public void AppendItem(Subject item)
        {
            SubjectData data = new SubjectData(item);
            m_listSub.Add(item);
            this.listBox.Items.Add(data);
        }
        public void AppendItem(ShouFaItemData item)
        {
            ShouFaSubjectData data = new ShouFaSubjectData(item);
            m_listShouFaSub.Add(item);
            this.listBox.Items.Add(data);
        }

        /// <summary>
        /// Adds an object without recording it in either lookup list, so a button id on it cannot
        /// be resolved to a record.
        /// </summary>
        public void AppendItem(object objItem)
        {
            this.listBox.Items.Add(objItem);
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            listBox.Width = e.NewSize.Width;
            listBox.Height = e.NewSize.Height;
        }
        public class NavigateToAppDetailEva
        {
            public string AppName { get; set; }
            public string AppId { get; set; }
            public string AppVersion { get; set; }
            public string Level { get; set; }
            public string Price { get; set; }
            public int Free { get; set; }
            public ulong ResourceID { get; set; }
        }
        public enum NavigateType
        {
            Default,
            ShouFa,
        }
        /// <summary>
        /// Navigates through the application's root frame rather than m_page. Price, AppVersion and
        /// AppName are escaped, while AppId and Level are inserted as they are. After navigating, a
        /// click statistic is reported as srpcl followed by the resource id, so ResourceID 42 gives
        /// srpcl42. An exception at any step skips everything after it.
        /// </summary>
        private void NavigateAppDetailPage(NavigateToAppDetailEva data)
        {
            try
            {
                try
                {
                    string sUrl = "/Views/ResourceDetailPage.xaml?guid=" + data.AppId + "&level=" + data.Level + "&price=" + Uri.EscapeDataString(data.Price) + "&free=" + (data.Free).ToString();
                    sUrl += "&version=" + Uri.EscapeDataString(data.AppVersion);
                    sUrl += "&appname=" + Uri.EscapeDataString(data.AppName);
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri(sUrl, UriKind.Relative));

                    string strStat = string.Format("srpcl{0}",
                      Convert.ToString(data.ResourceID));
                    StatReport.Instance().StatClick(strStat);
                }
                catch (Exception ex)
                {
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Picks the target page by type, then appends date, view count, id and description as
        /// unescaped query values. For example, name A, date D, view count 5 and id 7 in Default
        /// mode give /SubjectResourcePage.xaml?name=A&amp;date=D&amp;viewnum=5&amp;id=7&amp;desc=
        /// followed by the description.
        /// </summary>
        private void Navigate(string strName, string strDate, int nViewNum, string strId, string strInfo, NavigateType type)
        {
            try
            {
                string sUrl;
                if (type == NavigateType.Default)
                {
                    sUrl = "/SubjectResourcePage.xaml?name=" + strName;
                }
                else
                {
                    sUrl = "/Views/NewestAppPageView.xaml?name=" + strName;
                }
                sUrl += "&date=" + strDate;
                sUrl += "&viewnum=" + nViewNum.ToString();
                sUrl += "&id=" + strId;
                sUrl += "&desc=" + strInfo;

                m_page.NavigationService.Navigate(new Uri(sUrl, UriKind.Relative));
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Converts strId on every comparison and returns null when nothing matches. A non-numeric
        /// strId makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private Subject GetSubjectById(string strId)
        {
            for (int i = 0; i < m_listSub.Count(); i++)
            {
                if (m_listSub[i].id == Convert.ToInt32(strId))
                {
                    return m_listSub[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first record whose AppId equals strId, or null when none does.
        /// </summary>
        private ShouFaItemData GetShouFaItemById(string strId)
        {
            for (int i = 0; i < m_listShouFaSub.Count(); i++)
            {
                if (m_listShouFaSub[i].AppId == strId)
                {
                    return m_listShouFaSub[i];
                }
            }
            return null;
        }
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only a single added item is handled. Clearing SelectedItem below raises this
                // handler again with no added items, which the Count check ignores.
                if (e.AddedItems != null)
                {
                    if (e.AddedItems.Count == 1)
                    {
                        ListBox listbox = sender as ListBox;

                        // Finds the name TextBlock in the selected item's template. If none is
                        // found, no animation runs and no navigation happens.
                        TextBlock txtName = ItemsControlEx.GetElementFromCurrItemTemplate<TextBlock>(
                            listbox, "subjectname");

                        if (txtName != null)
                        {
                            var itemFlyInAndOutAnimations = new ItemFlyInAndOutAnimations();
                            // Navigation runs in the completion callback. The closure captures e,
                            // so the selected item is still available after SelectedItem has been
                            // cleared.
                            itemFlyInAndOutAnimations.ItemFlyOut(txtName, () =>
                            { 
                                if (!IsShouFa)
                                {
                                    SubjectData data;
                                    data = (SubjectData)e.AddedItems[0];
                                    Navigate(data.m_subData.name, data.m_subData.date, data.m_subData.viewnum, data.m_subData.id.ToString(),
                                        data.m_subData.info, NavigateType.Default);
                                }
                                else
                                {
                                    ShouFaSubjectData data;
                                    data = (ShouFaSubjectData)e.AddedItems[0];
                                    ShouFaItemData shouFaItemData = GetShouFaItemById(data.BtnId);
                                    Navigate(shouFaItemData.ShouFaName, shouFaItemData.ShouFaDate, shouFaItemData.ViewNum, shouFaItemData.AppId,
                                        shouFaItemData.NewestDes, NavigateType.ShouFa);
                                }
                            });
                        } 

                        // Cleared at once so the same item can be selected again; the pending
                        // callback still holds the original AddedItems.
                        this.listBox.SelectedItem = null;
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// ButtonId is expected to carry the BtnId text and is looked up in the list for the
        /// current mode.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ImageButton btn = (ImageButton)sender;

                if (!IsShouFa)
                {
                    Subject subject = GetSubjectById(btn.ButtonId);

                    Navigate(subject.name, subject.date, subject.viewnum, subject.id.ToString(),
                        subject.info, NavigateType.Default);
                }
                else
                {
                    ShouFaItemData data = GetShouFaItemById(btn.ButtonId);

                    Navigate(data.ShouFaName, data.ShouFaDate, data.ViewNum, data.AppId, data.NewestDes, NavigateType.ShouFa);
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        public bool ShouFaSubjectVisiable { get; set; }

        private void Canvas_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

        }
    }
}
