// Stand-in for libraries that the game's `using` lines name but that it never calls
// (MasterAudio, Spine, Google.Protobuf, protobuf-net, SharpZipLib, UGF extensions, Unity UI Extensions):
// one empty marker class each, so that the namespace exists.
namespace DarkTonic.MasterAudio { public static class MasterAudioNamespace { } }
namespace Spine.Unity { public static class SpineNamespace { } }
namespace Google.Protobuf.Collections { public static class ProtobufNamespace { } }
namespace ProtoBuf { public static class ProtoBufNamespace { } }
namespace ICSharpCode.SharpZipLib.Zip.Compression.Streams { public static class SharpZipLibNamespace { } }
namespace UGFExtensions.Await { public static class AwaitNamespace { } }
namespace UnityEngine.UI.Extensions { public static class UIExtensionsNamespace { } }
