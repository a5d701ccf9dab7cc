/*
 * Contract for objects whose page can be shown or hidden.
 */
namespace AppMarket
{
    interface IItemsVisible
    {
        void ShowPage();
        void HidePage();
    }
}
