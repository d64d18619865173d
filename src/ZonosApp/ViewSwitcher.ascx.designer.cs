namespace ZonosApp {
    
    /// <summary>
    /// Extensible control for ViewSwitcher.
    /// </summary>
    /// <remarks>
    /// Auto-generated. This is just a stub. Actual property names and types need to be set.
    /// </remarks>
    public partial class ViewSwitcher {
    }
}
