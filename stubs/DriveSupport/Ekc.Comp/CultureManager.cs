// Stand-in for the outside localisation component Ekc.Comp: sets the UI culture.
using System.Globalization;
using System.Threading;

namespace Ekc.Comp
{
    /// <summary>
    /// The UI culture of the application.
    /// </summary>
    public static class CultureManager
    {
        /// <summary>
        /// The UI culture of the current thread; setting it also makes it the default for new threads.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
            }
        }
    }
}
