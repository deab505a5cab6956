// Stand-in helper shared by the Google.Apis.<X> client stand-ins in this folder (those packages are not served here):
// it builds each service's BaseUri and the requests' parameters, on the real Google.Apis core; requests go to the service's BaseUri.

using System;
using System.Configuration;
using Google.Apis.Discovery;

namespace Google.Apis.Clients
{
    /// <summary>
    /// Works out the root address the client stand-ins send their requests to.
    /// By default this is Google's own address. When the application setting
    /// <c>GoogleApiBaseUri</c> is present (for example "https://127.0.0.1:8443/"),
    /// it replaces the scheme and host part; the service path ("calendar/v3/", ...) is kept.
    /// An explicit <c>BaseClientService.Initializer.BaseUri</c> still wins over both.
    /// </summary>
    internal static class GoogleApiEndpoint
    {
        /// <summary>The appSettings key read by <see cref="Resolve"/>.</summary>
        internal const string SettingKey = "GoogleApiBaseUri";

        /// <summary>
        /// Returns <paramref name="defaultRoot"/> + <paramref name="servicePath"/>, or
        /// &lt;GoogleApiBaseUri&gt; + <paramref name="servicePath"/> when that setting is present.
        /// </summary>
        internal static string Resolve(string defaultRoot, string servicePath)
        {
            string root = ReadSetting();
            if (string.IsNullOrWhiteSpace(root))
            {
                root = defaultRoot;
            }
            root = root.Trim();
            if (!root.EndsWith("/", StringComparison.Ordinal))
            {
                root += "/";
            }
            return root + servicePath.TrimStart('/');
        }

        /// <summary>A request parameter as the requests of the stand-ins register it.</summary>
        internal static Parameter Param(string name, string type, bool required, string defaultValue = null)
        {
            return new Parameter { Name = name, ParameterType = type, IsRequired = required, DefaultValue = defaultValue };
        }

        private static string ReadSetting()
        {
            try
            {
                return ConfigurationManager.AppSettings[SettingKey];
            }
            catch (ConfigurationErrorsException)
            {
                // A broken configuration file must not stop the client from being created.
                return null;
            }
        }
    }
}
