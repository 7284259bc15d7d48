namespace B1ServerWeb.documentation {
    
    
    public partial class WebForm1 {
    }
}
