using System.Windows.Threading;

namespace LANROTEC.LinkProxy
{
    /// <summary>
    /// The LinkProxy core as the UI sees it.
    /// </summary>
    public class LPCoreService
    {
        /// <summary>
        /// The window's dispatcher, for updates onto the UI thread.
        /// </summary>
        public Dispatcher ViewDispatcher
        {
            get;
            set;
        }

        /// <summary>
        /// The main window's DataContext.
        /// </summary>
        public LPManager mLPManager = new LPManager();
    }

    public class LPManager
    {
    }
}
