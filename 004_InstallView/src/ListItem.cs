namespace Install.Core.Common {
    /// <summary>
    /// One row of a list with a check box.
    /// </summary>
    public class ListItem {
        public object Item { get; set; }

        public bool IsSelected { get; set; }
    }
}
