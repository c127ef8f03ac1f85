#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
/// <summary>
/// Declared static, so it has no instances. Its only state is the descriptor field, which the
/// static constructor writes once and everything else only reads.
/// </summary>
public static class PCManagerRpcReflection {

  #region Descriptor
  /// <summary>
  /// The first read of this property is what triggers the static constructor, so that read pays for
  /// decoding the bytes and linking the types. Every later read returns the same cached instance.
  /// If the constructor threw, every read throws a TypeInitializationException rather than
  /// returning null.
  /// </summary>
  public static pbr::FileDescriptor Descriptor {
    // No lazy initialisation, null check or lock is needed here. The runtime guarantees, across
    // threads, that the static constructor has finished before this getter body can run.
    get { return descriptor; }
  }
  /// <summary>
  /// Assigned once, as the last step of the static constructor, and never replaced afterwards. It
  /// is null only while that constructor is still running, which no outside caller can observe.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// The runtime runs this once, under its own lock, before any static member is touched. The steps
  /// depend on each other and must stay in this order: the text is decoded to bytes first, and only
  /// then is the descriptor built from those bytes and the CLR type tables. If either step throws,
  /// the class stays unusable for the lifetime of the application domain, because a failed static
  /// constructor is not retried.
  /// </summary>
  static PCManagerRpcReflection() {
    // string.Concat joins the chunks into one base64 string before decoding, so only the joined
    // text matters and the chunk boundaries carry no meaning. Convert.FromBase64String throws a
    // FormatException for invalid characters or a bad length; inside this constructor that
    // surfaces as a TypeInitializationException. The bytes are a serialized schema description,
    // not message data, and nothing else reads them after this constructor.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "ChJQQ01hbmFnZXJScGMucHJvdG8iFQoHUmVxdWVzdBIKCgJpZBgBIAEoCSIj",
          "CgVSZXBseRIaCgVTdGF0ZRgBIAEoDjILLlJlcGx5U3RhdGUiPQoYTmV0d29y",
          "a1NoYXJlU3RhdGVSZXF1ZXN0EiEKBXN0YXRlGAEgASgOMhIuTmV0d29ya1No",
          "YXJlU3RhdGUiOwoWTmV0d29ya1NoYXJlU3RhdGVSZXBseRIhCgVzdGF0ZRgB",
          "IAEoDjISLk5ldHdvcmtTaGFyZVN0YXRlIjMKFlVwZGF0ZUNhc3RTdGF0ZVJl",
          "cXVlc3QSGQoFc3RhdGUYASABKA4yCi5DYXN0U3RhdGUiKwoOQ2FzdFN0YXRl",
          "UmVwbHkSGQoFc3RhdGUYASABKA4yCi5DYXN0U3RhdGUiOQoZVXBkYXRlQ29u",
          "bmVjdFN0YXRlUmVxdWVzdBIcCgVzdGF0ZRgBIAEoDjINLkNvbm5lY3RTdGF0",
          "ZSIkChNBZ3JlZUNvbm5lY3RSZXF1ZXN0Eg0KBXN0YXRlGAEgASgIIjgKE1Bo",
          "b25lQ29ubmVjdFJlcXVlc3QSEAoIZGV2aWNlSWQYASABKAkSDwoHaXNBZ3Jl",
          "ZRgCIAEoCCLcAQoMQmxlU2NhblBob25lEhIKCmRldmljZU5hbWUYASABKAkS",
          "HwoKZGV2aWNlVHlwZRgCIAEoDjILLkRldmljZVR5cGUSEgoKYmxlQWRkcmVz",
          "cxgDIAEoBBIRCglzaWduYWxEQm0YBCABKAUSEAoIaXNSZWNlbnQYBSABKAgS",
          "EAoIZGV2aWNlSWQYBiABKAkSFwoPdXBkYXRlVGltZVN0YW1wGAcgASgEEg0K",
          "BWJyYW5kGAggASgJEhMKC2Nvbm5lY3RUeXBlGAkgASgJEg8KB21vZGVsSWQY",
          "CiABKAkiOgoLU2VydmljZU5hbWUSEwoLc2VydmljZW5hbWUYASABKAkSFgoO",
          "YWJpbGl0eVZlcnNpb24YAiABKAUi8gIKDEN1cnJlbnRQaG9uZRIPCgdwaG9u",
          "ZUlwGAEgASgJEhEKCWJyYW5kTmFtZRgCIAEoCRISCgpkZXZpY2VOYW1lGAMg",
          "ASgJEgwKBHBvcnQYBCABKAUSDwoHd2lmaU1hYxgFIAEoCRIPCgdtb2RlbElk",
          "GAYgASgJEiEKC2Nvbm5lY3RUeXBlGAcgASgOMgwuQ29ubmVjdFR5cGUSJAoN",
          "Y29ubmVjdFN0YXR1cxgIIAEoDjINLkNvbm5lY3RTdGF0ZRIdCglpc0Nhc3Rp",
          "bmcYCSABKA4yCi5DYXN0U3RhdGUSLQoRbmV0d29ya1NoYXJlU3RhdGUYCiAB",
          "KA4yEi5OZXR3b3JrU2hhcmVTdGF0ZRIeCghjb250ZW50cxgLIAMoCzIMLlNl",
          "cnZpY2VOYW1lEhAKCHVzZWRTaXplGAwgASgDEhEKCXRvdGFsU2l6ZRgNIAEo",
          "AxIeCglwaG9uZVR5cGUYDiABKA4yCy5EZXZpY2VUeXBlIjEKCVBob25lTGlz",
          "dBIkCg1zY2FuUGhvbmVMaXN0GAEgAygLMg0uQmxlU2NhblBob25lIiQKDkNv",
          "bm5lY3RSZXF1ZXN0EhIKCmJsZUFkZHJlc3MYASABKAQiJwoRRGlzY29ubmVj",
          "dFJlcXVlc3QSEgoKYmxlQWRkcmVzcxgBIAEoBCIcCgpRUkNvZGVJbmZvEg4K",
          "BnFyQ29kZRgBIAEoCSJRCgxBZGFwdGVyU3RhdGUSHQoHYWRhcHRlchgBIAEo",
          "DjIMLkFkYXB0ZXJUeXBlEiIKDGFkYXB0ZXJTdGF0ZRgCIAEoDjIMLlJhZGlv",
          "c1N0YXRlIigKB0FkYXB0ZXISHQoHYWRhcHRlchgBIAEoDjIMLkFkYXB0ZXJU",
          "eXBlIiEKE0V4dGVuZFNjcmVlblJlcXVlc3QSCgoCaWQYASABKAkigQMKD1Nj",
          "cmVlblRjY3BFdmVudBI3CglldmVudFR5cGUYASABKA4yJC5TY3JlZW5UY2Nw",
          "RXZlbnQuU2NyZWVuVGNjcEV2ZW50VHlwZRIKCgJpZBgCIAEoBRIXCg9yZXNv",
          "bHV0aW9uV2lkdGgYAyABKAUSGAoQcmVzb2x1dGlvbkhlaWdodBgEIAEoBRIT",
          "CgtvcmllbnRhdGlvbhgFIAEoBRIVCg1yZXNvbHV0aW9uRnBzGAYgASgFEhMK",
          "C3F1YWxpdHlNb2RlGAcgASgFEg4KBnN0YXR1cxgIIAEoBRIOCgZyZWFzb24Y",
          "CSABKAUilAEKE1NjcmVlblRjY3BFdmVudFR5cGUSGQoVUmVxdWVzdEV4dGVu",
          "ZGVkU2NyZWVuEAASFgoSUmVxdWVzdFJlc2V0U2NyZWVuEAESGAoUUmVxdWVz",
          "dERlc3Ryb3lTY3JlZW4QAhIXChNSZXF1ZXN0VG9nZ2xlU2NyZWVuEAMSFwoT",
          "UmVxdWVzdFJvdGF0ZVNjcmVlbhAEIpUCChFTY3JlZW5SZXN1bHRFdmVudBI1",
          "CglldmVudFR5cGUYASABKA4yIi5TY3JlZW5SZXN1bHRFdmVudC5TY3JlZW5F",
          "dmVudFR5cGUSDgoGcmVzdWx0GAIgASgFEgoKAmlkGAMgASgDEg8KB2NvbnRl",
          "eHQYBCABKAMSEgoKZXh0ZW5kTW9kZRgFIAEoCCKHAQoPU2NyZWVuRXZlbnRU",
          "eXBlEgkKBVBhdXNlEAASCgoGUmVzdW1lEAESCgoGUm90YXRlEAISCwoHRGVz",
          "dHJveRADEhAKDENyZWF0ZVNjcmVlbhAEEg8KC1Jlc2V0U2NyZWVuEAUSEQoN",
          "QWN0aXZlRGVzdHJveRAGEg4KCk1vZGVDaGFuZ2UQByKJAQoTQ3JlYXRlU2Ny",
          "ZWVuUmVxdWVzdBINCgV3aWR0aBgBIAEoBRIOCgZoZWlnaHQYAiABKAUSCwoD",
          "ZnBzGAMgASgFEg8KB3F1YWxpdHkYBCABKAMSEgoKaXNGaXJzdFVzZRgFIAEo",
          "CBILCgNjdHgYBiABKAMSFAoMaXNFeHRlbmRNb2RlGAcgASgIIoYBChhSZXNl",
          "dFNjcmVlbkNvbmZpZ1JlcXVlc3QSCgoCaWQYASABKAMSDQoFd2lkdGgYAiAB",
          "KAUSDgoGaGVpZ2h0GAMgASgFEgsKA2ZwcxgEIAEoBRIPCgdxdWFsaXR5GAUg",
          "ASgDEgsKA2N0eBgGIAEoAxIUCgxpc0V4dGVuZE1vZGUYByABKAgiLwoURGVz",
          "dHJveVNjcmVlblJlcXVlc3QSCgoCaWQYASABKAMSCwoDY3R4GAIgASgDIkAK",
          "FVJvdGF0aW9uU2NyZWVuUmVxdWVzdBIKCgJpZBgBIAEoAxIOCgZmYWNpbmcY",
          "AiABKAUSCwoDY3R4GAMgASgDIi0KElBhdXNlU2NyZWVuUmVxdWVzdBIKCgJp",
          "ZBgBIAEoAxILCgNjdHgYAiABKAMiLgoTUmVzdW1lU2NyZWVuUmVxdWVzdBIK",
          "CgJpZBgBIAEoAxILCgNjdHgYAiABKAMiZwoRRXh0ZW5kU2NyZWVuUmVwbHkS",
          "LAoFc3RhdGUYASABKA4yHS5FeHRlbmRTY3JlZW5SZXBseS5SZXBseVN0YXRl",
          "IiQKClJlcGx5U3RhdGUSCwoHU3VjY2VzcxAAEgkKBUVycm9yEAEiHQoNQmFj",
          "a3VwUmVxdWVzdBIMCgRkYXRhGAEgASgJIkMKFVdpRmlEaXJlY3RTdGF0dXNS",
          "ZXBseRIqCgZzdGF0dXMYASABKA4yGi5XaUZpRGlyZWN0UHVibGlzaGVyU3Rh",
          "dHVzIkoKHFdpRmlEaXJlY3RTdGF0dXNDaGFuZ2VkRXZlbnQSKgoGc3RhdHVz",
          "GAEgASgOMhouV2lGaURpcmVjdFB1Ymxpc2hlclN0YXR1cyJBChxQaG9uZU5l",
          "dHdvcmtTaGFyZUNsb3NlZEV2ZW50EiEKBXN0YXRlGAEgASgOMhIuTmV0d29y",
          "a1NoYXJlU3RhdGUqPAoKUmVwbHlTdGF0ZRIVChFSRVBMWV9TVEFURV9FUlJP",
          "UhAAEhcKE1JFUExZX1NUQVRFX1NVQ0NFU1MQASpvChFOZXR3b3JrU2hhcmVT",
          "dGF0ZRIdChlORVRXT1JLX1NIQVJFX1NUQVRFX0NMT1NFEAASHAoYTkVUV09S",
          "S19TSEFSRV9TVEFURV9PUEVOEAESHQoZTkVUV09SS19TSEFSRV9TVEFURV9F",
          "UlJPUhACKm0KCkRldmljZVR5cGUSHAoYUEhPTkVfVFlQRV9GT0xEX1ZFUlRJ",
          "Q0FMEAASGwoXUEhPTkVfVFlQRV9GT0xEX0hPUklaT04QARIbChdQSE9ORVRZ",
          "UEVfU1RSQUlHSFRQTEFURRACEgcKA1BBRBADKlAKC0Nvbm5lY3RUeXBlEgoK",
          "BlVOS05PVxAAEg8KC1BDX1RPX1BIT05FEAESDwoLUEhPTkVfVE9fUEMQAhIK",
          "CgZRUkNPREUQAxIHCgNVU0IQBCqvAQoMQ29ubmVjdFN0YXRlEhkKFUNPTk5F",
          "Q1RfU1RBVEVfREVGQVVMVBAAEhYKEkNPTk5FQ1RfU1RBVEVfRkFJTBABEhkK",
          "FUNPTk5FQ1RfU1RBVEVfU1VDQ0VTUxACEhgKFENPTk5FQ1RfU1RBVEVfUkVG",
          "VVNFEAMSFwoTQ09OTkVDVF9TVEFURV9BR1JFRRAEEh4KGkNPTk5FQ1RfU1RB",
          "VEVfRElTQ09OTkVDVEVEEAUqOAoJQ2FzdFN0YXRlEhMKD0NBU1RfU1RBVEVf",
          "RkFJTBAAEhYKEkNBU1RfU1RBVEVfU1VDQ0VTUxABKjkKC1JhZGlvc1N0YXRl",
          "EgsKB1Vua25vd24QABIGCgJPbhABEgcKA09mZhACEgwKCERpc2FibGVkEAMq",
          "NwoLQWRhcHRlclR5cGUSDwoLVW5rbm93blR5cGUQABIICgRXaUZpEAESDQoJ",
          "Qmx1ZVRvb3RoEAIqTwoZV2lGaURpcmVjdFB1Ymxpc2hlclN0YXR1cxILCgdD",
          "UkVBVEVEEAASCwoHU1RBUlRFRBABEgsKB1NUT1BQRUQQAhILCgdBQk9SVEVE",
          "EAMyvw0KCFBDV2VsaW5rEiAKDFN0YXJ0QmxlU2NhbhIILlJlcXVlc3QaBi5S",
          "ZXBseRIfCgtTdG9wQmxlU2NhbhIILlJlcXVlc3QaBi5SZXBseRIuChRTdWJC",
          "bGVTY2FuUmVzdWx0QnlJZBIILlJlcXVlc3QaCi5QaG9uZUxpc3QwARIqChZV",
          "blN1YkJsZVNjYW5SZXN1bHRCeUlkEgguUmVxdWVzdBoGLlJlcGx5EioKD0Js",
          "ZUNvbm5lY3RQaG9uZRIPLkNvbm5lY3RSZXF1ZXN0GgYuUmVwbHkSHAoIVGVh",
          "ckRvd24SCC5SZXF1ZXN0GgYuUmVwbHkSMQoWR2V0Q29ubmVjdGVkRGV2aWNl",
          "SW5mbxIILlJlcXVlc3QaDS5DdXJyZW50UGhvbmUSJgoNR2V0UVJDb2RlSW5m",
          "bxIILlJlcXVlc3QaCy5RUkNvZGVJbmZvEiEKDURpc3Bvc2VRckNvZGUSCC5S",
          "ZXF1ZXN0GgYuUmVwbHkSHQoJS2VlcEFsaXZlEgguUmVxdWVzdBoGLlJlcGx5",
          "Eh0KCVN0YXJ0Q2FzdBIILlJlcXVlc3QaBi5SZXBseRIcCghTdG9wQ2FzdBII",
          "LlJlcXVlc3QaBi5SZXBseRI5ChRTZXRTaGFyZU5ldHdvcmtTdGF0ZRIZLk5l",
          "dHdvcmtTaGFyZVN0YXRlUmVxdWVzdBoGLlJlcGx5EjMKE1Bob25lQ29ubmVj",
          "dEFuc3dlcnMSFC5QaG9uZUNvbm5lY3RSZXF1ZXN0GgYuUmVwbHkSKgoPR2V0",
          "QWRhcHRlclN0YXRlEgguQWRhcHRlchoNLkFkYXB0ZXJTdGF0ZRI2ChlTdWJB",
          "ZGFwdGVyU3RhdGVDaGFuZ2VCeUlkEgguUmVxdWVzdBoNLkFkYXB0ZXJTdGF0",
          "ZTABEi8KG1VuU3ViQWRhcHRlclN0YXRlQ2hhbmdlQnlJZBIILlJlcXVlc3Qa",
          "Bi5SZXBseRIfCgtPcGVuQWRhcHRlchIILkFkYXB0ZXIaBi5SZXBseRI+ChJT",
          "dWJTY3JlZW5UY2NwRXZlbnQSFC5FeHRlbmRTY3JlZW5SZXF1ZXN0GhAuU2Ny",
          "ZWVuVGNjcEV2ZW50MAESQAoUVW5TdWJTY3JlZW5UY2NwRXZlbnQSFC5FeHRl",
          "bmRTY3JlZW5SZXF1ZXN0GhIuRXh0ZW5kU2NyZWVuUmVwbHkSQAoSU3ViU2Ny",
          "ZWVuRXZlbnRUeXBlEhQuRXh0ZW5kU2NyZWVuUmVxdWVzdBoSLlNjcmVlblJl",
          "c3VsdEV2ZW50MAESQAoUVW5TdWJTY3JlZW5FdmVudFR5cGUSFC5FeHRlbmRT",
          "Y3JlZW5SZXF1ZXN0GhIuRXh0ZW5kU2NyZWVuUmVwbHkSOAoMQ3JlYXRlU2Ny",
          "ZWVuEhQuQ3JlYXRlU2NyZWVuUmVxdWVzdBoSLkV4dGVuZFNjcmVlblJlcGx5",
          "EkIKEVJlc2V0U2NyZWVuQ29uZmlnEhkuUmVzZXRTY3JlZW5Db25maWdSZXF1",
          "ZXN0GhIuRXh0ZW5kU2NyZWVuUmVwbHkSOgoNRGVzdHJveVNjcmVlbhIVLkRl",
          "c3Ryb3lTY3JlZW5SZXF1ZXN0GhIuRXh0ZW5kU2NyZWVuUmVwbHkSPAoOUm90",
          "YXRpb25TY3JlZW4SFi5Sb3RhdGlvblNjcmVlblJlcXVlc3QaEi5FeHRlbmRT",
          "Y3JlZW5SZXBseRI2CgtQYXVzZVNjcmVlbhITLlBhdXNlU2NyZWVuUmVxdWVz",
          "dBoSLkV4dGVuZFNjcmVlblJlcGx5EjgKDFJlc3VtZVNjcmVlbhIULlJlc3Vt",
          "ZVNjcmVlblJlcXVlc3QaEi5FeHRlbmRTY3JlZW5SZXBseRIrChFTZW5kQmFj",
          "a3VwTWVzc2FnZRIOLkJhY2t1cFJlcXVlc3QaBi5SZXBseRI3ChNHZXRXaUZp",
          "RGlyZWN0U3RhdHVzEgguUmVxdWVzdBoWLldpRmlEaXJlY3RTdGF0dXNSZXBs",
          "eRJHChpTdWJXaUZpRGlyZWN0U3RhdHVzQ2hhbmdlZBIILlJlcXVlc3QaHS5X",
          "aUZpRGlyZWN0U3RhdHVzQ2hhbmdlZEV2ZW50MAESMAocVW5TdWJXaUZpRGly",
          "ZWN0U3RhdHVzQ2hhbmdlZBIILlJlcXVlc3QaBi5SZXBseRJHChpTdWJQaG9u",
          "ZU5ldHdvcmtTaGFyZUNsb3NlZBIILlJlcXVlc3QaHS5QaG9uZU5ldHdvcmtT",
          "aGFyZUNsb3NlZEV2ZW50MAESMAocVW5TdWJQaG9uZU5ldHdvcmtTaGFyZUNs",
          "b3NlZBIILlJlcXVlc3QaBi5SZXBseTKOAgoJUENNYW5hZ2VyEjQKD3VwZGF0",
          "ZUNhc3RTdGF0ZRIXLlVwZGF0ZUNhc3RTdGF0ZVJlcXVlc3QaBi5SZXBseSIA",
          "EjoKEnVwZGF0ZUNvbm5lY3RTdGF0ZRIaLlVwZGF0ZUNvbm5lY3RTdGF0ZVJl",
          "cXVlc3QaBi5SZXBseSIAEi8KFHNldENvbm5lY3REZXZpY2VJbmZvEg0uQ3Vy",
          "cmVudFBob25lGgYuUmVwbHkiABIxChZzaG93QWdyZWVDb25uZWN0RGlhbG9n",
          "Eg0uQmxlU2NhblBob25lGgYuUmVwbHkiABIrChFTZW5kQmFja3VwTWVzc2Fn",
          "ZRIOLkJhY2t1cFJlcXVlc3QaBi5SZXBseWIGcHJvdG8z"));
    // FromGeneratedCode parses the bytes, links the type references inside them, and binds
    // declarations to the CLR types listed here by position, so every array must keep declaration
    // order. The first array holds the top-level enums, the null that follows means no extensions,
    // and each message entry gives its type, its parser and its property names in field order. For
    // example, PhoneConnectRequest's DeviceId and IsAgree bind to its first and second fields.
    // ScreenTccpEvent, ScreenResultEvent and ExtendScreenReply also pass their nested enums, which
    // is how ExtendScreenReply.Types.ReplyState is bound separately from the top-level ReplyState.
    // The empty dependency array lets the schema reference only its own types.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ReplyState), typeof(global::NetworkShareState), typeof(global::DeviceType), typeof(global::ConnectType), typeof(global::ConnectState), typeof(global::CastState), typeof(global::RadiosState), typeof(global::AdapterType), typeof(global::WiFiDirectPublisherStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::Request), global::Request.Parser, new[]{ "Id" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Reply), global::Reply.Parser, new[]{ "State" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::NetworkShareStateRequest), global::NetworkShareStateRequest.Parser, new[]{ "State" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::NetworkShareStateReply), global::NetworkShareStateReply.Parser, new[]{ "State" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::UpdateCastStateRequest), global::UpdateCastStateRequest.Parser, new[]{ "State" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::CastStateReply), global::CastStateReply.Parser, new[]{ "State" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::UpdateConnectStateRequest), global::UpdateConnectStateRequest.Parser, new[]{ "State" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::AgreeConnectRequest), global::AgreeConnectRequest.Parser, new[]{ "State" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::PhoneConnectRequest), global::PhoneConnectRequest.Parser, new[]{ "DeviceId", "IsAgree" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::BleScanPhone), global::BleScanPhone.Parser, new[]{ "DeviceName", "DeviceType", "BleAddress", "SignalDBm", "IsRecent", "DeviceId", "UpdateTimeStamp", "Brand", "ConnectType", "ModelId" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ServiceName), global::ServiceName.Parser, new[]{ "Servicename", "AbilityVersion" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::CurrentPhone), global::CurrentPhone.Parser, new[]{ "PhoneIp", "BrandName", "DeviceName", "Port", "WifiMac", "ModelId", "ConnectType", "ConnectStatus", "IsCasting", "NetworkShareState", "Contents", "UsedSize", "TotalSize", "PhoneType" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::PhoneList), global::PhoneList.Parser, new[]{ "ScanPhoneList" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ConnectRequest), global::ConnectRequest.Parser, new[]{ "BleAddress" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DisconnectRequest), global::DisconnectRequest.Parser, new[]{ "BleAddress" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::QRCodeInfo), global::QRCodeInfo.Parser, new[]{ "QrCode" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::AdapterState), global::AdapterState.Parser, new[]{ "Adapter", "AdapterState_" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Adapter), global::Adapter.Parser, new[]{ "Adapter_" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ExtendScreenRequest), global::ExtendScreenRequest.Parser, new[]{ "Id" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ScreenTccpEvent), global::ScreenTccpEvent.Parser, new[]{ "EventType", "Id", "ResolutionWidth", "ResolutionHeight", "Orientation", "ResolutionFps", "QualityMode", "Status", "Reason" }, null, new[]{ typeof(global::ScreenTccpEvent.Types.ScreenTccpEventType) }, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ScreenResultEvent), global::ScreenResultEvent.Parser, new[]{ "EventType", "Result", "Id", "Context", "ExtendMode" }, null, new[]{ typeof(global::ScreenResultEvent.Types.ScreenEventType) }, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::CreateScreenRequest), global::CreateScreenRequest.Parser, new[]{ "Width", "Height", "Fps", "Quality", "IsFirstUse", "Ctx", "IsExtendMode" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ResetScreenConfigRequest), global::ResetScreenConfigRequest.Parser, new[]{ "Id", "Width", "Height", "Fps", "Quality", "Ctx", "IsExtendMode" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DestroyScreenRequest), global::DestroyScreenRequest.Parser, new[]{ "Id", "Ctx" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::RotationScreenRequest), global::RotationScreenRequest.Parser, new[]{ "Id", "Facing", "Ctx" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::PauseScreenRequest), global::PauseScreenRequest.Parser, new[]{ "Id", "Ctx" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ResumeScreenRequest), global::ResumeScreenRequest.Parser, new[]{ "Id", "Ctx" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ExtendScreenReply), global::ExtendScreenReply.Parser, new[]{ "State" }, null, new[]{ typeof(global::ExtendScreenReply.Types.ReplyState) }, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::BackupRequest), global::BackupRequest.Parser, new[]{ "Data" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::WiFiDirectStatusReply), global::WiFiDirectStatusReply.Parser, new[]{ "Status" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::WiFiDirectStatusChangedEvent), global::WiFiDirectStatusChangedEvent.Parser, new[]{ "Status" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::PhoneNetworkShareClosedEvent), global::PhoneNetworkShareClosedEvent.Parser, new[]{ "State" }, null, null, null, null)
        }));
  }
  #endregion
}
#endregion Designer generated code
