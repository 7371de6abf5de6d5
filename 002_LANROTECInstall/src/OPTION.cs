namespace LANROTEC.Install
{
    /// <summary>
    /// What the reinstall page does with the ticked installed programs.
    /// </summary>
    public enum OPTION
    {
        REDO,
        UPDATE,
        AUTORUN,
        REMOVE
    }
}
