/*
 * Builds the relative page URIs used for navigation and pinned tiles. SecondTileHelper finds tiles
 * by substring matches on these query strings, so changing a format here changes which tiles it
 * finds.
 */
using System;
using AppMarket.Views.UserControls;

namespace AppMarket
{
    public static class UriUtility
    {
        public static Uri GetXianShiUri()
        {
            return new Uri("/AppMarket;component/Views/XianShiView.xaml?type=1", UriKind.Relative);
        }
        public static Uri GetTileUri(int pivotSelect)
        {
            return new Uri("/AppMarket;component/SecondPage.xaml?id=" + pivotSelect.ToString(), UriKind.RelativeOrAbsolute);
        }
        /// <summary>
        /// Example: the subject tag gives pivotItemSelectIndex=1, and shoufa or any other id gives
        /// 0.
        /// </summary>
        public static Uri GetSubjectPageUri(int id)
        {
            int pivotItemSelectIndex = 0;
            if (id == (int)ImageListControl.CategoryImage.subject)
            {
                pivotItemSelectIndex = 1;
            }
            if (id == (int)ImageListControl.CategoryImage.shoufa)
            {
                pivotItemSelectIndex = 0;
            }

            return new Uri("/AppMarket;component/SubjectPage.xaml?pivotItemSelectIndex=" + pivotItemSelectIndex.ToString(), UriKind.RelativeOrAbsolute);
        }
        public static Uri GetGuessPageUri(int ctrlId)
        {
            return new Uri("/AppMarket;component/Views/GuessLike.xaml?id=" + ctrlId.ToString(), UriKind.RelativeOrAbsolute);
        }
        public static Uri GetZiXunPageUri()
        {
            return new Uri("/AppMarket;component/Views/WebPageView.xaml", UriKind.Relative);
        }
    }
}
