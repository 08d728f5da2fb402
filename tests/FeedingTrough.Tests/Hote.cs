// The host's part for the tests: one load of the plug-in through the loader, a world, troughs and
// animals placed in it, frames run. The plug-in's state is static, so the tests run one at a time.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using FeedingTrough;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FeedingTrough.Tests;

public static class Hote
{
    private static readonly StringWriter Sortie = new();
    private static bool charge;

    public static string NouveauDossier() => Directory.CreateTempSubdirectory("FeedingTrough-").FullName;

    public static void Charger()
    {
        if (charge) return;
        charge = true;
        Console.SetOut(Sortie);
        PlayerPrefs.SetString("language", "English");
        Paths.ConfigPath = NouveauDossier();
        Chainloader.LoadPlugins(typeof(Plugin).Assembly);
    }

    // Un monde neuf, les réglages à leurs valeurs par défaut, le journal vidé.
    public static void Monde()
    {
        Charger();
        Plugin.Portee.Value = 15f;
        Plugin.NourrirSauvages.Value = false;
        Plugin.AuTravers.Value = 1f;
        Plugin.JournalRepas.Value = false;
        World.Load();
        Journal();
    }

    // Oublie les pièces et les matériaux : le prochain réveil les construit de nouveau.
    public static void Reconstruire()
    {
        foreach (var piece in Plugin.Pieces.Values) Object.DestroyImmediate(piece);
        Plugin.Pieces.Clear();
        Materiaux.Bois = null;
    }

    public static string Journal()
    {
        var texte = Sortie.ToString();
        Sortie.GetStringBuilder().Clear();
        return texte;
    }

    public static GameObject Prefab(string nom) => ZNetScene.instance.GetPrefab(nom);

    public static GameObject Poser(string nom, Vector3 position, float angle = 0f) =>
        Object.Instantiate(Prefab(nom), position, Quaternion.Euler(0f, angle, 0f));

    public static Auge Auge(Vector3 position, params (string item, int nombre)[] contenu)
    {
        var auge = Poser(Plugin.NomPrefab("planks"), position);
        foreach (var (item, nombre) in contenu) Inventaire(auge).AddItem(ObjectDB.instance.GetItemPrefab(item), nombre);
        return auge.GetComponent<Auge>();
    }

    public static Inventory Inventaire(Component c) => Inventaire(c.gameObject);
    public static Inventory Inventaire(GameObject g) => g.GetComponent<Container>().GetInventory();

    public static int Nombre(Component auge, string item) => Inventaire(auge).GetItem(item)?.m_stack ?? 0;

    public static GameObject Sanglier(Vector3 position, bool apprivoise = true)
    {
        var bete = Poser("Boar", position, 90f);
        bete.GetComponent<Character>().SetTamed(apprivoise);
        return bete;
    }

    private const float Image = 0.05f;

    public static void Secondes(float duree)
    {
        for (float fin = Time.time + duree; Time.time < fin;) Engine.RunFrame(Image);
    }

    // Des frames jusqu'à ce que la condition tienne, au plus la durée donnée ; vrai si elle tient.
    public static bool Jusqua(Func<bool> condition, float duree)
    {
        for (float fin = Time.time + duree; Time.time < fin; Engine.RunFrame(Image))
            if (condition()) return true;
        return condition();
    }

    public static GameObject Mur(Vector3 centre, Vector3 taille)
    {
        var mur = new GameObject("mur") { layer = LayerMask.NameToLayer("static_solid") };
        mur.transform.position = centre;
        mur.AddComponent<BoxCollider>().size = taille;
        return mur;
    }
}
