using Robo.Data;
using Steamworks;
using UnityEngine;

namespace Robo
{
    //taken from
    //https://partner.steamgames.com/doc/features/overlay

    //class defined for button being able to call method to open store page
    public class OpenStoreInSteamOverlay : MonoBehaviour
    {
        //method to open store page given the in app id
        //app id can be found at: https://partner.steamgames.com/doc/store/editing#api
        public void Open(int inAppId)
        {
            // Falls back to the public store page when the client is not initialized, so the
            // button still works outside the client.
            if (SteamManager.initialized)
            {
                SteamFriends.ActivateGameOverlayToStore(new AppId_t((uint)inAppId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
            }
            else //if unable to open steam overlay, open in normal browser
            {
                Debug.Log("Cannot not open store page in Steam Overlay because Steam support in not enable or initialized..");
                Application.OpenURL("https://store.steampowered.com/app/" + inAppId.ToString() + "/");
            }
        }

        //open store page for this App (robozzle) in steam overlay
        public void OpenThisApp()
        {
            // The app id is unsigned but Open takes an int, so it is cast here and cast back to
            // uint inside Open.
            Open((int)SteamManager.appID.m_AppId);
        }
    }
}
