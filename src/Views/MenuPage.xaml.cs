using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace AppMarket.Views
{
}
