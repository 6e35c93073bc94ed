using System.Net;
namespace Selnotec.Workflow
{
    /// <summary>
    /// Provides access to resources identified by a URI with a specified timeout.
    /// </summary>
    public class WebClientWithTimeout : WebClient
    {
        /// <summary>
        /// The timeout is in milliseconds. The 100000 default matches the 100-second default of
        /// WebRequest.Timeout.
        /// </summary>
        private int _timeout = 100000;
        /// <summary>Initializes a new instance of the WebClientWithTimeout.</summary>
        public WebClientWithTimeout()
        {
        }

        /// <summary>Initializes a new instance of the WebClientWithTimeout class with a specified timeout.</summary>
        /// <param name="timeout">The length of time before the request times out.</param>
        public WebClientWithTimeout(int timeout)
        {
            _timeout = timeout;
        }

        /// <summary>Returns a <see cref="WebRequest"/> object for the specified resource.</summary>
        /// <returns>A new <see cref="WebRequest"/> object for the specified resource.</returns>
        /// <param name="address">A <see cref="System.Uri"/> that identifies the resource to request.</param>
        protected override WebRequest GetWebRequest(System.Uri address)
        {
            WebRequest wr = base.GetWebRequest(address);
            // Applied to every request the client creates, so each download or upload call gets
            // its own full timeout.
            wr.Timeout = _timeout;
            return wr;
        }
    }
}
