namespace ZonosApp {
    
    
    public partial class Contact {
    }
}
