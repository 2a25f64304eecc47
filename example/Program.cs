// Plays the Unity player's part: wakes the app manager, clicks the URL button with the first
// argument and the store button with the second (this app's page without one), then quits.
using System.Reflection;
using Robo;
using UnityEngine;

AppManager appManager = new AppManager();
typeof(AppManager).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(appManager, null);

new OpenURLInSteamOverlay().Open(args[0]);
if (args.Length > 1)
    new OpenStoreInSteamOverlay().Open(int.Parse(args[1]));
else
    new OpenStoreInSteamOverlay().OpenThisApp();

Application.Quit();
