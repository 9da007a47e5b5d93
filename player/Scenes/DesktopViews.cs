// Scene "Desktop": the view prefabs that uiFile.SetUrl instantiates for each kind of file.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        static GameObject ViewPrefab(Common.Kind kind)
        {
            GameObject view = UI("ui" + kind, null, 300, 170, typeof(RawImage));
            Stretch(view);
            switch (kind)
            {
                case Common.Kind.Unknown: view.AddComponent<uiUnknown>(); break;
            }
            return Prefab(view);
        }
    }
}
