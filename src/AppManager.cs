using UnityEngine;

namespace Robo
{
    //the game's first script, started by the engine
    public class AppManager : MonoBehaviour
    {
        private void Awake()
        {
            SteamManager.Initialize();
        }
    }
}
