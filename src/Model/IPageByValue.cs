/*
 * Contract for passing a value to a target phone page.
 */
using Microsoft.Phone.Controls;

namespace AppMarket.Model
{
    public interface IPageByValue
    {
        void ByValueTo(PhoneApplicationPage targetPage, object value);
    }
}
