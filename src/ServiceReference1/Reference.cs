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
}
