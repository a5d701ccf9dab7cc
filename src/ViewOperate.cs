/*
 * Manages the app's start-screen tiles through the phone shell. ExistPin reports whether any
 * pinned tile points at a navigation address. PinToStart creates a tile for an address and
 * replaces any tile already pinned there. Both scan ShellTile.ActiveTiles, but ExistPin matches on
 * a substring of each tile's address while PinToStart needs exact equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Shell;

namespace AppMarket
{
    public class ViewOperate
    {
        /// <summary>
        /// Because matching is by substring, url "/A.xaml" also finds a tile whose address is
        /// "/A.xaml?id=5".
        /// </summary>
        public static bool ExistPin(string url)
        {
            ShellTile pintile = null;
            IEnumerator<ShellTile> enumerator =  ShellTile.ActiveTiles.GetEnumerator();
            while(enumerator.MoveNext())
            {
                ShellTile tile = enumerator.Current;
                if (tile.NavigationUri.ToString().Contains(url))
                {
                    pintile = tile;
                }
            }

            if (pintile != null)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// image, backImage and url are parsed as relative URIs, so passing an absolute address
        /// makes the Uri constructor throw.
        /// </summary>
        public static void PinToStart(string title,string image,string backTitle,string backContent,string backImage,string url)
        {
            IEnumerator<ShellTile> enumerator = ShellTile.ActiveTiles.GetEnumerator();
            ShellTile pintile = null;
            while (enumerator.MoveNext())  
            {
                ShellTile tile = enumerator.Current;
                // Only an exact address match is replaced. A tile with the same page but different
                // query text is kept, and Create may then still throw.
                if (tile.NavigationUri.ToString() == url)
                {
                    pintile = tile;
                }
            }

            // ShellTile.Create throws if a tile with the same address is already pinned, so the
            // existing one goes first.
            if (pintile != null)
            {
                pintile.Delete();
            }

            StandardTileData tiledata = new StandardTileData();
            tiledata.BackgroundImage = new Uri(image, UriKind.Relative);
            tiledata.Title = title;
            // A count of 0 shows no number badge on the tile.
            tiledata.Count = 0;
            tiledata.BackTitle = backTitle;
            tiledata.BackContent = backContent;
            tiledata.BackBackgroundImage = new Uri(backImage, UriKind.Relative);

            ShellTile.Create(new Uri(url, UriKind.Relative), tiledata);
        }
    }
}
