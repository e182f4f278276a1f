/*
 * Shows a loading screen with one of four numbered images chosen at random. It fires
 * LoadingUIOpendedEventArgs once that image has loaded, and it closes itself on
 * LoadFinishEventArgs, which it listens for only while open.
 */
using GameFramework.Event;
using GarviRio;
using UnityEngine.UI;
using UnityEngine;
using DalveTec.Events;

namespace DalveTec.UI
{
    public class UILoading : UGuiForm
    {
        [UIChild("img_loading")] private Image m_imgLoading;

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            BeginLoadAsset();
            GameEntry.Event.Subscribe(LoadFinishEventArgs.EventID, OnLoadFinished);
            
            // Random.Range with ints excludes the upper bound, so the index is 1 to 4. D2 pads it
            // to two digits, so 3 becomes loading_03.
            m_imgLoading.ChangeSprite($"Loading/loading_{Random.Range(1,5).ToString("D2")}" , () =>
            {
                EndLoadAsset();
                GameEntry.Event.Fire(LoadingUIOpendedEventArgs.EventID, new LoadingUIOpendedEventArgs());
            });
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(LoadFinishEventArgs.EventID, OnLoadFinished);
        }

        private void OnLoadFinished(object sender, GameEventArgs e)
        {
            Close();
        }
    }
}
