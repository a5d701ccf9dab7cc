/*
 * Two-value enum, Default or Dynamic, naming a tile's display mode.
 */
using Microsoft.Phone.Shell;

namespace AppMarket.Helpers
{
    public enum TileDisplayType
    {
        Default,
        Dynamic
    }
}
