using UnityEngine;
using UnityEngine.UI;

namespace Photon.Chat.Demo
{
    [ExecuteInEditMode]
    public class ChatAppIdCheckerUI : MonoBehaviour
    {
        public Text Description;

        public bool WizardOpenedOnce;

        public void Update()
        {
            bool appIdIsSet = false;
            string description = string.Empty;

            // can't use Chat yet, when no Appid is set.
            appIdIsSet = string.IsNullOrEmpty(Photon.Pun.PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat);

            if (appIdIsSet)
            {
                description = "<Color=Red>WARNING:</Color>\nPlease setup a Chat AppId in the PhotonServerSettings file.";
            }

            Description.text = description;


        }
    }

}
