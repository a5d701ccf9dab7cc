/*
 * Contract for views told when they are shown or hidden.
 */
namespace AppMarket.Views
{
    public interface IPage
    {
        void OnShow();
        void OnHide();
    }
}
