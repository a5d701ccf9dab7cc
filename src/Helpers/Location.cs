/*
 * Reports the device's position from a GeoCoordinateWatcher and turns a position into a city and
 * region through a reverse-geocoding web request. GetLocation starts the watcher once. Each
 * position change is formatted into the shared locations array on the UI dispatcher and raised
 * through GetPositionCompleted. A caller can pass that array to GetCity, whose download completion
 * parses the JSON reply into a LocationInfo raised through GetCityName. Status changes only fill
 * text, and only readiness is reported through GetStatus.
 */
using System;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;

namespace AppMarket.Helpers
{
    public class Location
    {
        /// <summary>
        /// Subscribers receive the shared locations array, with longitude at index 0 and latitude
        /// at index 1, each formatted to three decimals.
        /// </summary>
        public  delegate void  PositionChangedHandle(object sender,string[] locations);
        public  delegate void  CityHandle(LocationInfo locationInfo);
        public delegate void LocationStatusHandle(string message,bool result);

        public event PositionChangedHandle GetPositionCompleted;
        public event LocationStatusHandle GetStatus;
        public event CityHandle GetCityName;

        /// <summary>
        /// Created on the first GetLocation call only, so repeated calls neither attach a second
        /// set of handlers nor restart it.
        /// </summary>
        private GeoCoordinateWatcher watcher;
        /// <summary>
        /// Holds the message for the most recent status change; callers can read it at any time.
        /// </summary>
        public string text;
        /// <summary>
        /// Overwritten on every position change, and the same array instance is handed to
        /// subscribers, so a reference they keep shows later positions too.
        /// </summary>
        public string[] locations;
        public Location()
        {
            locations = new string[2];
        }
        public void GetLocation()
        {
            if (watcher == null)
            {
                watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
                // MovementThreshold is in metres, so position events follow only once the device
                // has moved at least 20 metres from the last reported point.
                watcher.MovementThreshold = 20;
                watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(watcher_PositionChanged);
                watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(watcher_StatusChanged);

                watcher.Start();
            }
            
        }

        /// <summary>
        /// Turns each watcher status into a user-facing message; a Disabled status is split into
        /// denied permission versus the service being unavailable.
        /// </summary>
        void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            switch (e.Status)
            {
                case GeoPositionStatus.Disabled:
                    // Only the Ready branch raises GetStatus; the other branches just set text.
                    if (watcher.Permission == GeoPositionPermission.Denied)
                        text = "对位置服务的访问被拒绝!";
                    else
                        text = "当前设备的位置服务不可用!";
                    break;
                case GeoPositionStatus.Initializing:
                    text = "位置服务正在尝试访问数据!";  
                    break;
                case GeoPositionStatus.NoData:
                    text = "位置传感器可以访问,但服务无法解析位置数据!";  
                    break;
                case GeoPositionStatus.Ready:
                    text = "位置服务已启用并且已准备就绪!";
                    if (GetStatus != null)
                    {
                        GetStatus(text, true);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The update and the event are both dispatched to the UI thread, so subscribers may touch
        /// UI elements directly. Example: latitude 39.90421 is stored as "39.904".
        /// </summary>
        void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
            locations[0] = e.Position.Location.Longitude.ToString("0.000");
            locations[1] = e.Position.Location.Latitude.ToString("0.000");
            if (GetPositionCompleted != null)
            {
                this.GetPositionCompleted(this,locations);
            }
            });
        }

        /// <summary>
        /// 匹配城市
        /// </summary>
        public void GetCity(string[] locations)
        {
            // The query takes latitude first, so index 1 (latitude) comes before index 0
            // (longitude); results are requested in Chinese.
            string requestUri=string.Format("http://maps.google.com/maps/api/geocode/json?latlng={0},{1}&language=zh-CN&sensor=false",locations[1],locations[0]);
            WebClient client = new WebClient();
            client.DownloadStringAsync(new Uri(requestUri, UriKind.Absolute));
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
        }

        /// <summary>
        /// Does nothing on a download error. City or region stays null when no address component
        /// has the matching type, because the null-conditional lookup returns null before the
        /// string cast.
        /// </summary>
        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                JObject jsonMap = JObject.Parse(e.Result);
                // City and region are the first result's address components typed locality and
                // administrative_area_level_1; with no result nothing is raised.
                JToken address = jsonMap["results"].First;
                if (address == null) return;
                string cityName = (string)address["address_components"].FirstOrDefault(c => c["types"].Any(t => (string)t == "locality"))?["short_name"];
                string region = (string)address["address_components"].FirstOrDefault(c => c["types"].Any(t => (string)t == "administrative_area_level_1"))?["short_name"];
                LocationInfo locationInfo = new LocationInfo { City = cityName, Region = region };
                if (GetCityName != null)
                {
                    this.GetCityName(locationInfo);
                }
            }
        }

        public void WatcherStop()
        {
            watcher.Stop();
        }
    }
}
