/*
 * Serves a chart page request. Page_Load either hands one request parameter to SimpleExport and
 * stops, or reads six parameters, calls LoadStreamDocl, builds a canonical path from them with
 * GetCanonicalPath, and writes a response that embeds that path, URL-encoded, between fixed text
 * fragments. Settings such as the cache limits and expiry time are resolved through GetProperty,
 * which tries the request first, then GetPropertyFromWebConfig, then appSettings. The chart
 * control and the template list are created on first access and kept in instance fields.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web.Configuration;
using System.Xml;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.WebUI.UltraWebChart;

namespace Selnotec.Web.UI.Charting {
    #region The ChartService class
    public partial class ChartService : System.Web.UI.Page {
        internal const int CHART_WIDTH = 2048;
        internal const string CHART_DIR_NAME = "\\files\\charts\\images\\";
        internal int cacheTimeout;
        internal XmlDocument seriesXmlDocument;
        internal XmlDocument dataXmlDocument;
        internal XmlDocument placeXmlDocument;
        internal UltraChart ultraChart;
        internal ArrayList templates;
        public ChartService() {
        }

        static ChartService() {
            h.o.eh();
            h.n.eg();
            h.m.ef();
            h.l.ee();
            h.j.ec();
            h.i.eb();
            h.k.ed();
        }

        #region Private methods

        /// <summary>
        /// Nothing is cached, so each get reads appSettings again and may call Server.MapPath
        /// again.
        /// </summary>
        private string ChartPathFromWebConfig {
            get {
                string path = WebConfigurationManager.AppSettings.Get(g.ea(45));
                //If not set use the default values from the application
                if (string.IsNullOrEmpty(path)) {
                    return this.Server.MapPath(g.ea(46));
                }

                //If it is constructed relative to the application root, map it
                else if (path.StartsWith(g.ea(47))) {
                    return this.Server.MapPath(path);
                }

                //consider the value as absolute path
                else {
                    return path;
                }
            }
        }

        private string imageDirectory => g.ea(108);

        /// <summary>
        /// An absent or empty setting means true. A value that bool.TryParse rejects, such as
        /// "yes", yields false, because TryParse sets its out value to false when it fails.
        /// </summary>
        private bool ResetCache {
            get {
                string resetCache = "";
                bool bResetCache = false;

                resetCache = this.GetProperty(g.ea(49));

                if (!string.IsNullOrEmpty(resetCache)) {
                    bool.TryParse(resetCache, out bResetCache);
                }
                else {
                    bResetCache = true;
                }
                return bResetCache;
            }
        }

        /// <summary>
        /// Falls back to 120 when unset. A non-numeric value makes Convert.ToInt32 throw
        /// FormatException instead of using the default.
        /// </summary>
        private int minCache {
            get {
                string sMinCacheTime = "";
                int minCacheTime;
                sMinCacheTime = this.GetProperty(g.ea(50));

                if (!string.IsNullOrEmpty(sMinCacheTime)) {
                    minCacheTime = Convert.ToInt32(sMinCacheTime);
                }
                else {
                    minCacheTime = 120; /*minutes*/
                }
                return minCacheTime;
            }
        }

        /// <summary>
        /// Uses the same lookup as minCache with a default of 200. The two values are read
        /// independently of each other.
        /// </summary>
        private int maxCache {
            get {
                string sMaxCacheTime = "";
                int maxCacheTime;
                sMaxCacheTime = this.GetProperty(g.ea(51));

                if (!string.IsNullOrEmpty(sMaxCacheTime)) {
                    maxCacheTime = Convert.ToInt32(sMaxCacheTime);
                }
                else {
                    maxCacheTime = 200; /*minutes*/
                }
                return maxCacheTime;
            }
        }

        /// <summary>
        /// Creates the chart on first access and stores it in ultraChart, so later reads return
        /// that same instance.
        /// </summary>
        private UltraChart ultraChartLocal => this.ultraChart ?? (this.ultraChart = new UltraChart());

        /// <summary>
        /// Defaults to 5 when unset. An unparsable value gives 0, not -1, because int.TryParse
        /// overwrites the initial -1 when it fails.
        /// </summary>
        private int expireTimeMinutes {
            get {
                string expireTime = "";
                int expire = -1;
                expireTime = this.GetProperty(g.ea(52));

                if (!string.IsNullOrEmpty(expireTime)) {
                    int.TryParse(expireTime, out expire);
                }
                else {
                    expire = 5;
                }

                return expire;
            }
        }

        private XmlDocument seriesXmlDocumentLocal {
            get {
                return this.seriesXmlDocument;
            }
            set {
                this.seriesXmlDocument = value;
            }
        }

        private XmlDocument dataXmlDocumentLocal {
            get {
                return this.dataXmlDocument;
            }
            set {
                this.dataXmlDocument = value;
            }
        }

        private XmlDocument placeXmlDocumentLocal {
            get {
                return this.placeXmlDocument;
            }
            set {
                this.placeXmlDocument = value;
            }
        }

        /// <summary>
        /// Each access returns a new PaintElement, so changes made to one result are not kept.
        /// </summary>
        private PaintElement gradient => new PaintElement();

        /// <summary>
        /// Created on first access and stored in templates, so every caller shares one list.
        /// </summary>
        private ArrayList templatesLocal => this.templates ?? (this.templates = new ArrayList());

        #endregion

        #region Public Methods
        override protected void OnInit(EventArgs e) {
            base.OnInit(e);
        }

        /// <summary>
        /// A non-empty export parameter ends the request early. In that case none of the other
        /// parameters are read and none of the response fragments below are written.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            if (!string.IsNullOrEmpty(this.Request.Params.Get(g.ea(20)))) {
                this.SimpleExport(this.Request.Params.Get(g.ea(20)));
                return;
            }
            string requestType = this.Request.Params.Get(g.ea(21));
            string chartDataUrl = this.Request.Params.Get(g.ea(22));
            string definition = this.Request.Params.Get(g.ea(23));
            string ultraChartXmlDoc = this.Request.Params.Get(g.ea(24));
            string dataXmlDoc = this.Request.Params.Get(g.ea(25));
            string seriesXmlDoc = this.Request.Params.Get(g.ea(26));

            this.LoadStreamDocl();

            string canonicalPath = this.GetCanonicalPath(requestType, dataXmlDoc, seriesXmlDoc, ultraChartXmlDoc, definition, chartDataUrl);

            this.Response.Write(g.ea(27));
            this.Response.Write(g.ea(28));
            // Server.UrlEncode escapes the path before it is placed between the surrounding
            // fragments, so an ampersand in it becomes %26.
            this.Response.Write(g.ea(29) + this.Server.UrlEncode(canonicalPath) + g.ea(30));
            this.Response.Write(g.ea(31));
            this.Response.Write(g.ea(32));
        }

        /// <summary>
        /// ReadSchema lets an inline schema define the column types. Only the first table is
        /// returned, and XML that yields no tables makes Tables[0] throw.
        /// </summary>
        private DataTable RsDataXMLToDataTable(string strRSData) {
            StringReader stream = new StringReader(strRSData);
            DataSet ds = new DataSet();
            ds.ReadXml(stream, XmlReadMode.ReadSchema);
            return ds.Tables[0];
        }

        /// <summary>
        /// Lookup order is the request's combined parameters (query string, form, cookies, server
        /// variables), then GetPropertyFromWebConfig, then appSettings. An empty string at one
        /// level falls through to the next, and the final lookup may return null.
        /// </summary>
        private string GetProperty(string strProperty)
        {
            string strResult = string.Empty;

            strResult = this.Request.Params.Get(strProperty);

            //Priority to the first parameter that is found at the top of this method
            if (!string.IsNullOrEmpty(strResult)) {
                return strResult;
            }

            strResult = this.GetPropertyFromWebConfig(strProperty);
            if (!string.IsNullOrEmpty(strResult)) {
                return strResult;
            }


            strResult = WebConfigurationManager.AppSettings.Get(strProperty);

            //value retrivied from Web.Config
            return strResult;
        }
        #endregion
    }
    #endregion
}
