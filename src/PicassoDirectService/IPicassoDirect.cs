namespace OTABlockForWebUpdateUnblock.PicassoDirectService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://picassodirecthost.pelsadex.dk", ConfigurationName="PicassoDirectService.IPicassoDirect")]
    public interface IPicassoDirect {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/GetCurrentServiceRequests", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/GetCurrentServiceRequestsResponse")]
        string[] GetCurrentServiceRequests();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_TestHotel", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_TestHotelResponse")]
        string OTA_TestHotel(string hotelCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_BlockHotel", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_BlockHotelResponse")]
        string OTA_BlockHotel(string hotelCode, string uniqueID, string reason);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_RemoveBlockOnHotel", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_RemoveBlockOnHotelResponse")]
        string OTA_RemoveBlockOnHotel(string hotelCode, string uniqueID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/PutXmlString", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/PutXmlStringResponse")]
        string PutXmlString(string aMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/PutPortalMessage", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/PutPortalMessageResponse")]
        System.Xml.Linq.XElement PutPortalMessage(System.Xml.Linq.XElement aMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/ForwardXmlString", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/ForwardXmlStringResponse")]
        string ForwardXmlString(string xmlString);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/PicassoOutBoundXML", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/PicassoOutBoundXMLResponse")]
        string PicassoOutBoundXML(string AHotelCode, string xmlString);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_UserPing", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_UserPingResponse")]
        string OTA_UserPing(string hotelCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_CloseInterfaceFor", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_CloseInterfaceForResponse")]
        string OTA_CloseInterfaceFor(string hotelCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_OpenInterfaceFor", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_OpenInterfaceForResponse")]
        string OTA_OpenInterfaceFor(string hotelCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelResNotif", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelResNotifResponse")]
        string OTA_HotelResNotif(string AHotelCode, int AReferenceNumber, int AGuestNumber, int AAction, System.DateTime CancellationDate, System.DateTime FromDate, int CancellationCodeNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelInvCountNotif", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelInvCountNotifResponse")]
        string OTA_HotelInvCountNotif(string AHotelCode, string ADeltas, int ASpecificRateLevelId, int SyncRequestId, bool ASpecified, bool AGroup, int AGroupAction);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelInvAdjust", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelInvAdjustResponse")]
        string OTA_HotelInvAdjust(string AHotelCode, string ADeltas, bool AGroup, string AAdjustReason, string APromotionCode, bool AOneRecordPerDay, int AGroupAction);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelRateAmountNotif", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelRateAmountNotifResponse")]
        string OTA_HotelRateAmountNotif(string AHotelCode, string ADeltas, bool AGroup, int ASyncRequestId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelBookingRuleNotif", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelBookingRuleNotifResponse")]
        string OTA_HotelBookingRuleNotif(string AHotelCode, string ADeltas, bool AGroup, int ASyncRequestId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelAvailNotif", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelAvailNotifResponse")]
        string OTA_HotelAvailNotif(string AHotelCode, string ADeltas, int SpecificRateLevelId, int ASyncRequestId, bool ASpecified);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelGetMsg", ReplyAction="http://picassodirecthost.pelsadex.dk/IPicassoDirect/OTA_HotelGetMsgResponse")]
        string OTA_HotelGetMsg(string AHotelCode, string ACRSConfirmationNumber, string ACRSLegNumber, string ARequestorCode, int AMsgAction);
    }
}
