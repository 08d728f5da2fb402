using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FeedingTrough
{
    /// Auge posée sur un coffre : les bêtes y mangent ce qu'il contient, et une
    /// garniture montre le contenu dans la boîte.
    public class Auge : MonoBehaviour
    {
        public const string RpcManger = "FeedingTrough_Manger";

        public static readonly List<Auge> Toutes = new();
        public static readonly Dictionary<string, Gabarit> Formes = new();

        public Vector3 CentreBoite, TailleBoite;

        public bool Ronde;
        public List<Zone> Zones = new();

        /// Signature du contenu déjà posé : la garniture n'est refaite que si elle change.
        private string signature = "";

        private ZNetView nview;
        private Container coffre;
        private Transform garniture;

        private void Awake()
        {
            if (Formes.TryGetValue(Utils.GetPrefabName(gameObject), out var gabarit))
            {
                CentreBoite = gabarit.CentreBoite;
                TailleBoite = gabarit.TailleBoite;
                Ronde = gabarit.Ronde;
                // The list is shared with the template, not copied.
                Zones = gabarit.Zones;
            }
            nview = GetComponent<ZNetView>();
            coffre = GetComponent<Container>();
            // Sans ZDO ni coffre, rien à enregistrer.
            if (nview == null || nview.GetZDO() == null || coffre == null) return;
            nview.Register<string>(RpcManger, RPC_Manger);
            // First refresh after 0.3 s, then every second.
            InvokeRepeating(nameof(Rafraichir), 0.3f, 1.0f);
        }

        private void OnEnable() => Toutes.Add(this);
        private void OnDisable() => Toutes.Remove(this);

        public bool Valide => nview != null && nview.IsValid() && coffre != null && coffre.GetInventory() != null;
        /// Centre de la boîte dans le monde.
        public Vector3 Centre => transform.TransformPoint(CentreBoite);

        /// Distance horizontale au bord de la boîte (ou du disque si Ronde), nulle dedans.
        public float DistanceBord(Vector3 point)
        {
            Vector3 p = transform.InverseTransformPoint(point) - CentreBoite;
            // In the round case, TailleBoite.x is the diameter. Example: with a width of 2, a
            // point 1.5 from the centre is 0.5 from the edge.
            if (Ronde) return Mathf.Max(0f, new Vector2(p.x, p.z).magnitude - TailleBoite.x / 2f);
            float x = Mathf.Max(0f, Mathf.Abs(p.x) - TailleBoite.x / 2f);
            float z = Mathf.Max(0f, Mathf.Abs(p.z) - TailleBoite.z / 2f);
            return Mathf.Sqrt(x * x + z * z);
        }

        public float Bas => Centre.y - TailleBoite.y / 2f;
        public float Haut => Centre.y + TailleBoite.y / 2f;

        /// Distance entre une bête (pied, rayon, hauteur) et la boîte ; enHauteur reçoit
        /// la part verticale.
        public float Ecart(Vector3 pied, float rayon, float hauteur, out float enHauteur)
        {
            float horizontal = Mathf.Max(0f, DistanceBord(pied) - rayon);
            // Positive only if the box is entirely above the head or entirely below the feet.
            enHauteur = Mathf.Max(0f, Mathf.Max(Bas - (pied.y + hauteur), pied.y - Haut));
            return Mathf.Sqrt(horizontal * horizontal + enHauteur * enHauteur);
        }

        /// Point devant le bord, un peu plus loin que le rayon de la bête.
        public Vector3 PlaceRepas(Vector3 depuis, float rayon)
        {
            return DevantLeBord(depuis, rayon + 0.1f);
        }

        /// Point au pied de la boîte, à la distance donnée du bord, du côté de depuis.
        public Vector3 DevantLeBord(Vector3 depuis, float distance)
        {
            Vector3 p = transform.InverseTransformPoint(depuis) - CentreBoite;
            p.y = 0f;
            Vector3 cible;
            if (Ronde)
            {
                // From the exact centre there is no direction, so forward is used.
                cible = (p.sqrMagnitude > 1e-4f ? p.normalized : Vector3.forward) * (TailleBoite.x / 2f + distance);
            }
            else
            {
                // Point de la paroi le plus proche ; depuis l'intérieur, la paroi avant ou
                // arrière selon le côté.
                var clampe = new Vector3(Mathf.Clamp(p.x, -TailleBoite.x / 2f, TailleBoite.x / 2f), 0f, Mathf.Clamp(p.z, -TailleBoite.z / 2f, TailleBoite.z / 2f));
                var ecart = p - clampe;
                // A point inside the box is pushed onto the front wall (z ≥ 0) or the back wall,
                // keeping its x.
                if (ecart.sqrMagnitude < 1e-4f)
                {
                    ecart = new Vector3(0f, 0f, p.z >= 0f ? 1f : -1f);
                    clampe = new Vector3(clampe.x, 0f, Mathf.Sign(ecart.z) * TailleBoite.z / 2f);
                }
                cible = clampe + ecart.normalized * distance;
            }
            var point = transform.TransformPoint(cible + new Vector3(CentreBoite.x, 0f, CentreBoite.z));
            // Height is forced to the bottom of the box, whatever the height of depuis.
            point.y = Bas;
            return point;
        }

        /// Premier item du contenu dont un prefab est dans la liste.
        public ItemDrop.ItemData NourriturePour(List<ItemDrop> mange)
        {
            if (!Valide || mange == null) return null;
            foreach (var item in coffre.GetInventory().GetAllItems())
                foreach (var prefab in mange)
                    if (prefab != null && prefab.m_itemData.m_shared.m_name == item.m_shared.m_name)
                        return item;
            return null;
        }

        /// Demande le retrait d'un item du coffre ; seul le propriétaire le retire.
        public void Manger(string nom)
        {
            if (Valide) nview.InvokeRPC(RpcManger, nom);
        }

        private void RPC_Manger(long expediteur, string nom)
        {
            // Every client receives the call, but only the owner of the ZDO removes the item, so
            // it is removed once.
            if (!nview.IsOwner() || coffre == null) return;
            var inventaire = coffre.GetInventory();
            var item = inventaire?.GetItem(nom, -1, false);
            if (item != null) inventaire.RemoveOneItem(item);
        }

        private void Rafraichir()
        {
            if (!Valide) return;
            var items = coffre.GetInventory().GetAllItems();
            // Stacks are counted in copy bands, so a change inside a band does not rebuild the
            // garnish.
            string empreinte = string.Join("|", items.Select(o => $"{o.m_dropPrefab?.name}:{Copies(o.m_stack)}"));
            if (empreinte == signature) return;
            signature = empreinte;
            // Destroy is deferred until the end of the frame, so the old garnish still shows
            // alongside the new one for a moment.
            if (garniture != null) Destroy(garniture.gameObject);
            garniture = new GameObject("Garniture").transform;
            garniture.SetParent(transform, false);
            var pondere = items
                .Where(o => o.m_dropPrefab != null)
                .Select(o => (o.m_dropPrefab, Copies(o.m_stack)))
                .ToList();
            Garniture.Poser(garniture, Zones, pondere,
                nview.GetZDO().m_uid.GetHashCode(), gameObject.layer);
        }

        /// <summary>
        /// One copy, plus one per 8 items, capped at 4: 0 to 7 give 1, 8 give 2, 24 and more give
        /// 4.
        /// </summary>
        private static int Copies(int pile) => Mathf.Clamp(1 + pile / 8, 1, 4);
    }
}
