// Stand-in for the Game Framework fork: sound parameters, HTTP channel interfaces, game profiles, namespace markers.
namespace GameFramework.Sound
{
    /// <summary>
    /// Only Loop is kept; Game Framework's PlaySoundParams also holds priority, volume, pitch and
    /// other settings.
    /// </summary>
    public sealed class PlaySoundParams
    {
        public bool Loop { get; set; }
    }
}

namespace GameFramework.Net
{
    public interface IHttpChannel
    {
        string BaseUrl { get; set; }

        string jwt { get; set; }

        void Send<T>(T packet);
    }

    public interface IHttpChannelHelper
    {
        string GetUrl(object packet);

        string Serialize(object packet);

        void HandleResponse(IHttpChannel channel, string url, string responseText);
    }
}

namespace GameFramework.GameSaver
{
    public abstract class GameProfileBase
    {
    }
}

namespace GameFramework.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace GameFramework.Localization
{
    internal static class NamespaceMarker
    {
    }
}

namespace GameFramework.Data
{
    internal static class NamespaceMarker
    {
    }
}
