// The build's scenes, in order (Desktop first), each with the builder that makes its objects.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        public static void Register()
        {
            SceneManager.Scenes.Clear();
            SceneManager.Scenes.Add(new KeyValuePair<string, Action>("Desktop", Desktop));
            SceneManager.Scenes.Add(new KeyValuePair<string, Action>("Timeline", Timeline));
            SceneManager.Scenes.Add(new KeyValuePair<string, Action>("Sheets", Sheets));
            SceneManager.Scenes.Add(new KeyValuePair<string, Action>("Arial", Arial));
            SceneManager.Scenes.Add(new KeyValuePair<string, Action>("Pixels", Pixels));
        }
    }
}
