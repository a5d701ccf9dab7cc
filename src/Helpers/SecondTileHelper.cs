/*
 * Creates, updates and looks up pinned Start tiles through ShellTile. Tiles are identified only by
 * substring matches on their NavigationUri. The URIs come from UriUtility, so a lookup finds a
 * tile only when its query text matches the one used at pin time. Each method reads
 * ShellTile.ActiveTiles afresh and keeps no state.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Shell;
using AppMarket.Views.UserControls;
namespace AppMarket.Helpers
{
    public static class SecondTileHelper
    {
        /// <summary>
        /// Maps a category tag to the URI its tile was pinned with, then updates that tile's back
        /// image. Example: the app tag gives pivot 0 and "SecondPage.xaml?id=0". A tag matching
        /// none of the four pivots leaves -1, giving "?id=-1". It returns true only when a matching
        /// tile is found and updated.
        /// </summary>
        public static bool UpdateTile(int tagid,//  id
                                    Uri  newImageUri    //  背景图片
                                    )
        {
            int pivotIndex = -1;
            if (tagid == (int)ImageListControl.CategoryImage.app)
            {
                pivotIndex = 0;
            }
            if (tagid == (int)ImageListControl.CategoryImage.game)
            {
                pivotIndex = 1;
            }
            if (tagid == (int)ImageListControl.CategoryImage.chinese)
            {
                pivotIndex = 2;
            }
            if (tagid == (int)ImageListControl.CategoryImage.bibei)
            {
                pivotIndex = 3;
            }

            // The faves, shoufa and subject checks below replace this URI with a GuessLike or
            // SubjectPage address.
            Uri uri = UriUtility.GetTileUri(pivotIndex);
            //  猜你喜欢
            if (tagid == (int)ImageListControl.CategoryImage.faves)
            {
                uri = UriUtility.GetGuessPageUri(tagid);
            }

            //  手游猛版
            if (tagid == (int)ImageListControl.CategoryImage.shoufa)
            {
                uri = UriUtility.GetSubjectPageUri((int)ImageListControl.CategoryImage.shoufa);
            }
            //  专题猛版
            if (tagid == (int)ImageListControl.CategoryImage.subject)
            {
                uri = UriUtility.GetSubjectPageUri((int)ImageListControl.CategoryImage.subject);
            }

            // Containment rather than equality, so a tile whose address holds extra text still
            // matches.
            var tile = ShellTile.ActiveTiles.FirstOrDefault<ShellTile>(
           e => e.NavigationUri.ToString().Contains(uri.ToString()));
            if (tile != null)
            {  
                // Only the back background image is supplied, so the tile's other fields keep
                // their current values.
                var tileData = new StandardTileData()
                {
                    BackBackgroundImage = newImageUri
                };
                tile.Update(tileData);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 更新主磁贴信息
        /// </summary>
        /// <param name="evaluateName"></param>
        public static bool UpdateMainTile(string evaluateName)
        {
            // The first active tile is the application's main tile; only its back text is changed.
            var tile = ShellTile.ActiveTiles.First();
            if (tile != null)
            {
                var tileData = new StandardTileData()
                {
                    BackContent = evaluateName,
                };//更新背面
                tile.Update(tileData);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false without creating anything when a tile whose address contains url is
        /// already pinned. Otherwise it pins a front-only tile.
        /// </summary>
        public static bool PinToStart(string title,     //  标题
                                    Uri imageUri,       //  图片
                                    Uri url             //  跳转
                                    )
        {
            var tileExist = ShellTile.ActiveTiles.FirstOrDefault<ShellTile>(
                    e => e.NavigationUri.ToString().Contains(url.ToString()));

            if (tileExist != null)
            {
                return false;
            }

            StandardTileData tileData = new StandardTileData()
            {
                BackgroundImage = imageUri,
                Title = title,
            };
            ShellTile.Create(url, tileData);
            return true;
        }
        /// <summary>
        /// Same duplicate check as the other overload, but it also fills the back side and sets the
        /// count to 0.
        /// </summary>
        public static bool PinToStart(string title,     //  标题
                                    Uri imageUri,       //  图片
                                    string backTitle,   //  背面标题
                                    string backContent, //  背面文本
                                    Uri backImageUri,  //  背面大图
                                    Uri url             //  跳转
                                    )
        {
            var tileExist = ShellTile.ActiveTiles.FirstOrDefault<ShellTile>(
                    e => e.NavigationUri.ToString().Contains(url.ToString()));

            if (tileExist != null)
            {
                return false;
            }

            StandardTileData tileData = new StandardTileData()
            {
                BackgroundImage = imageUri,
                Title = title,
                Count = 0,
                BackTitle = backTitle,
                BackContent = backContent,
                BackBackgroundImage = backImageUri,
            };

            ShellTile.Create(url, tileData);
            return true;
        }

        /// <summary>
        /// Matches "id=" followed by the number anywhere in the address. IsGuessTileExist tests the
        /// same fragment, so SecondPage and GuessLike tiles answer both checks alike.
        /// </summary>
        public static bool IsTileExist(int pivotIndex)
        {
            var tileExist = ShellTile.ActiveTiles.FirstOrDefault<ShellTile>(
                       e => e.NavigationUri.ToString().Contains("id=" + pivotIndex));

            if (tileExist != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Pairs with GetSubjectPageUri: index 0 for shoufa, 1 for subject.
        /// </summary>
        public static bool IsShouFaOrSubjectTileExist(int pivotItemSelectIndex)
        {
            var tileExist = ShellTile.ActiveTiles.FirstOrDefault<ShellTile>(
                       e => e.NavigationUri.ToString().Contains("pivotItemSelectIndex=" + pivotItemSelectIndex));

            if (tileExist != null)
            {
                return true;
            }
            return false;
        }

        public static bool IsGuessTileExist(int nid)
        {
            var tileExist = ShellTile.ActiveTiles.FirstOrDefault<ShellTile>(
                       e => e.NavigationUri.ToString().Contains("id=" + nid));

            if (tileExist != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches by page name because GetZiXunPageUri puts no query on this page.
        /// </summary>
        public static bool IsZiXunTileExist()
        {
            var tileExist = ShellTile.ActiveTiles.FirstOrDefault<ShellTile>(
                       e => e.NavigationUri.ToString().Contains("WebPageView.xaml"));

            if (tileExist != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Page-name match for the XianShiView tile, whose address GetXianShiUri builds.
        /// </summary>
        internal static bool IsXianShiTileExist()
        {
            var tileExist = ShellTile.ActiveTiles.FirstOrDefault<ShellTile>(
                       e => e.NavigationUri.ToString().Contains("XianShiView.xaml"));

            if (tileExist != null)
            {
                return true;
            }
            return false;
        }
    }
}
