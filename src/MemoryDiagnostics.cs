/*
 * Declares an empty class whose only member is a parameterless constructor that does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Devices;
using Microsoft.Phone.Info;

namespace AppMarket
{
    public class MemoryDiagnostics
    {
        public MemoryDiagnostics()
        {
        }
    }
}
