// The start: does the host's part (the loader, a world, a placed trough, food, a hungry animal)
// and prints what the plug-in does. The optional argument is the language the player picked.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using FeedingTrough;
using UnityEngine;
using Object = UnityEngine.Object;

// With no argument the language is English; run with French as the first argument and the
// preference is French.
PlayerPrefs.SetString("language", args.Length > 0 ? args[0] : "English");
// Config files go to a folder under the temp directory, so the config stub reads back whatever an
// earlier run saved there.
Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "FeedingTrough-example");
Chainloader.LoadPlugins(typeof(Plugin).Assembly);
Plugin.JournalRepas.Value = true;
// Called with no other mods, so ObjectDB and ZNetScene get the prefab list unchanged; both
// singletons used below exist only after this call.
World.Load();

Console.WriteLine("Troughs in the hammer's piece table:");
var table = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
// Only pieces named with the piece_feedingtrough_ prefix are listed, so the chest and the other
// stock pieces are skipped.
foreach (var piece in table.m_pieces.Where(p => p.name.StartsWith("piece_feedingtrough_")).Select(p => p.GetComponent<Piece>()))
    Console.WriteLine($"  {Localization.instance.Localize(piece.m_name)} ({piece.name}): "
        + string.Join(" + ", piece.m_resources.Select(r => $"{r.m_amount} {r.m_resItem.name}"))
        + $", icon {piece.m_icon.texture.width}x{piece.m_icon.texture.height}");

var trough = Object.Instantiate(ZNetScene.instance.GetPrefab(Plugin.NomPrefab("planks")), Vector3.zero, Quaternion.identity);
var inventory = trough.GetComponent<Container>().GetInventory();
// Items stack to 50 in the item stub, so each of these foods fills a single slot, the 40
// raspberries included.
foreach (var (item, amount) in new[] { ("Carrot", 5), ("Turnip", 8), ("Raspberry", 40) })
    inventory.AddItem(ObjectDB.instance.GetItemPrefab(item), amount);
// Fifty engine frames pass before the trough's Garniture child is read.
for (int i = 0; i < 50; i++) Engine.RunFrame();
var garnish = trough.transform.Find("Garniture");
Console.WriteLine($"The trough shows {garnish.childCount} copies of its food: "
    + string.Join(", ", garnish.Cast<Transform>().GroupBy(t => t.name).Select(g => $"{g.Count()} {g.Key}")));

// The boar is placed 8 units from the trough, beyond the 5-unit range in which the MonsterAI stub
// looks for food lying on the ground.
var boar = Object.Instantiate(ZNetScene.instance.GetPrefab("Boar"), new Vector3(8f, 0f, 0f), Quaternion.identity);
boar.GetComponent<Character>().SetTamed(true);
// Time.time is engine time: the loop below runs frames until the carrot stack drops below 5 or 60
// seconds pass, so only the first carrot taken is seen.
float start = Time.time;
while (inventory.GetItem("Carrot").m_stack == 5 && Time.time - start < 60f) Engine.RunFrame();
Console.WriteLine($"After {Time.time - start:0.0} s the tamed boar is {(boar.GetComponent<Tameable>().IsHungry() ? "still hungry" : "fed")}; the trough holds "
    + string.Join(", ", inventory.GetAllItems().Select(i => $"{i.m_stack} {i.m_shared.m_name}")));
