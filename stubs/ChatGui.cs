// Stand-in for the ChatGui of Photon Chat's demo, written from ChannelSelector's call: it shows the channel it
// is given as the current one, in a Text of its own. Not Photon's code.
using UnityEngine;
using UnityEngine.UI;

namespace Photon.Chat.Demo
{
    public class ChatGui : MonoBehaviour
    {
        public Text CurrentChannelText;

        public void ShowChannel(string channelName)
        {
            CurrentChannelText.text = channelName;
        }
    }
}
