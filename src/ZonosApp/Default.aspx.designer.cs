namespace ZonosApp {
    
    
    public partial class _Default {
    }
}
