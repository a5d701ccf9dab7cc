/*
 * Single-method callback that receives a finished BitmapImage.
 */
using System.Windows.Media.Imaging;

namespace AppMarket
{
    public interface IRequestImage
    {
        void Completed(BitmapImage bmp);
    }
}
