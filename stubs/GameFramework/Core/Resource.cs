// Stand-in for the Game Framework fork: asset loading callbacks.
namespace GameFramework.Resource
{
    public enum LoadResourceStatus
    {
        NotExist,
        AssetError,
    }

    public delegate void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData);

    public delegate void LoadAssetFailureCallback(string assetName, LoadResourceStatus status, string errorMessage, object userData);

    public sealed class LoadAssetCallbacks
    {
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback)
            : this(loadAssetSuccessCallback, null)
        {
        }

        /// <summary>
        /// A null success callback is accepted here; Game Framework throws.
        /// </summary>
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback, LoadAssetFailureCallback loadAssetFailureCallback)
        {
            LoadAssetSuccessCallback = loadAssetSuccessCallback;
            LoadAssetFailureCallback = loadAssetFailureCallback;
        }

        public LoadAssetSuccessCallback LoadAssetSuccessCallback { get; }

        public LoadAssetFailureCallback LoadAssetFailureCallback { get; }
    }
}
