// Stand-in for the PeakStatsEx add-on: its plugin type and the stamina bar whose Update is patched.
using BepInEx;
using UnityEngine;

namespace PeakStatsEx
{
    public class Plugin : BaseUnityPlugin
    {
    }
}

namespace PeakStatsEx.MonoBehaviours
{
    public class CharacterStaminaBar : MonoBehaviour
    {
        private void Update()
        {
        }
    }
}
