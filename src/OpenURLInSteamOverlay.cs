using Steamworks;
using UnityEngine;

namespace Robo
{
    //taken from
    //https://partner.steamgames.com/doc/features/overlay
    
    //Drop this class on a button to bring up the overlay browser in the specified URL.
    public class OpenURLInSteamOverlay: MonoBehaviour
    {
        //method for opening webpage given the url
        public void Open(string inURL)
        {
            // The overlay needs an initialized client, otherwise the URL goes to the system
            // browser.
            if (SteamManager.initialized)
                SteamFriends.ActivateGameOverlayToWebPage(inURL);
            else
            {
                Debug.Log("Cannot not open URL in Steam Overlay because Steam support is not enable or initialized.");
                Application.OpenURL(inURL);
            }

        }
    }
}
