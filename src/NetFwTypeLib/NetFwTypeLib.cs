/*
 * Declares part of the Windows Firewall COM type library: a profile interface exposing the
 * globally open ports collection, plus IP protocol and address scope enums. The type-identifier
 * attributes let the runtime match these types by GUID and name to equivalent definitions.
 */
namespace NetFwTypeLib {
    using System.Runtime.InteropServices;
    
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface INetFwProfile {
        
        /// <summary>
        /// Dispatch ID 8 must match the type library's entry, and the getter's result is marshalled
        /// as a COM interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        NetFwTypeLib.INetFwOpenPorts GloballyOpenPorts {
            [System.Runtime.InteropServices.DispIdAttribute(8)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// This declaration has no members, so a value can be held and passed on but not called
    /// through.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("C0E9D7FA-E07E-430A-B19A-090CE82D92E2")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface INetFwOpenPorts {
    }

    [System.Runtime.InteropServices.TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_PROTOCOL_")]
    public enum NET_FW_IP_PROTOCOL_ {
        
        /// <summary>
        /// 6 and 17 are the standard IP protocol numbers, while 256 lies outside the 0–255 range
        /// and cannot collide with a real protocol.
        /// </summary>
        NET_FW_IP_PROTOCOL_TCP = 6,
        
        NET_FW_IP_PROTOCOL_UDP = 17,
        
        NET_FW_IP_PROTOCOL_ANY = 256,
    }
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_")]
    public enum NET_FW_SCOPE_ {
        
        NET_FW_SCOPE_ALL = 0,
        
        NET_FW_SCOPE_LOCAL_SUBNET = 1,
        
        NET_FW_SCOPE_CUSTOM = 2,
        
        /// <summary>
        /// This value sits one past the last usable scope.
        /// </summary>
        NET_FW_SCOPE_MAX = 3,
    }
}
