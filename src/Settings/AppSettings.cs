using System;
using System.IO;
using System.Xml.Serialization;

namespace EclipseDeveloper.Settings
{
    /// <summary>
    /// The paths of the maps that raw data may point into, read from AppSettings.xml beside the
    /// library. A relative path is taken from that folder.
    /// </summary>
    public class AppSettings
    {
        private static AppSettings _settings;
        private string _mainmenumap;
        private string _sharedmap;
        private string _singleplayersharedmap;

        public static AppSettings Settings
        {
            get { return _settings; }
        }
        public string Mainmenu_Map
        {
            get { return _mainmenumap; }
            set { _mainmenumap = value; }
        }
        public string Shared_Map
        {
            get { return _sharedmap; }
            set { _sharedmap = value; }
        }
        public string SinglePlayerShared_Map
        {
            get { return _singleplayersharedmap; }
            set { _singleplayersharedmap = value; }
        }

        public static void LoadSettings()
        {
            // CodeBase is where the library was loaded from, also when it runs from a shadow copy.
            string folder = Path.GetDirectoryName(new Uri(typeof(AppSettings).Assembly.CodeBase).LocalPath);
            using (FileStream file = File.OpenRead(Path.Combine(folder, "AppSettings.xml")))
                _settings = (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(file);
            _settings.Mainmenu_Map = Path.Combine(folder, _settings.Mainmenu_Map);
            _settings.Shared_Map = Path.Combine(folder, _settings.Shared_Map);
            _settings.SinglePlayerShared_Map = Path.Combine(folder, _settings.SinglePlayerShared_Map);
        }
    }
}
