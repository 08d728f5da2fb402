using System.Collections.Generic;
using UnityEngine;

namespace FeedingTrough;

/// <summary>
/// Le visuel d'un modèle d'auge, avec sa boîte englobante et les zones où poser son contenu.
/// </summary>
public class Gabarit
{
    /// <summary>Identifiant du modèle.</summary>
    public string Id;
    /// <summary>Le visuel du modèle.</summary>
    public GameObject Visuel;
    /// <summary>Centre de la boîte englobante du modèle, dans ses coordonnées d'origine.</summary>
    public Vector3 CentreBoite;
    /// <summary>Taille de la boîte englobante du modèle.</summary>
    public Vector3 TailleBoite;
    /// <summary>Vrai si le modèle est rond.</summary>
    public bool Ronde;
    /// <summary>Zones du modèle, dans les coordonnées d'origine, où poser le contenu.</summary>
    public readonly List<Zone> Zones = new();
}
