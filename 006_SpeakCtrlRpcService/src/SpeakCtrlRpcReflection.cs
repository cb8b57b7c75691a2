/*
 * Builds the protobuf file descriptor for the SpeakItem and AddSpeakRtn messages and the
 * SpeakType, VoiceType and AppType enums, then exposes it to the message classes. The static
 * constructor decodes the embedded descriptor bytes and links them with the Empty type's
 * descriptor and with the CLR types. The first read of Descriptor pays that cost, whether it is
 * read here or through a message's own Descriptor property. Every later read shares the same
 * instance.
 */
using System;
using System.CodeDom.Compiler;
using global::System.Diagnostics;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Grpc.Core;
using Grpc.Core.Utils;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

namespace SpeakCtrlRpcService {
  /// <summary>Holder for reflection information generated from Protos/SpeakCtrlRpc.proto</summary>
  public static class SpeakCtrlRpcReflection {
    #region Descriptor
    /// <summary>File descriptor for Protos/SpeakCtrlRpc.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor has finished before this getter runs, so callers see a fully built
      // descriptor and never null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once in the static constructor and only read after that.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs a static constructor once, before the class is first used, so the
    /// descriptor is built once without explicit locking.
    /// </summary>
    static SpeakCtrlRpcReflection() {
      // Base64 keeps the serialized descriptor as a string constant; it is decoded back to raw
      // bytes before parsing.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChlQcm90b3MvU3BlYWtDdHJsUnBjLnByb3RvGhtnb29nbGUvcHJvdG9idWYv",
            "ZW1wdHkucHJvdG8itQIKCVNwZWFrSXRlbRIdCglzcGVha1R5cGUYASABKA4y",
            "Ci5TcGVha1R5cGUSDgoGZ2FtZU5vGAIgASgFEg0KBXBsYWNlGAMgASgJEhEK",
            "CXBsYWNlTmFtZRgEIAEoCRIPCgd3b3JkaW5nGAUgASgJEhAKCFRlYW1OYW1l",
            "GAYgAygJEhEKCUZpcnN0TmFtZRgHIAMoCRIQCghMYXN0TmFtZRgIIAMoCRId",
            "Cgl2b2ljZVR5cGUYCSABKA4yCi5Wb2ljZVR5cGUSFwoPdm9pY2VTcGVha2Vy",
            "SWR4GAogASgFEhwKFHZvaWNlU3BlYWtlclN0eWxlSWR4GAsgASgFEhEKCUlw",
            "QWRkcmVzcxgMIAEoCRIZCgdBcHBUeXBlGA0gASgOMgguQXBwVHlwZRILCgNM",
            "aWMYDiABKAkiMwoLQWRkU3BlYWtSdG4SEwoLcmV0dXJuX2NvZGUYASABKAgS",
            "DwoHbWVzc2FnZRgCIAEoCSonCglTcGVha1R5cGUSCwoHU3RhbmRCeRAAEg0K",
            "CUdhbWVTdGFydBABKiYKCVZvaWNlVHlwZRILCgdXaW5kb3dzEAASDAoIVm9p",
            "Y2VWb3gQASohCgdBcHBUeXBlEgoKBlRNX0FwcBAAEgoKBkxNX0FwcBABMmYK",
            "DFNwZWFrQ3RybFJwYxIkCghBZGRTcGVhaxIKLlNwZWFrSXRlbRoMLkFkZFNw",
            "ZWFrUnRuEjAKCFNodXREb3duEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Ggwu",
            "QWRkU3BlYWtSdG5CFqoCE1NwZWFrQ3RybFJwY1NlcnZpY2ViBnByb3RvMw=="));
      // The Empty descriptor is passed as a dependency so the decoded descriptor can resolve
      // against it. The message entries are ordered so that SpeakItem is message index 0, which
      // SpeakItem.Descriptor relies on. Each property-name array lists CLR properties in
      // field-number order, so reordering either array breaks reflection.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] { typeof(global::SpeakCtrlRpcService.SpeakType), typeof(global::SpeakCtrlRpcService.VoiceType), typeof(global::SpeakCtrlRpcService.AppType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::SpeakCtrlRpcService.SpeakItem), global::SpeakCtrlRpcService.SpeakItem.Parser, new[] { "SpeakType", "GameNo", "Place", "PlaceName", "Wording", "TeamName", "FirstName", "LastName", "VoiceType", "VoiceSpeakerIdx", "VoiceSpeakerStyleIdx", "IpAddress", "AppType", "Lic" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SpeakCtrlRpcService.AddSpeakRtn), global::SpeakCtrlRpcService.AddSpeakRtn.Parser, new[] { "ReturnCode", "Message" }, null, null, null, null)
          }));
    }
    #endregion
  }

}

#endregion Designer generated code
