namespace EW4App.ServiceReference1 {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://data.evrelix.example/")]
    public partial class AddUpdateRecordRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public SystemType type;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string firmware;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public long serial;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public System.Nullable<System.Guid> sessionID;
        
        public AddUpdateRecordRequestBody() {
        }
        
        public AddUpdateRecordRequestBody(SystemType type, string firmware, long serial, System.Nullable<System.Guid> sessionID) {
            this.type = type;
            this.firmware = firmware;
            this.serial = serial;
            this.sessionID = sessionID;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://data.evrelix.example/")]
    public partial class ReportSensorUsageRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string baseID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public ArrayOfInt sid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public ArrayOfInt sensorNumber;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public ArrayOfInt powerOnCount;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public ArrayOfInt sensorUseTimeSeconds;
        
        public ReportSensorUsageRequestBody() {
        }
        
        public ReportSensorUsageRequestBody(string baseID, ArrayOfInt sid, ArrayOfInt sensorNumber, ArrayOfInt powerOnCount, ArrayOfInt sensorUseTimeSeconds) {
            this.baseID = baseID;
            this.sid = sid;
            this.sensorNumber = sensorNumber;
            this.powerOnCount = powerOnCount;
            this.sensorUseTimeSeconds = sensorUseTimeSeconds;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SystemType", Namespace="http://data.sensorvendor.example/")]
    public enum SystemType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Trigno = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMGworks = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sensor = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://data.sensorvendor.example/", ConfigurationName="ServiceReference1.WebServiceSoap")]
    public interface WebServiceSoap {
        [System.ServiceModel.OperationContractAttribute(Action="http://data.sensorvendor.example/AddUpdateRecord", ReplyAction="*")]
        EW4App.ServiceReference1.AddUpdateRecordResponse AddUpdateRecord(EW4App.ServiceReference1.AddUpdateRecordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://data.sensorvendor.example/GetCurrentEMGworksVersion", ReplyAction="*")]
        EW4App.ServiceReference1.GetCurrentEMGworksVersionResponse GetCurrentEMGworksVersion(EW4App.ServiceReference1.GetCurrentEMGworksVersionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://data.sensorvendor.example/ReportEW4Usage", ReplyAction="*")]
        EW4App.ServiceReference1.ReportEW4UsageResponse ReportEW4Usage(EW4App.ServiceReference1.ReportEW4UsageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://data.sensorvendor.example/ReportSensorUsage", ReplyAction="*")]
        EW4App.ServiceReference1.ReportSensorUsageResponse ReportSensorUsage(EW4App.ServiceReference1.ReportSensorUsageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://data.sensorvendor.example/GetCalibrationCode", ReplyAction="*")]
        EW4App.ServiceReference1.GetCalibrationCodeResponse GetCalibrationCode(EW4App.ServiceReference1.GetCalibrationCodeRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WebServiceSoapClient : System.ServiceModel.ClientBase<WebServiceSoap>, WebServiceSoap {
        
        public WebServiceSoapClient() {
        }
        
        public WebServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WebServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WebServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WebServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EW4App.ServiceReference1.AddUpdateRecordResponse EW4App.ServiceReference1.WebServiceSoap.AddUpdateRecord(EW4App.ServiceReference1.AddUpdateRecordRequest request) {
            return base.Channel.AddUpdateRecord(request);
        }
        
        public System.Guid AddUpdateRecord(SystemType type, string firmware, long serial, System.Nullable<System.Guid> sessionID) {
            EW4App.ServiceReference1.AddUpdateRecordRequest inValue = new EW4App.ServiceReference1.AddUpdateRecordRequest();
            inValue.Body = new AddUpdateRecordRequestBody();
            inValue.Body.type = type;
            inValue.Body.firmware = firmware;
            inValue.Body.serial = serial;
            inValue.Body.sessionID = sessionID;
            EW4App.ServiceReference1.AddUpdateRecordResponse retVal = ((EW4App.ServiceReference1.WebServiceSoap)(this)).AddUpdateRecord(inValue);
            return retVal.Body.AddUpdateRecordResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EW4App.ServiceReference1.GetCurrentEMGworksVersionResponse EW4App.ServiceReference1.WebServiceSoap.GetCurrentEMGworksVersion(EW4App.ServiceReference1.GetCurrentEMGworksVersionRequest request) {
            return base.Channel.GetCurrentEMGworksVersion(request);
        }
        
        public string GetCurrentEMGworksVersion() {
            EW4App.ServiceReference1.GetCurrentEMGworksVersionRequest inValue = new EW4App.ServiceReference1.GetCurrentEMGworksVersionRequest();
            inValue.Body = new GetCurrentEMGworksVersionRequestBody();
            EW4App.ServiceReference1.GetCurrentEMGworksVersionResponse retVal = ((EW4App.ServiceReference1.WebServiceSoap)(this)).GetCurrentEMGworksVersion(inValue);
            return retVal.Body.GetCurrentEMGworksVersionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EW4App.ServiceReference1.ReportEW4UsageResponse EW4App.ServiceReference1.WebServiceSoap.ReportEW4Usage(EW4App.ServiceReference1.ReportEW4UsageRequest request) {
            return base.Channel.ReportEW4Usage(request);
        }
        
        public void ReportEW4Usage(int version, string data) {
            EW4App.ServiceReference1.ReportEW4UsageRequest inValue = new EW4App.ServiceReference1.ReportEW4UsageRequest();
            inValue.Body = new ReportEW4UsageRequestBody();
            inValue.Body.version = version;
            inValue.Body.data = data;
            EW4App.ServiceReference1.ReportEW4UsageResponse retVal = ((EW4App.ServiceReference1.WebServiceSoap)(this)).ReportEW4Usage(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EW4App.ServiceReference1.ReportSensorUsageResponse EW4App.ServiceReference1.WebServiceSoap.ReportSensorUsage(EW4App.ServiceReference1.ReportSensorUsageRequest request) {
            return base.Channel.ReportSensorUsage(request);
        }
        
        public void ReportSensorUsage(string baseID, ArrayOfInt sid, ArrayOfInt sensorNumber, ArrayOfInt powerOnCount, ArrayOfInt sensorUseTimeSeconds) {
            EW4App.ServiceReference1.ReportSensorUsageRequest inValue = new EW4App.ServiceReference1.ReportSensorUsageRequest();
            inValue.Body = new ReportSensorUsageRequestBody();
            inValue.Body.baseID = baseID;
            inValue.Body.sid = sid;
            inValue.Body.sensorNumber = sensorNumber;
            inValue.Body.powerOnCount = powerOnCount;
            inValue.Body.sensorUseTimeSeconds = sensorUseTimeSeconds;
            EW4App.ServiceReference1.ReportSensorUsageResponse retVal = ((EW4App.ServiceReference1.WebServiceSoap)(this)).ReportSensorUsage(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EW4App.ServiceReference1.GetCalibrationCodeResponse EW4App.ServiceReference1.WebServiceSoap.GetCalibrationCode(EW4App.ServiceReference1.GetCalibrationCodeRequest request) {
            return base.Channel.GetCalibrationCode(request);
        }
        
        public string GetCalibrationCode(int sid) {
            EW4App.ServiceReference1.GetCalibrationCodeRequest inValue = new EW4App.ServiceReference1.GetCalibrationCodeRequest();
            inValue.Body = new GetCalibrationCodeRequestBody();
            inValue.Body.sid = sid;
            EW4App.ServiceReference1.GetCalibrationCodeResponse retVal = ((EW4App.ServiceReference1.WebServiceSoap)(this)).GetCalibrationCode(inValue);
            return retVal.Body.GetCalibrationCodeResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfInt", Namespace="http://data.evrelix.example/", ItemName="int")]
    [System.SerializableAttribute()]
    public class ArrayOfInt : System.Collections.Generic.List<int> {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddUpdateRecordRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddUpdateRecord", Namespace="http://data.sensorvendor.example/", Order=0)]
        public EW4App.ServiceReference1.AddUpdateRecordRequestBody Body;
        
        public AddUpdateRecordRequest() {
        }
        
        public AddUpdateRecordRequest(EW4App.ServiceReference1.AddUpdateRecordRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddUpdateRecordResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddUpdateRecordResponse", Namespace="http://data.sensorvendor.example/", Order=0)]
        public EW4App.ServiceReference1.AddUpdateRecordResponseBody Body;
        
        public AddUpdateRecordResponse() {
        }
        
        public AddUpdateRecordResponse(EW4App.ServiceReference1.AddUpdateRecordResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://data.evrelix.example/")]
    public partial class AddUpdateRecordResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public System.Guid AddUpdateRecordResult;
        
        public AddUpdateRecordResponseBody() {
        }
        
        public AddUpdateRecordResponseBody(System.Guid AddUpdateRecordResult) {
            this.AddUpdateRecordResult = AddUpdateRecordResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCurrentEMGworksVersionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCurrentEMGworksVersion", Namespace="http://data.sensorvendor.example/", Order=0)]
        public EW4App.ServiceReference1.GetCurrentEMGworksVersionRequestBody Body;
        
        public GetCurrentEMGworksVersionRequest() {
        }
        
        public GetCurrentEMGworksVersionRequest(EW4App.ServiceReference1.GetCurrentEMGworksVersionRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://data.evrelix.example/")]
    public partial class GetCurrentEMGworksVersionRequestBody {
        
        public GetCurrentEMGworksVersionRequestBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCurrentEMGworksVersionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCurrentEMGworksVersionResponse", Namespace="http://data.sensorvendor.example/", Order=0)]
        public EW4App.ServiceReference1.GetCurrentEMGworksVersionResponseBody Body;
        
        public GetCurrentEMGworksVersionResponse() {
        }
        
        public GetCurrentEMGworksVersionResponse(EW4App.ServiceReference1.GetCurrentEMGworksVersionResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://data.evrelix.example/")]
    public partial class GetCurrentEMGworksVersionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetCurrentEMGworksVersionResult;
        
        public GetCurrentEMGworksVersionResponseBody() {
        }
        
        public GetCurrentEMGworksVersionResponseBody(string GetCurrentEMGworksVersionResult) {
            this.GetCurrentEMGworksVersionResult = GetCurrentEMGworksVersionResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ReportEW4UsageRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReportEW4Usage", Namespace="http://data.sensorvendor.example/", Order=0)]
        public EW4App.ServiceReference1.ReportEW4UsageRequestBody Body;
        
        public ReportEW4UsageRequest() {
        }
        
        public ReportEW4UsageRequest(EW4App.ServiceReference1.ReportEW4UsageRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://data.evrelix.example/")]
    public partial class ReportEW4UsageRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int version;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string data;
        
        public ReportEW4UsageRequestBody() {
        }
        
        public ReportEW4UsageRequestBody(int version, string data) {
            this.version = version;
            this.data = data;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ReportEW4UsageResponse {
        
        public ReportEW4UsageResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ReportSensorUsageRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReportSensorUsage", Namespace="http://data.sensorvendor.example/", Order=0)]
        public EW4App.ServiceReference1.ReportSensorUsageRequestBody Body;
        
        public ReportSensorUsageRequest() {
        }
        
        public ReportSensorUsageRequest(EW4App.ServiceReference1.ReportSensorUsageRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ReportSensorUsageResponse {
        
        public ReportSensorUsageResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCalibrationCodeRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCalibrationCode", Namespace="http://data.sensorvendor.example/", Order=0)]
        public EW4App.ServiceReference1.GetCalibrationCodeRequestBody Body;
        
        public GetCalibrationCodeRequest() {
        }
        
        public GetCalibrationCodeRequest(EW4App.ServiceReference1.GetCalibrationCodeRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://data.evrelix.example/")]
    public partial class GetCalibrationCodeRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int sid;
        
        public GetCalibrationCodeRequestBody() {
        }
        
        public GetCalibrationCodeRequestBody(int sid) {
            this.sid = sid;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCalibrationCodeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCalibrationCodeResponse", Namespace="http://data.sensorvendor.example/", Order=0)]
        public EW4App.ServiceReference1.GetCalibrationCodeResponseBody Body;
        
        public GetCalibrationCodeResponse() {
        }
        
        public GetCalibrationCodeResponse(EW4App.ServiceReference1.GetCalibrationCodeResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://data.evrelix.example/")]
    public partial class GetCalibrationCodeResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetCalibrationCodeResult;
        
        public GetCalibrationCodeResponseBody() {
        }
        
        public GetCalibrationCodeResponseBody(string GetCalibrationCodeResult) {
            this.GetCalibrationCodeResult = GetCalibrationCodeResult;
        }
    }
}
