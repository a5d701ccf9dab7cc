/*
 * Enum naming two app bar kinds, Default and CanBinding.
 */
using System.Windows;
using Microsoft.Phone.Shell;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using AppMarket.Helpers;

namespace AppMarket
{
    public enum AppBarType
    {
        Default,
        CanBinding
    }
}
