namespace OTABlockForWebUpdateUnblock.PicassoDirectService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PicassoDirectClient : System.ServiceModel.ClientBase<OTABlockForWebUpdateUnblock.PicassoDirectService.IPicassoDirect> {
        
        public PicassoDirectClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string OTA_BlockHotel(string hotelCode, string uniqueID, string reason) {
            return base.Channel.OTA_BlockHotel(hotelCode, uniqueID, reason);
        }
        
        public string OTA_RemoveBlockOnHotel(string hotelCode, string uniqueID) {
            return base.Channel.OTA_RemoveBlockOnHotel(hotelCode, uniqueID);
        }
    }
}
