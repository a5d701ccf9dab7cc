/*
 * Two-value enum, File or Settings, naming which isolated storage target to use.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;

namespace AppMarket.Helpers
{
    public enum IsolatedStorageType
    {
        File,
        Settings
    }
}
