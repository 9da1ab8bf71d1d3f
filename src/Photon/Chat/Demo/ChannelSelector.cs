using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Photon.Chat.Demo
{
    // a component of the Channel Selection Button prefab. contains the channel name to display and write to when pressed.
    public class ChannelSelector : MonoBehaviour, IPointerClickHandler
    {
        public string Channel;


        public void SetChannel(string channel)
        {
            this.Channel = channel;

            // Takes the first Text on this object or its children; without one this throws.
            Text t = GetComponentInChildren<Text>();
            t.text = Channel;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // ChatGui is looked up at click time, so one must be active in the scene.
            ChatGui chatManager = FindObjectOfType<ChatGui>();
            chatManager.ShowChannel(Channel);
        }
    }
}
