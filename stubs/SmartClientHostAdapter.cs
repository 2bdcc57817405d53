// Plain stand-in for the suite's smart-client host, which is not rebuilt here. The cookie that the
// host hands to CreateRootElement is the host's Window.
using System.Windows;

namespace Talrotro.Util.ServiceAdapters
{
    /// <summary>
    /// Adapts the host window that the cookie names.
    /// </summary>
    public class SmartClientHostAdapter
    {
        private readonly Window _window;

        /// <summary>
        /// The cookie is the host's Window.
        /// </summary>
        public SmartClientHostAdapter(object cookie)
        {
            _window = cookie as Window;
        }

        /// <summary>
        /// The Office application the host runs in.
        /// </summary>
        public string OfficeApplicationMoniker
        {
            get { return "Excel.Application"; }
        }

        /// <summary>
        /// Closes the host window.
        /// </summary>
        public void Close(bool force)
        {
            if (_window != null)
                _window.Close();
        }
    }
}
