// Stand-in for the maker's update checker, which is not here: reads the version listed for the
// product's GUID in the product-info XML at the given address.
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Raltanex.WPFUtils.Dialogs;

namespace Raltanex.WPFUtils.Deployment
{
    public class Updater
    {
        private readonly string productInfoUrl;
        private readonly string productGuid;

        public Updater(string productInfoUrl, string productGuid)
        {
            this.productInfoUrl = productInfoUrl;
            this.productGuid = productGuid;
        }

        /// <summary>
        /// Returns the newer version after telling the user of it, or null when there is none.
        /// </summary>
        public Version CheckForNewVersionWithGUI(Version currentVersion)
        {
            string xml;
            using (WebClient client = new WebClient())
            {
                xml = client.DownloadString(productInfoUrl);
            }
            XElement product = XDocument.Parse(xml).Descendants()
                .FirstOrDefault(e => string.Equals((string)e.Attribute("Guid"), productGuid, StringComparison.OrdinalIgnoreCase));
            if (product == null || !Version.TryParse((string)product.Attribute("Version"), out Version newVersion) || newVersion <= currentVersion)
                return null;

            Application.Current.Dispatcher.Invoke(() =>
                MessageBoxWPF.ShowInfo(Application.Current.MainWindow, MessageBoxButton.OK,
                    $"A new version {newVersion} is available at {(string)product.Attribute("Url") ?? productInfoUrl}."));
            return newVersion;
        }

        public void CheckForNewVersionWithGUIAsync(Version currentVersion)
        {
            Task.Run(() =>
            {
                try
                {
                    CheckForNewVersionWithGUI(currentVersion);
                }
                catch
                {
                }
            });
        }
    }
}
