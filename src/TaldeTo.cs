/*
 * Serves as the entry object for the gateway client. It keeps the transaction and statistics base
 * URLs, a proxy setting and a debug flag, and creates each service object on first use. The Login,
 * Transact, Reports, Images and Sessions getters pass this instance and the current Proxy to the
 * new service, then cache it in the matching public field; Validate gets neither. Each service
 * copies Proxy only when it is created, so a Proxy set later does not reach services that already
 * exist. UsePreconfigProxy, by contrast, is pushed to the services already created.
 */
using System.Net;
using System.Web;
using System;

namespace TaldeTo
{
    public class TaldeTo
    {
        public string _transURL = "https://trans.gateway.example";
        public string _statsURL = "https://stats.gateway.example";
        private IWebProxy _Proxy = null;
        private bool _usePreconfigProxy = false;

        public bool _Debug = false;
        public bool debug { get { return _Debug; } set { _Debug = value; } }

        public Login _Login = null;
        public Transact _Transact = null;
        public Reports _Reports = null;
        public Images _Images = null;
        public Sessions _Sessions = null;
        public Validate _Validate = null;
        public string version = "1.0.0";

        public static string default_transURL = "https://trans.gateway.example";
        public static string default_statsURL = "https://stats.gateway.example";

        public static string default_test_transURL = "http://test.gateway.example";
        public static string default_test_statsURL = "http://test.gateway.example";

        /// <summary>
        /// Blank or whitespace-only values fall back to default_transURL on both read and write, so
        /// setting "  " or null stores default_transURL and the getter never returns an empty
        /// address.
        /// </summary>
        public string transURL
        {
            get { return _transURL.Trim().Length > 0 ? _transURL : default_transURL; }
            set
            {
                string newvalue = (value == null || value.Trim().Length == 0) ? default_transURL : value;
                if (_transURL != newvalue) { _transURL = newvalue; }
            }
        }
        /// <summary>
        /// Follows the same fallback rule as transURL, using default_statsURL.
        /// </summary>
        public string statsURL
        {
            get { return _statsURL.Trim().Length > 0 ? _statsURL : default_statsURL; }
            set
            {
                string newvalue = (value == null || value.Trim().Length == 0) ? default_statsURL : value;
                if (_statsURL != newvalue) { _statsURL = newvalue; }
            }
        }
        public TaldeTo()
        { }
        /// <summary>
        /// The value is only stored here; each service reads it once, when its getter first creates
        /// it.
        /// </summary>
        public IWebProxy Proxy
        {
            get { return _Proxy; }
            set { _Proxy = value; }
        }
        /// <summary>
        /// Unlike Proxy, this setting is pushed into every service already created; services made
        /// later are not given it here. A service's setter calls back into this one, which stops
        /// once the value is already held.
        /// </summary>
        public bool UsePreconfigProxy
        {
            get { return _usePreconfigProxy; }
            set
            {
                if (_usePreconfigProxy == value) return;
                _usePreconfigProxy = value;
                // Validate has no such setting and is left out of this push.
                if (_Login != null) { _Login.UsePreconfigProxy = _usePreconfigProxy; }
                if (_Transact != null) { _Transact.UsePreconfigProxy = _usePreconfigProxy; }
                if (_Reports != null) { _Reports.UsePreconfigProxy = _usePreconfigProxy; }
                if (_Images != null) { _Images.UsePreconfigProxy = _usePreconfigProxy; }
                if (_Sessions != null) { _Sessions.UsePreconfigProxy = _usePreconfigProxy; }
            }
        }
        /// <summary>
        /// The service is created on the first read and cached in _Login. That field is public, so
        /// assigning it directly skips the proxy setup done here.
        /// </summary>
        public Login Login
        {
            get
            {
                if (_Login == null)
                {
                    _Login = new Login(this);
                    _Login.Proxy = _Proxy;
                }
                return _Login;
            }
        }
        public Transact Transact
        {
            get
            {
                if (_Transact == null)
                {
                    _Transact = new Transact(this);
                    _Transact.Proxy = _Proxy;
                }
                return _Transact;
            }
        }
        public Reports Reports
        {
            get
            {
                if (_Reports == null)
                {
                    _Reports = new Reports(this);
                    _Reports.Proxy = _Proxy;
                }
                return _Reports;
            }
        }
        public Images Images
        {
            get
            {
                if (_Images == null)
                {
                    _Images = new Images(this);
                    _Images.Proxy = _Proxy;
                }
                return _Images;
            }
        }
        public Sessions Sessions
        {
            get
            {
                if (_Sessions == null)
                {
                    _Sessions = new Sessions(this);
                    _Sessions.Proxy = _Proxy;
                }
                return _Sessions;
            }
        }
        /// <summary>
        /// Validate takes no back reference and no proxy; it only checks input formats.
        /// </summary>
        public Validate Validate
        {
            get
            {
                if (_Validate == null)
                {
                    _Validate = new Validate();
                }
                return _Validate;
            }
        }
    }
}
