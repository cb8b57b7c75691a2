/*
 * Holds one speak request as a protobuf message with fourteen fields: speak type, game number,
 * place, wording, three name lists, voice settings, address, app type and Lic, plus any fields on
 * input that this class does not handle. Callers set values through properties, where the three
 * list properties are read-only handles to mutable lists. InternalWriteTo writes those values,
 * CalculateSize sizes them and InternalMergeFrom reads them back; WriteTo and
 * MergeFrom(CodedInputStream) reach those methods through the library. Any scalar left at its
 * default is skipped when writing, hashing and merging, so a default value and an absent one look
 * the same. The copy constructor, Equals, GetHashCode, sizing, writing and both merges each list
 * the fields by hand, so a new field must be added to each of them.
 */
#pragma warning disable 0414, 1591
#region Designer generated code
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.CodeDom.Compiler;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#region Messages

namespace SpeakCtrlRpcService {
/// <summary>
/// The debugger shows the JSON text from ToString instead of the type name.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class SpeakItem : pb::IMessage<SpeakItem>
    , pb::IBufferMessage
{
    /// <summary>
    /// Stores fields read from input whose tags this class does not handle. It stays null until one
    /// is seen, and it is kept so those fields are written back out and count in equality.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// The factory lambda gives each parse a fresh SpeakItem, so parsed messages never share state.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<SpeakItem> Parser { get; } = new pb::MessageParser<SpeakItem>(() => new SpeakItem());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 ties this class to the first message type in the file descriptor; reading it also
      // forces SpeakCtrlRpcReflection to build that descriptor.
      get { return global::SpeakCtrlRpcService.SpeakCtrlRpcReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Code that holds only an IMessage reaches the same descriptor as the static property.
      get { return Descriptor; }
    }

    /// <summary>
    /// The field initializers leave strings empty, lists empty and enums and ints at zero, so a new
    /// message serializes to zero bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SpeakItem() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SpeakItem(SpeakItem other) : this() {
      speakType_ = other.speakType_;
      gameNo_ = other.gameNo_;
      place_ = other.place_;
      placeName_ = other.placeName_;
      wording_ = other.wording_;
      // The lists are cloned so that adding a name to one copy never changes the other. Strings
      // are immutable, so sharing them is enough.
      teamName_ = other.teamName_.Clone();
      firstName_ = other.firstName_.Clone();
      lastName_ = other.lastName_.Clone();
      voiceType_ = other.voiceType_;
      voiceSpeakerIdx_ = other.voiceSpeakerIdx_;
      voiceSpeakerStyleIdx_ = other.voiceSpeakerStyleIdx_;
      ipAddress_ = other.ipAddress_;
      appType_ = other.appType_;
      lic_ = other.lic_;
      // Unknown fields are copied as well, so a clone writes back the same bytes as its source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SpeakItem Clone() {
      // A deep copy as far as the lists and unknown fields go, through the copy constructor.
      return new SpeakItem(this);
    }

    /// <summary>Field number for the "speakType" field.</summary>
    public const int SpeakTypeFieldNumber = 1;
    /// <summary>
    /// Starts at the enum's zero value, StandBy. Parsing can store numbers with no named member,
    /// because a C# enum cast does not check the value.
    /// </summary>
    private SpeakType speakType_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SpeakType SpeakType {
      get { return speakType_; }
      set {
        speakType_ = value;
      }
    }

    /// <summary>Field number for the "gameNo" field.</summary>
    public const int GameNoFieldNumber = 2;
    private int gameNo_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int GameNo {
      get { return gameNo_; }
      set {
        gameNo_ = value;
      }
    }

    /// <summary>Field number for the "place" field.</summary>
    public const int PlaceFieldNumber = 3;
    private string place_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Place {
      get { return place_; }
      set {
        // CheckNotNull throws on null, so the string fields are never null and the Length checks
        // elsewhere always work; a zero-length string is treated like an absent field.
        place_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "placeName" field.</summary>
    public const int PlaceNameFieldNumber = 4;
    private string placeName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string PlaceName {
      get { return placeName_; }
      set {
        placeName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "wording" field.</summary>
    public const int WordingFieldNumber = 5;
    private string wording_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Wording {
      get { return wording_; }
      set {
        wording_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "teamName" field.</summary>
    public const int TeamNameFieldNumber = 6;
    /// <summary>
    /// The tag 50 is field 6 shifted left by three, OR wire type 2 (length-delimited): 6 &lt;&lt; 3
    /// | 2 = 50. Each name is written with its own tag.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_teamName_codec
        = pb::FieldCodec.ForString(50u);
    /// <summary>
    /// The field is readonly and the property has no setter, so callers change the contents but
    /// never replace the list.
    /// </summary>
    private readonly pbc::RepeatedField<string> teamName_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<string> TeamName {
      get { return teamName_; }
    }

    /// <summary>Field number for the "firstName" field.</summary>
    public const int FirstNameFieldNumber = 7;
    /// <summary>
    /// 7 &lt;&lt; 3 | 2 = 58, the tag for each firstName element.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_firstName_codec
        = pb::FieldCodec.ForString(58u);
    private readonly pbc::RepeatedField<string> firstName_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<string> FirstName {
      get { return firstName_; }
    }

    /// <summary>Field number for the "lastName" field.</summary>
    public const int LastNameFieldNumber = 8;
    /// <summary>
    /// 8 &lt;&lt; 3 | 2 = 66, the tag for each lastName element.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_lastName_codec
        = pb::FieldCodec.ForString(66u);
    private readonly pbc::RepeatedField<string> lastName_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<string> LastName {
      get { return lastName_; }
    }

    /// <summary>Field number for the "voiceType" field.</summary>
    public const int VoiceTypeFieldNumber = 9;
    private VoiceType voiceType_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public VoiceType VoiceType {
      get { return voiceType_; }
      set {
        voiceType_ = value;
      }
    }

    /// <summary>Field number for the "voiceSpeakerIdx" field.</summary>
    public const int VoiceSpeakerIdxFieldNumber = 10;
    private int voiceSpeakerIdx_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int VoiceSpeakerIdx {
      get { return voiceSpeakerIdx_; }
      set {
        voiceSpeakerIdx_ = value;
      }
    }

    /// <summary>Field number for the "voiceSpeakerStyleIdx" field.</summary>
    public const int VoiceSpeakerStyleIdxFieldNumber = 11;
    private int voiceSpeakerStyleIdx_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int VoiceSpeakerStyleIdx {
      get { return voiceSpeakerStyleIdx_; }
      set {
        voiceSpeakerStyleIdx_ = value;
      }
    }

    /// <summary>Field number for the "ipAddress" field.</summary>
    public const int IpAddressFieldNumber = 12;
    private string ipAddress_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string IpAddress {
      get { return ipAddress_; }
      set {
        ipAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "appType" field.</summary>
    public const int AppTypeFieldNumber = 13;
    private AppType appType_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public AppType AppType {
      get { return appType_; }
      set {
        appType_ = value;
      }
    }

    /// <summary>Field number for the "lic" field.</summary>
    public const int LicFieldNumber = 14;
    private string lic_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Lic {
      get { return lic_; }
      set {
        lic_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // The as cast yields null for any other type, and the typed overload answers null with
      // false.
      return Equals(other as SpeakItem);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(SpeakItem other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // The same instance is equal without any field comparison.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SpeakType != other.SpeakType) return false;
      if (GameNo != other.GameNo) return false;
      // String == compares content, not reference.
      if (Place != other.Place) return false;
      if (PlaceName != other.PlaceName) return false;
      if (Wording != other.Wording) return false;
      // RepeatedField equality compares elements in order, so the same names in a different order
      // are unequal.
      if(!teamName_.Equals(other.teamName_)) return false;
      if(!firstName_.Equals(other.firstName_)) return false;
      if(!lastName_.Equals(other.lastName_)) return false;
      if (VoiceType != other.VoiceType) return false;
      if (VoiceSpeakerIdx != other.VoiceSpeakerIdx) return false;
      if (VoiceSpeakerStyleIdx != other.VoiceSpeakerStyleIdx) return false;
      if (IpAddress != other.IpAddress) return false;
      if (AppType != other.AppType) return false;
      if (Lic != other.Lic) return false;
      // The static object.Equals also handles null, so two messages that have no unknown fields
      // compare equal at this step.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default field, which keeps equal messages at equal
      // hashes. Matching values can cancel out: GameNo 5 with VoiceSpeakerIdx 5 gives 1 ^ 5 ^ 5 =
      // 1, the same hash as an empty message, and Equals still tells the two apart.
      int hash = 1;
      if (SpeakType != SpeakType.StandBy) hash ^= SpeakType.GetHashCode();
      if (GameNo != 0) hash ^= GameNo.GetHashCode();
      if (Place.Length != 0) hash ^= Place.GetHashCode();
      if (PlaceName.Length != 0) hash ^= PlaceName.GetHashCode();
      if (Wording.Length != 0) hash ^= Wording.GetHashCode();
      // The lists are always mixed in, even when empty.
      hash ^= teamName_.GetHashCode();
      hash ^= firstName_.GetHashCode();
      hash ^= lastName_.GetHashCode();
      if (VoiceType != VoiceType.Windows) hash ^= VoiceType.GetHashCode();
      if (VoiceSpeakerIdx != 0) hash ^= VoiceSpeakerIdx.GetHashCode();
      if (VoiceSpeakerStyleIdx != 0) hash ^= VoiceSpeakerStyleIdx.GetHashCode();
      if (IpAddress.Length != 0) hash ^= IpAddress.GetHashCode();
      if (AppType != AppType.TmApp) hash ^= AppType.GetHashCode();
      if (Lic.Length != 0) hash ^= Lic.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Produces JSON text meant for display and logs, not for parsing back.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // The library routes this into InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is the field number shifted left by three, OR the wire type: 8 is field 1 as a
      // varint, and 26 is field 3 as length-delimited (3 << 3 | 2). Fields go out in field-number
      // order and only when not default, so an all-default message writes no bytes.
      if (SpeakType != SpeakType.StandBy) {
        output.WriteRawTag(8);
        output.WriteEnum((int) SpeakType);
      }
      if (GameNo != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(GameNo);
      }
      if (Place.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Place);
      }
      if (PlaceName.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(PlaceName);
      }
      if (Wording.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Wording);
      }
      // Writes each element with its own tag; an empty list writes nothing.
      teamName_.WriteTo(ref output, _repeated_teamName_codec);
      firstName_.WriteTo(ref output, _repeated_firstName_codec);
      lastName_.WriteTo(ref output, _repeated_lastName_codec);
      if (VoiceType != VoiceType.Windows) {
        output.WriteRawTag(72);
        output.WriteEnum((int) VoiceType);
      }
      if (VoiceSpeakerIdx != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(VoiceSpeakerIdx);
      }
      if (VoiceSpeakerStyleIdx != 0) {
        output.WriteRawTag(88);
        output.WriteInt32(VoiceSpeakerStyleIdx);
      }
      if (IpAddress.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(IpAddress);
      }
      // TmApp is the zero value of AppType, so it is never written.
      if (AppType != AppType.TmApp) {
        output.WriteRawTag(104);
        output.WriteEnum((int) AppType);
      }
      if (Lic.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(Lic);
      }
      // Unknown fields go last, after all known fields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Must match InternalWriteTo byte for byte, because the library uses this value for buffer
      // sizes and length prefixes. Each added 1 is the single tag byte, since every tag here is
      // below 128. For example, GameNo = 300 adds 1 + 2 = 3, because 300 takes two varint bytes.
      int size = 0;
      if (SpeakType != SpeakType.StandBy) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) SpeakType);
      }
      if (GameNo != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(GameNo);
      }
      if (Place.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Place);
      }
      if (PlaceName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PlaceName);
      }
      if (Wording.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Wording);
      }
      // Counts one tag byte, a length prefix and the UTF-8 bytes for every element.
      size += teamName_.CalculateSize(_repeated_teamName_codec);
      size += firstName_.CalculateSize(_repeated_firstName_codec);
      size += lastName_.CalculateSize(_repeated_lastName_codec);
      if (VoiceType != VoiceType.Windows) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) VoiceType);
      }
      if (VoiceSpeakerIdx != 0) {
        // A negative index costs 1 + 10 bytes, because int32 values are sign-extended to 64 bits
        // on the wire.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VoiceSpeakerIdx);
      }
      if (VoiceSpeakerStyleIdx != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VoiceSpeakerStyleIdx);
      }
      if (IpAddress.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IpAddress);
      }
      if (AppType != AppType.TmApp) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) AppType);
      }
      if (Lic.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Lic);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(SpeakItem other) {
      // A null source makes the merge a no-op, not an error.
      if (other == null) {
        return;
      }
      // Only non-default scalars overwrite, so merging cannot reset a field to its default:
      // merging a message whose GameNo is 0 leaves this GameNo unchanged.
      if (other.SpeakType != SpeakType.StandBy) {
        SpeakType = other.SpeakType;
      }
      if (other.GameNo != 0) {
        GameNo = other.GameNo;
      }
      if (other.Place.Length != 0) {
        Place = other.Place;
      }
      if (other.PlaceName.Length != 0) {
        PlaceName = other.PlaceName;
      }
      if (other.Wording.Length != 0) {
        Wording = other.Wording;
      }
      // Lists are appended, not replaced, and duplicates are kept: merging ["A"] into ["A"] gives
      // ["A", "A"].
      teamName_.Add(other.teamName_);
      firstName_.Add(other.firstName_);
      lastName_.Add(other.lastName_);
      if (other.VoiceType != VoiceType.Windows) {
        VoiceType = other.VoiceType;
      }
      if (other.VoiceSpeakerIdx != 0) {
        VoiceSpeakerIdx = other.VoiceSpeakerIdx;
      }
      if (other.VoiceSpeakerStyleIdx != 0) {
        VoiceSpeakerStyleIdx = other.VoiceSpeakerStyleIdx;
      }
      if (other.IpAddress.Length != 0) {
        IpAddress = other.IpAddress;
      }
      if (other.AppType != AppType.TmApp) {
        AppType = other.AppType;
      }
      if (other.Lic.Length != 0) {
        Lic = other.Lic;
      }
      // The helper combines both sets and copes with either side being null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // The library routes this into InternalMergeFrom. Parsing into an existing instance adds to
      // what is already there and does not reset it.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop. A later occurrence of a scalar
      // field overwrites an earlier one, even with zero, because these cases set the value without
      // a default check.
      while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag hold the wire type, and 4 marks the end of a group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Tags not matched below, including a known field number with an unexpected wire type,
            // go into _unknownFields instead of being dropped. For example, 10 is field 1 as
            // length-delimited.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // The cast keeps enum numbers this code does not name as they are.
            SpeakType = (global::SpeakCtrlRpcService.SpeakType) input.ReadEnum();
            break;
          }
          case 16: {
            GameNo = input.ReadInt32();
            break;
          }
          case 26: {
            Place = input.ReadString();
            break;
          }
          case 34: {
            PlaceName = input.ReadString();
            break;
          }
          case 42: {
            Wording = input.ReadString();
            break;
          }
          case 50: {
            // Appends to the list, so names that arrive under repeated tags accumulate in arrival
            // order.
            teamName_.AddEntriesFrom(ref input, _repeated_teamName_codec);
            break;
          }
          case 58: {
            firstName_.AddEntriesFrom(ref input, _repeated_firstName_codec);
            break;
          }
          case 66: {
            lastName_.AddEntriesFrom(ref input, _repeated_lastName_codec);
            break;
          }
          case 72: {
            VoiceType = (global::SpeakCtrlRpcService.VoiceType) input.ReadEnum();
            break;
          }
          case 80: {
            VoiceSpeakerIdx = input.ReadInt32();
            break;
          }
          case 88: {
            VoiceSpeakerStyleIdx = input.ReadInt32();
            break;
          }
          case 98: {
            IpAddress = input.ReadString();
            break;
          }
          case 104: {
            // 13 << 3 | 0 = 104, the varint tag for AppType.
            AppType = (global::SpeakCtrlRpcService.AppType) input.ReadEnum();
            break;
          }
          case 114: {
            // 14 << 3 | 2 = 114, the length-delimited tag for Lic.
            Lic = input.ReadString();
            break;
          }
        }
      }
    }

}

}

#endregion Messages


#endregion Designer generated code
