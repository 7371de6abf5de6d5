namespace LANROTEC.LinkProxy
{
    public delegate void ErrorHandler(string message);

    /// <summary>
    /// Shared by the whole program: errors are reported through ErrorEvent.
    /// </summary>
    public class COMMON
    {
        public static readonly COMMON Instance = new COMMON();

        public event ErrorHandler ErrorEvent;
    }
}
