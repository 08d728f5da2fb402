using HarmonyLib;
using UnityEngine;

namespace FeedingTrough
{
    // Les pièces sont enregistrées au réveil de la scène réseau et de la base d'objets.

    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    public static class ZNetScene_Awake_Patch
    {
        public static void Postfix(ZNetScene __instance)
        {
            Plugin.Enregistrer(__instance);
        }
    }

    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    public static class ObjectDB_Awake_Patch
    {
        public static void Postfix()
        {
            // ZNetScene.instance may still be null at this point; Enregistrer then returns without
            // doing anything.
            Plugin.Enregistrer(ZNetScene.instance);
        }
    }
}
