/*
 * Shows a red warning in Description whenever the Photon Chat AppId is empty, and clears the text
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Photon.Chat.Demo
{
    /// <summary>
    /// ExecuteInEditMode makes Update run in the editor as well, so the warning shows without
    /// entering play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class ChatAppIdCheckerUI : MonoBehaviour
    {
        public Text Description;

        public bool WizardOpenedOnce;

        public void Update()
        {
            bool appIdIsMissing = false;
            string description = string.Empty;

            // can't use Chat yet, when no Appid is set.
            appIdIsMissing = string.IsNullOrEmpty(Photon.Pun.PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat);

            if (appIdIsMissing)
            {
                description = "<Color=Red>WARNING:</Color>\nPlease setup a Chat AppId in the PhotonServerSettings file.";
            }

            Description.text = description;


        }
    }

}
