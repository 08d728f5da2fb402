/*
 * Holds the mod's texts in every language the game lists, with English as the fallback, and
 * chooses the language and culture to format them with. LangueDuJeu reads the player's saved
 * language until the game's Localization singleton exists, then asks that singleton. Texte finds a
 * key and picks the column for that language, and Format fills in the placeholders using the
 * matching culture. Langues, Cultures and each array in Textes are parallel: index i means the
 * same language in all of them, so their order and length must stay the same.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace FeedingTrough
{
    /// <summary>
    /// Apart from the jeuPret flag, everything here is read-only after type initialisation.
    /// </summary>
    internal static class Traductions
    {
        /// <summary>
        /// The flag is set once the game's Localization singleton has been seen, and from then on
        /// the saved-preference path is never taken.
        /// </summary>
        private static bool jeuPret;

        /// <summary>
        /// The name of the game's current language, in the same form as the entries of Langues.
        /// Texte and Culture read it again on every call made with a null language.
        /// </summary>
        internal static string LangueDuJeu
        {
            get
            {
                try
                {
                    // The check runs until the singleton has been seen, and once it has, each
                    // later call goes straight to the game's selection.
                    if (!jeuPret)
                    {
                        // While the static m_instance field read by reflection is still null,
                        // Localization.instance is not touched. The language saved under the
                        // PlayerPrefs key "language" is returned instead, or "English" if none is
                        // saved.
                        if (TraductionDuJeu != null && TraductionDuJeu.GetValue(null) == null)
                            return PlayerPrefs.GetString("language", "English");
                        // This is also reached when the field could not be found at all, and then
                        // Localization.instance is used at once.
                        jeuPret = true;
                    }
                    // From here on, the language is whatever the game currently has selected, so a
                    // change made in the game's settings shows on the next call.
                    return Localization.instance.GetSelectedLanguage();
                }
                catch (Exception)
                {
                    // Any exception, such as a null Localization.instance, yields English, the
                    // language of column 0.
                    return "English";
                }
            }
        }

        /// <summary>
        /// Returns the text for cle in langue, or in the game's current language when langue is
        /// null.
        /// </summary>
        internal static string Texte(string cle, string langue = null)
        {
            // An unknown key comes back unchanged, so a missing entry shows its key instead of
            // throwing.
            if (!Textes.TryGetValue(cle, out string[] traductions)) return cle;

            // The position in Langues is also the column in every array of Textes, and an unlisted
            // language gives -1.
            int i = Array.IndexOf(Langues, langue ?? LangueDuJeu);
            // Column 0 is English and the fallback. An unlisted language (-1), English itself, an
            // index past the array, or a null or empty entry all return traductions[0]. German (4)
            // for "journal_repas" is null and gives "{0} ate {1} from a trough", while French (2)
            // has its own text.
            if (i <= 0 || i >= traductions.Length || string.IsNullOrEmpty(traductions[i])) return traductions[0];
            // For a listed language with its own entry, such as Swedish (1) for "stone_nom", that
            // column is returned.
            return traductions[i];
        }

        /// <summary>
        /// Builds a message from a Textes template, with values inserted using the culture of the
        /// same language.
        /// </summary>
        internal static string Format(string cle, string langue, object[] valeurs)
        {
            // The template follows Texte's fallback to English, but the culture below still
            // follows the requested language, so a German log line written in English words still
            // formats numbers with de-DE.
            string patron = Texte(cle, langue);
            // With no values, the template is returned as is, and its braces are not read as
            // placeholders. Otherwise string.Format needs at least one more value than the highest
            // placeholder index, or it throws FormatException. journal_materiaux, for example,
            // uses {0} to {4} and so needs five values.
            return valeurs == null || valeurs.Length == 0 ? patron : string.Format(Culture(langue), patron, valeurs);
        }

        /// <summary>
        /// Gives the culture used to format values inside messages for a language, defaulting to
        /// the game's current language.
        /// </summary>
        internal static CultureInfo Culture(string langue = null)
        {
            // This repeats Texte's lookup, so a null langue again resolves to the game's language.
            // "French" gives 2 and so fr-FR, and an unlisted name gives -1.
            int i = Array.IndexOf(Langues, langue ?? LangueDuJeu);
            // An unlisted language uses Cultures[0], en-US. A culture name the runtime cannot
            // create falls back to the invariant culture, so this method does not throw.
            try { return CultureInfo.GetCultureInfo(i < 0 ? Cultures[0] : Cultures[i]); }
            catch { return CultureInfo.InvariantCulture; }
        }

        /// <summary>
        /// The 36 language names, with English at index 0. Their order sets the column of every
        /// array in Textes and the matching entry in Cultures, and Texte and Culture compare them
        /// by exact string match.
        /// </summary>
        internal static readonly string[] Langues =
        {
            "English", "Swedish", "French", "Italian", "German", "Spanish", "Russian", "Romanian", "Bulgarian", "Macedonian",
            "Finnish", "Danish", "Norwegian", "Icelandic", "Turkish", "Lithuanian", "Czech", "Hungarian", "Slovak", "Polish",
            "Dutch", "Portuguese_European", "Portuguese_Brazilian", "Chinese", "Chinese_Trad", "Japanese", "Korean", "Hindi", "Thai", "Abenaki",
            "Croatian", "Georgian", "Greek", "Serbian", "Ukrainian", "Latvian"
        };

        /// <summary>
        /// One culture name for each entry of Langues, at the same index and 36 in total. Abenaki
        /// (29) has no culture of its own here and uses en-US, and Serbian uses the Latin-script
        /// culture.
        /// </summary>
        private static readonly string[] Cultures =
        {
            "en-US", "sv-SE", "fr-FR", "it-IT", "de-DE", "es-ES", "ru-RU", "ro-RO", "bg-BG", "mk-MK",
            "fi-FI", "da-DK", "nb-NO", "is-IS", "tr-TR", "lt-LT", "cs-CZ", "hu-HU", "sk-SK", "pl-PL",
            "nl-NL", "pt-PT", "pt-BR", "zh-CN", "zh-TW", "ja-JP", "ko-KR", "hi-IN", "th-TH", "en-US",
            "hr-HR", "ka-GE", "el-GR", "sr-Latn-RS", "uk-UA", "lv-LV"
        };

        /// <summary>
        /// Each key maps to 36 strings in the order of Langues, and column 0 must be set because
        /// every null or empty column falls back to it. The keys ending in _nom and the two
        /// descriptions are filled for every language except Abenaki. The "desc" texts end with
        /// per-animal food lists after a line break. The keys starting with journal_ have only
        /// English and French, with {0}, {1} and so on filled by Format. journal_charge,
        /// journal_repas, journal_piece, journal_apercu, journal_icone_vide and journal_icone take
        /// two values, and journal_materiaux_remplaces takes one. Adding a language means adding
        /// one element at the same position in Langues, Cultures and every array here.
        /// </summary>
        internal static readonly Dictionary<string, string[]> Textes = new Dictionary<string, string[]>
        {
            ["planks_nom"] = new string[]
            {
                "Plank feeding trough", "Foderho av plankor", "Mangeoire en planches", "Mangiatoia di assi", "Futtertrog aus Brettern",
                "Comedero de tablones", "Кормушка из досок", "Hrănitoare din scânduri", "Хранилка от дъски", "Јасли од штици",
                "Lankkuinen ruokintakaukalo", "Fodertrug af planker", "Fôrtrau av planker", "Fóðurtrog úr plönkum", "Tahta yemlik",
                "Lentinis lovys", "Koryto z prken", "Deszka etetővályú", "Kŕmidlo z dosiek", "Koryto z desek",
                "Voerbak van planken", "Comedouro de tábuas", "Cocho de tábuas", "木板饲料槽", "木板飼料槽",
                "板の餌箱", "판자 여물통", "तख्तों की नाँद", "รางอาหารไม้กระดาน", null,
                "Hranilica od dasaka", "ფიცრის ბაგა", "Ταΐστρα από σανίδες", "Hranilica od dasaka", "Годівниця з дощок",
                "Dēļu barotava"
            },
            ["log_nom"] = new string[]
            {
                "Hollowed log trough", "Urholkad stockho", "Auge en tronc creusé", "Truogolo di tronco scavato", "Ausgehöhlter Stammtrog",
                "Comedero de tronco vaciado", "Корыто из выдолбленного бревна", "Jgheab din buștean scobit", "Корито от издълбан дънер", "Корито од издлабен трупец",
                "Koverrettu tukkikaukalo", "Udhulet stammetrug", "Uthult stokktrau", "Útholað drumbstrog", "Oyulmuş kütük yemlik",
                "Išskaptuoto rąsto lovys", "Koryto z vydlabaného kmene", "Kivájt rönkvályú", "Koryto z vydlabaného kmeňa", "Koryto z wydrążonej kłody",
                "Uitgeholde stamtrog", "Cocho de tronco escavado", "Cocho de tronco escavado", "挖空原木食槽", "挖空原木食槽",
                "くり抜いた丸太の飼い葉桶", "속을 판 통나무 여물통", "खोखले लट्ठे की नाँद", "รางอาหารจากซุงขุด", null,
                "Korito od izdubljenog balvana", "გამოთლილი მორის ღარი", "Γούρνα από σκαμμένο κορμό", "Korito od izdubljenog balvana", "Корито з видовбаної колоди",
                "Izdobta baļķa sile"
            },
            ["tub_nom"] = new string[]
            {
                "Hooped feeding tub", "Bandat foderkar", "Baquet cerclé", "Mastello cerchiato", "Bereifter Futterbottich",
                "Tina con aros", "Кадка с обручами", "Ciubăr cu cercuri", "Каца с обръчи", "Каца со обрачи",
                "Vanteellinen ruokintasaavi", "Foderbalje med bånd", "Bøylebundet fôrstamp", "Gjarðabundinn fóðurbali", "Çemberli yem teknesi",
                "Apkaustytas ėdalo kubilas", "Okovaná krmná káď", "Abroncsos etetődézsa", "Obručová kŕmna kaďa", "Okuta balia na paszę",
                "Voerkuip met hoepels", "Tina com aros", "Tina com aros", "箍圈饲料桶", "箍圈飼料桶",
                "たが締めの餌桶", "테를 두른 먹이통", "छल्लेदार चारा टब", "ถังอาหารรัดห่วง", null,
                "Okovana kaca za hranu", "სალტიანი საკვების გობი", "Κάδος τροφής με στεφάνια", "Okovana kaca za hranu", "Діжка для корму з обручами",
                "Stīpots barības kubls"
            },
            ["feedwater_nom"] = new string[]
            {
                "Feed and water trough", "Foder- och vattenho", "Mangeoire et abreuvoir", "Mangiatoia e abbeveratoio", "Futter- und Wassertrog",
                "Comedero y bebedero", "Кормушка с поилкой", "Hrănitoare și adăpătoare", "Хранилка и поилка", "Јасли и појалка",
                "Ruoka- ja vesikaukalo", "Foder- og vandtrug", "Fôr- og vanntrau", "Fóður- og vatnstrog", "Yemlik ve suluk",
                "Ėdalo ir vandens lovys", "Krmné a napájecí koryto", "Etető- és itatóvályú", "Kŕmidlo a napájadlo", "Paśnik z poidłem",
                "Voer- en drinkbak", "Comedouro e bebedouro", "Cocho e bebedouro", "饲料与饮水槽", "飼料與飲水槽",
                "餌と水の飼い葉桶", "먹이 및 물 여물통", "चारे और पानी की नाँद", "รางอาหารและน้ำ", null,
                "Hranilica i pojilica", "საკვებისა და წყლის ღარი", "Ταΐστρα και ποτίστρα", "Hranilica i pojilica", "Годівниця з напувалкою",
                "Barības un ūdens sile"
            },
            ["stone_nom"] = new string[]
            {
                "Stone feeding trough", "Foderho av sten", "Auge en pierre", "Mangiatoia di pietra", "Steinerner Futtertrog",
                "Comedero de piedra", "Каменная кормушка", "Hrănitoare din piatră", "Каменна хранилка", "Камени јасли",
                "Kivinen ruokintakaukalo", "Fodertrug af sten", "Fôrtrau av stein", "Fóðurtrog úr steini", "Taş yemlik",
                "Akmeninis lovys", "Kamenné koryto", "Kő etetővályú", "Kamenné kŕmidlo", "Kamienne koryto",
                "Stenen voerbak", "Comedouro de pedra", "Cocho de pedra", "石制饲料槽", "石製飼料槽",
                "石の餌箱", "돌 여물통", "पत्थर की नाँद", "รางอาหารหิน", null,
                "Kamena hranilica", "ქვის ბაგა", "Πέτρινη ταΐστρα", "Kamena hranilica", "Кам'яна годівниця",
                "Akmens barotava"
            },
            ["desc"] = new string[]
            {
                "Put food in it: hungry tamed animals nearby come and eat from it on their own, just like food lying on the ground, but nothing gets picked up by passers-by.\nBoars: carrots, turnips, berries, mushrooms. Hens: seeds, barley, dandelions. Wolves: raw meat and fish. Lox: barley, cloudberries, flax.",
                "Lägg mat i den: hungriga tama djur i närheten kommer och äter ur den av sig själva, precis som av mat som ligger på marken, men ingen som går förbi plockar upp något.\nVildsvin: morötter, rovor, bär, svampar. Hönor: frön, korn, maskrosor. Vargar: rått kött och fisk. Oxödlor: korn, hjortron, lin.",
                "Mets-y de la nourriture : les animaux apprivoisés qui ont faim viennent y manger d'eux-mêmes, comme de la nourriture posée au sol, mais rien n'est ramassé par ceux qui passent.\nSangliers : carottes, navets, baies, champignons. Poules : graines, orge, pissenlits. Loups : viande crue et poisson. Lox : orge, mûres des nuages, lin.",
                "Mettici del cibo: gli animali addomesticati affamati nei dintorni vengono a mangiarne da soli, proprio come il cibo lasciato a terra, ma nessuno di passaggio raccoglie nulla.\nCinghiali: carote, rape, bacche, funghi. Galline: semi, orzo, denti di leone. Lupi: carne cruda e pesce. Lox: orzo, camemori, lino.",
                "Leg Futter hinein: Hungrige gezähmte Tiere in der Nähe kommen von selbst und fressen daraus, genau wie Futter, das auf dem Boden liegt, aber wer vorbeigeht, hebt nichts auf.\nWildschweine: Karotten, Rüben, Beeren, Pilze. Hennen: Samen, Gerste, Löwenzahn. Wölfe: rohes Fleisch und Fisch. Lox: Gerste, Moltebeeren, Flachs.",
                "Pon comida dentro: los animales domesticados hambrientos de los alrededores vienen a comer solos, igual que la comida tirada en el suelo, pero nadie que pase recoge nada.\nJabalíes: zanahorias, nabos, bayas, setas. Gallinas: semillas, cebada, dientes de león. Lobos: carne cruda y pescado. Lueys: cebada, moras de los pantanos, lino.",
                "Положите в неё еду: голодные приручённые животные поблизости сами приходят и едят из неё, как еду с земли, но прохожие ничего не подбирают.\nКабаны: морковь, репа, ягоды, грибы. Куры: семена, ячмень, одуванчики. Волки: сырое мясо и рыба. Быкоящеры: ячмень, морошка, лён.",
                "Pune mâncare în ea: animalele îmblânzite flămânde din apropiere vin singure să mănânce din ea, exact ca din mâncarea lăsată pe jos, dar nimeni care trece pe acolo nu ridică nimic.\nMistreți: morcovi, napi, fructe de pădure, ciuperci. Găini: semințe, orz, păpădii. Lupi: carne crudă și pește. Lox: orz, mure, in.",
                "Сложи храна в нея: гладните опитомени животни наблизо идват сами да ядат от нея, точно както от храна, оставена на земята, но минувачите не вдигат нищо.\nГлигани: моркови, ряпа, горски плодове, гъби. Кокошки: семена, ечемик, глухарчета. Вълци: сурово месо и риба. Локсове: ечемик, облаковинки, лен.",
                "Стави храна во нив: гладните припитомени животни во близина сами доаѓаат да јадат од нив, исто како од храна оставена на земја, но минувачите не собираат ништо.\nДиви свињи: моркови, репа, бобинки, печурки. Кокошки: семиња, јачмен, глуварчиња. Волци: сурово месо и риба. Локсови: јачмен, боровинки, лен.",
                "Laita siihen ruokaa: lähistön nälkäiset kesyt eläimet tulevat itse syömään siitä, aivan kuin maassa olevaa ruokaa, mutta ohikulkijat eivät poimi mitään.\nVillisiat: porkkanat, nauriit, marjat, sienet. Kanat: siemenet, ohra, voikukat. Sudet: raaka liha ja kala. Myskiliskot: ohra, lakat, pellava.",
                "Læg foder i det: sultne tamme dyr i nærheden kommer selv og spiser af det, ligesom af mad, der ligger på jorden, men forbipasserende samler intet op.\nVildsvin: gulerødder, majroer, bær, svampe. Høner: frø, byg, mælkebøtter. Ulve: råt kød og fisk. Lox: byg, multebær, hør.",
                "Legg mat i det: sultne temmede dyr i nærheten kommer og spiser av det på egen hånd, akkurat som av mat som ligger på bakken, men ingen som går forbi plukker opp noe.\nVillsvin: gulrøtter, neper, bær, sopp. Høner: frø, bygg, løvetann. Ulver: rått kjøtt og fisk. Lox: bygg, moltebær, lin.",
                "Settu mat í það: svöng tamin dýr í grenndinni koma sjálf og éta úr því, rétt eins og mat sem liggur á jörðinni, en enginn sem gengur hjá tekur neitt upp.\nVillisvín: gulrætur, næpur, ber, sveppir. Hænur: fræ, bygg, túnfíflar. Úlfar: hrátt kjöt og fiskur. Luxar: bygg, múltuber, hör.",
                "İçine yiyecek koy: yakındaki aç evcil hayvanlar, tıpkı yerde duran yiyecekler gibi gelip kendiliğinden ondan yer, ama yoldan geçenler hiçbir şey almaz.\nYaban domuzları: havuç, şalgam, meyveler, mantar. Tavuklar: tohum, arpa, karahindiba. Kurtlar: çiğ et ve balık. Lox'lar: arpa, Norveç böğürtleni, keten.",
                "Įdėk į jį maisto: alkani prijaukinti gyvūnai netoliese patys ateina iš jo ėsti, kaip ir maisto, gulinčio ant žemės, bet praeiviai nieko nepaima.\nŠernai: morkos, ropės, uogos, grybai. Vištos: sėklos, miežiai, kiaulpienės. Vilkai: žalia mėsa ir žuvis. Loksai: miežiai, tekšės, linai.",
                "Dej do něj jídlo: hladová ochočená zvířata v okolí sama přicházejí a žerou z něj, stejně jako jídlo ležící na zemi, ale nikdo, kdo jde kolem, nic nesebere.\nKanci: mrkev, tuřín, bobule, houby. Slepice: semena, ječmen, pampelišky. Vlci: syrové maso a ryby. Loxové: ječmen, morušky, len.",
                "Tegyél bele ételt: a közeli éhes, megszelídített állatok maguktól odajönnek enni belőle, akárcsak a földön heverő ételből, de az arra járók semmit sem vesznek fel.\nVaddisznók: répa, fehérrépa, bogyók, gomba. Tyúkok: magvak, árpa, pitypang. Farkasok: nyers hús és hal. Loxok: árpa, törpemálna, len.",
                "Daj doň jedlo: hladné skrotené zvieratá v okolí si samy prídu z neho žrať, rovnako ako jedlo ležiace na zemi, ale okoloidúci nič nezoberú.\nDiviaky: mrkva, repa, bobule, huby. Sliepky: semená, jačmeň, púpavy. Vlky: surové mäso a ryby. Loxy: jačmeň, morušky, ľan.",
                "Włóż do niego jedzenie: głodne oswojone zwierzęta w pobliżu same przychodzą z niego jeść, tak jak z jedzenia leżącego na ziemi, ale przechodnie niczego nie podnoszą.\nDziki: marchew, rzepa, jagody, grzyby. Kury: nasiona, jęczmień, mniszek. Wilki: surowe mięso i ryby. Loxy: jęczmień, nordyckie maliny, len.",
                "Leg er voer in: hongerige tamme dieren in de buurt komen er uit zichzelf van eten, net als van voer dat op de grond ligt, maar voorbijgangers pakken niets op.\nEverzwijnen: wortels, rapen, bessen, paddenstoelen. Hennen: zaden, gerst, paardenbloemen. Wolven: rauw vlees en vis. Lox: gerst, veenbramen, vlas.",
                "Põe comida lá dentro: os animais domesticados com fome que estejam por perto vêm comer sozinhos, tal como a comida deixada no chão, mas ninguém que passe apanha nada.\nJavalis: cenouras, nabos, bagas, cogumelos. Galinhas: sementes, cevada, dentes-de-leão. Lobos: carne crua e peixe. Lox: cevada, amoras-brancas, linho.",
                "Coloque comida nele: os animais domesticados famintos por perto vêm comer sozinhos, como se fosse comida no chão, mas ninguém que passa pega nada.\nJavalis: cenouras, nabos, frutas silvestres, cogumelos. Galinhas: sementes, cevada, dentes-de-leão. Lobos: carne crua e peixe. Lox: cevada, amoras do Ártico, linho.",
                "往里面放食物：附近饥饿的已驯服动物会自己过来吃，就像吃地上的食物一样，但路过的人不会捡走任何东西。\n鬓猪：胡萝卜、芜菁、浆果、蘑菇。母鸡：种子、大麦、蒲公英。狼：生肉和鱼。平原牦牛：大麦、云莓、亚麻。",
                "往裡面放食物：附近飢餓的已馴服動物會自己過來吃，就像吃地上的食物一樣，但路過的人不會撿走任何東西。\n野豬：紅蘿蔔、大頭菜、漿果、蘑菇。母雞：種子、大麥、蒲公英。狼：生肉和魚。蜥牛：大麥、雲莓、亞麻。",
                "中に餌を入れてください。近くにいるお腹を空かせた飼い慣らした動物が、地面に置いた食べ物と同じように自分から食べに来ますが、通りがかった人が拾うことはありません。\n猪：ニンジン、カブ、ベリー、キノコ。雌鶏：種、大麦、タンポポ。狼：生肉と魚。ロックス：大麦、クラウドベリー、亜麻。",
                "먹이를 넣어 두세요. 근처의 배고픈 길들인 동물들이 땅에 놓인 음식처럼 스스로 와서 먹지만, 지나가는 사람은 아무것도 줍지 않습니다.\n멧돼지: 당근, 순무, 베리, 버섯. 암탉: 씨앗, 보리, 민들레. 늑대: 날고기와 생선. 록스: 보리, 클라우드베리, 아마.",
                "इसमें खाना रखें: आस-पास के भूखे पालतू जानवर ज़मीन पर पड़े खाने की तरह ही खुद आकर इसमें से खाते हैं, लेकिन पास से गुज़रने वाला कोई कुछ नहीं उठाता।\nजंगली सूअर: गाजर, शलजम, बेरियाँ, मशरूम। मुर्गियाँ: बीज, जौ, सिंहपर्णी। भेड़िए: कच्चा मांस और मछली। लॉक्स: जौ, क्लाउडबेरी, अलसी।",
                "ใส่อาหารไว้ข้างใน: สัตว์เลี้ยงที่หิวซึ่งอยู่ใกล้ๆ จะเข้ามากินเอง เหมือนกับอาหารที่วางอยู่บนพื้น แต่คนที่เดินผ่านจะไม่เก็บอะไรไป\nหมูป่า: แครอท ผักกาด เบอร์รี่ เห็ด แม่ไก่: เมล็ดพันธุ์ บาร์เลย์ ดอกแดนดิไลออน หมาป่า: เนื้อดิบและปลา ล็อกซ์: บาร์เลย์ คลาวด์เบอร์รี่ ต้นแฟลกซ์",
                null,
                "Stavi hranu u nju: gladne pripitomljene životinje u blizini same dolaze jesti iz nje, baš kao hranu koja leži na tlu, ali prolaznici ništa ne podižu.\nDivlje svinje: mrkve, repe, bobice, gljive. Kokoši: sjemenke, ječam, maslačci. Vukovi: sirovo meso i riba. Loxi: ječam, maline, lan.",
                "ჩადე შიგ საკვები: ახლომახლო მშიერი მოშინაურებული ცხოველები თავად მოდიან და ჭამენ მისგან, ისევე როგორც მიწაზე დაგდებულ საკვებს, მაგრამ გამვლელები არაფერს იღებენ.\nტახები: სტაფილო, თალგამი, კენკრა, სოკო. ქათმები: თესლი, ქერი, ზანზალაკები. მგლები: უმი ხორცი და თევზი. ლოქსები: ქერი, მაყვალი, სელი.",
                "Βάλε μέσα τροφή: τα πεινασμένα εξημερωμένα ζώα τριγύρω έρχονται μόνα τους να φάνε από εκεί, όπως από τροφή πεσμένη στο έδαφος, αλλά οι περαστικοί δεν μαζεύουν τίποτα.\nΑγριογούρουνα: καρότα, γογγύλια, μούρα, μανιτάρια. Κότες: σπόροι, κριθάρι, πικραλίδες. Λύκοι: ωμό κρέας και ψάρι. Lox: κριθάρι, βόρεια βατόμουρα, λινάρι.",
                "Stavi hranu u nju: gladne pripitomljene životinje u blizini same dolaze da jedu iz nje, baš kao hranu koja leži na zemlji, ali prolaznici ništa ne podižu.\nDivlje svinje: šargarepe, repe, bobice, pečurke. Kokoške: semenke, ječam, maslačci. Vukovi: sirovo meso i riba. Loksi: ječam, maline, lan.",
                "Поклади в неї їжу: голодні приручені тварини поблизу самі приходять і їдять з неї, так само як їжу, що лежить на землі, але перехожі нічого не підбирають.\nВепри: морква, ріпа, ягоди, гриби. Кури: насіння, ячмінь, кульбаби. Вовки: сире м'ясо та риба. Бикоящури: ячмінь, морошка, льон.",
                "Ieliec tajā barību: tuvumā esošie izsalkušie pieradinātie dzīvnieki paši nāk un ēd no tās, gluži kā barību, kas guļ uz zemes, bet garāmgājēji neko nepaceļ.\nMežacūkas: burkāni, rāceņi, ogas, sēnes. Vistas: sēklas, mieži, pienenes. Vilki: jēla gaļa un zivis. Loksi: mieži, lācenes, lini."
            },
            ["desc_sauvages"] = new string[]
            {
                "Put food in it: hungry animals nearby, tamed or still wild, come and eat from it on their own, just like food lying on the ground (wild ones get tamed little by little), but nothing gets picked up by passers-by.\nBoars: carrots, turnips, berries, mushrooms. Hens: seeds, barley, dandelions. Wolves: raw meat and fish. Lox: barley, cloudberries, flax.",
                "Lägg mat i den: hungriga djur i närheten, tama eller ännu vilda, kommer och äter ur den av sig själva, precis som av mat som ligger på marken (de vilda tämjs lite i taget), men ingen som går förbi plockar upp något.\nVildsvin: morötter, rovor, bär, svampar. Hönor: frön, korn, maskrosor. Vargar: rått kött och fisk. Oxödlor: korn, hjortron, lin.",
                "Mets-y de la nourriture : les animaux qui ont faim, apprivoisés ou encore sauvages, viennent y manger d'eux-mêmes, comme de la nourriture posée au sol (les sauvages s'apprivoisent peu à peu), mais rien n'est ramassé par ceux qui passent.\nSangliers : carottes, navets, baies, champignons. Poules : graines, orge, pissenlits. Loups : viande crue et poisson. Lox : orge, mûres des nuages, lin.",
                "Mettici del cibo: gli animali affamati nei dintorni, addomesticati o ancora selvatici, vengono a mangiarne da soli, proprio come il cibo lasciato a terra (quelli selvatici si addomesticano a poco a poco), ma nessuno di passaggio raccoglie nulla.\nCinghiali: carote, rape, bacche, funghi. Galline: semi, orzo, denti di leone. Lupi: carne cruda e pesce. Lox: orzo, camemori, lino.",
                "Leg Futter hinein: Hungrige Tiere in der Nähe, gezähmt oder noch wild, kommen von selbst und fressen daraus, genau wie Futter, das auf dem Boden liegt (wilde werden nach und nach gezähmt), aber wer vorbeigeht, hebt nichts auf.\nWildschweine: Karotten, Rüben, Beeren, Pilze. Hennen: Samen, Gerste, Löwenzahn. Wölfe: rohes Fleisch und Fisch. Lox: Gerste, Moltebeeren, Flachs.",
                "Pon comida dentro: los animales hambrientos de los alrededores, domesticados o aún salvajes, vienen a comer solos, igual que la comida tirada en el suelo (los salvajes se van domesticando poco a poco), pero nadie que pase recoge nada.\nJabalíes: zanahorias, nabos, bayas, setas. Gallinas: semillas, cebada, dientes de león. Lobos: carne cruda y pescado. Lueys: cebada, moras de los pantanos, lino.",
                "Положите в неё еду: голодные животные поблизости, приручённые или ещё дикие, сами приходят и едят из неё, как еду с земли (дикие понемногу приручаются), но прохожие ничего не подбирают.\nКабаны: морковь, репа, ягоды, грибы. Куры: семена, ячмень, одуванчики. Волки: сырое мясо и рыба. Быкоящеры: ячмень, морошка, лён.",
                "Pune mâncare în ea: animalele flămânde din apropiere, îmblânzite sau încă sălbatice, vin singure să mănânce din ea, exact ca din mâncarea lăsată pe jos (cele sălbatice se îmblânzesc treptat), dar nimeni care trece pe acolo nu ridică nimic.\nMistreți: morcovi, napi, fructe de pădure, ciuperci. Găini: semințe, orz, păpădii. Lupi: carne crudă și pește. Lox: orz, mure, in.",
                "Сложи храна в нея: гладните животни наблизо, опитомени или още диви, идват сами да ядат от нея, точно както от храна, оставена на земята (дивите постепенно се опитомяват), но минувачите не вдигат нищо.\nГлигани: моркови, ряпа, горски плодове, гъби. Кокошки: семена, ечемик, глухарчета. Вълци: сурово месо и риба. Локсове: ечемик, облаковинки, лен.",
                "Стави храна во нив: гладните животни во близина, припитомени или уште диви, сами доаѓаат да јадат од нив, исто како од храна оставена на земја (дивите малку по малку се припитомуваат), но минувачите не собираат ништо.\nДиви свињи: моркови, репа, бобинки, печурки. Кокошки: семиња, јачмен, глуварчиња. Волци: сурово месо и риба. Локсови: јачмен, боровинки, лен.",
                "Laita siihen ruokaa: lähistön nälkäiset eläimet, kesyt tai vielä villit, tulevat itse syömään siitä, aivan kuin maassa olevaa ruokaa (villit kesyyntyvät vähitellen), mutta ohikulkijat eivät poimi mitään.\nVillisiat: porkkanat, nauriit, marjat, sienet. Kanat: siemenet, ohra, voikukat. Sudet: raaka liha ja kala. Myskiliskot: ohra, lakat, pellava.",
                "Læg foder i det: sultne dyr i nærheden, tamme eller stadig vilde, kommer selv og spiser af det, ligesom af mad, der ligger på jorden (de vilde bliver tæmmet lidt efter lidt), men forbipasserende samler intet op.\nVildsvin: gulerødder, majroer, bær, svampe. Høner: frø, byg, mælkebøtter. Ulve: råt kød og fisk. Lox: byg, multebær, hør.",
                "Legg mat i det: sultne dyr i nærheten, temmede eller fortsatt ville, kommer og spiser av det på egen hånd, akkurat som av mat som ligger på bakken (de ville blir temmet litt etter litt), men ingen som går forbi plukker opp noe.\nVillsvin: gulrøtter, neper, bær, sopp. Høner: frø, bygg, løvetann. Ulver: rått kjøtt og fisk. Lox: bygg, moltebær, lin.",
                "Settu mat í það: svöng dýr í grenndinni, tamin eða enn villt, koma sjálf og éta úr því, rétt eins og mat sem liggur á jörðinni (villtu dýrin temjast smám saman), en enginn sem gengur hjá tekur neitt upp.\nVillisvín: gulrætur, næpur, ber, sveppir. Hænur: fræ, bygg, túnfíflar. Úlfar: hrátt kjöt og fiskur. Luxar: bygg, múltuber, hör.",
                "İçine yiyecek koy: yakındaki aç hayvanlar, evcil ya da hâlâ yabani, tıpkı yerde duran yiyecekler gibi gelip kendiliğinden ondan yer (yabaniler yavaş yavaş evcilleşir), ama yoldan geçenler hiçbir şey almaz.\nYaban domuzları: havuç, şalgam, meyveler, mantar. Tavuklar: tohum, arpa, karahindiba. Kurtlar: çiğ et ve balık. Lox'lar: arpa, Norveç böğürtleni, keten.",
                "Įdėk į jį maisto: alkani gyvūnai netoliese, prijaukinti ar dar laukiniai, patys ateina iš jo ėsti, kaip ir maisto, gulinčio ant žemės (laukiniai po truputį prisijaukina), bet praeiviai nieko nepaima.\nŠernai: morkos, ropės, uogos, grybai. Vištos: sėklos, miežiai, kiaulpienės. Vilkai: žalia mėsa ir žuvis. Loksai: miežiai, tekšės, linai.",
                "Dej do něj jídlo: hladová zvířata v okolí, ochočená i ještě divoká, sama přicházejí a žerou z něj, stejně jako jídlo ležící na zemi (divoká se postupně ochočují), ale nikdo, kdo jde kolem, nic nesebere.\nKanci: mrkev, tuřín, bobule, houby. Slepice: semena, ječmen, pampelišky. Vlci: syrové maso a ryby. Loxové: ječmen, morušky, len.",
                "Tegyél bele ételt: a közeli éhes állatok, akár megszelídítettek, akár még vadak, maguktól odajönnek enni belőle, akárcsak a földön heverő ételből (a vadak lassanként megszelídülnek), de az arra járók semmit sem vesznek fel.\nVaddisznók: répa, fehérrépa, bogyók, gomba. Tyúkok: magvak, árpa, pitypang. Farkasok: nyers hús és hal. Loxok: árpa, törpemálna, len.",
                "Daj doň jedlo: hladné zvieratá v okolí, skrotené aj ešte divoké, si samy prídu z neho žrať, rovnako ako jedlo ležiace na zemi (divoké sa postupne skrotia), ale okoloidúci nič nezoberú.\nDiviaky: mrkva, repa, bobule, huby. Sliepky: semená, jačmeň, púpavy. Vlky: surové mäso a ryby. Loxy: jačmeň, morušky, ľan.",
                "Włóż do niego jedzenie: głodne zwierzęta w pobliżu, oswojone lub jeszcze dzikie, same przychodzą z niego jeść, tak jak z jedzenia leżącego na ziemi (dzikie stopniowo się oswajają), ale przechodnie niczego nie podnoszą.\nDziki: marchew, rzepa, jagody, grzyby. Kury: nasiona, jęczmień, mniszek. Wilki: surowe mięso i ryby. Loxy: jęczmień, nordyckie maliny, len.",
                "Leg er voer in: hongerige dieren in de buurt, tam of nog wild, komen er uit zichzelf van eten, net als van voer dat op de grond ligt (wilde dieren worden beetje bij beetje tam), maar voorbijgangers pakken niets op.\nEverzwijnen: wortels, rapen, bessen, paddenstoelen. Hennen: zaden, gerst, paardenbloemen. Wolven: rauw vlees en vis. Lox: gerst, veenbramen, vlas.",
                "Põe comida lá dentro: os animais com fome que estejam por perto, domesticados ou ainda selvagens, vêm comer sozinhos, tal como a comida deixada no chão (os selvagens vão sendo domesticados aos poucos), mas ninguém que passe apanha nada.\nJavalis: cenouras, nabos, bagas, cogumelos. Galinhas: sementes, cevada, dentes-de-leão. Lobos: carne crua e peixe. Lox: cevada, amoras-brancas, linho.",
                "Coloque comida nele: os animais famintos por perto, domesticados ou ainda selvagens, vêm comer sozinhos, como se fosse comida no chão (os selvagens vão sendo domesticados aos poucos), mas ninguém que passa pega nada.\nJavalis: cenouras, nabos, frutas silvestres, cogumelos. Galinhas: sementes, cevada, dentes-de-leão. Lobos: carne crua e peixe. Lox: cevada, amoras do Ártico, linho.",
                "往里面放食物：附近饥饿的动物，无论已驯服还是仍是野生的，都会自己过来吃，就像吃地上的食物一样（野生动物会一点点被驯服），但路过的人不会捡走任何东西。\n鬓猪：胡萝卜、芜菁、浆果、蘑菇。母鸡：种子、大麦、蒲公英。狼：生肉和鱼。平原牦牛：大麦、云莓、亚麻。",
                "往裡面放食物：附近飢餓的動物，無論已馴服還是仍是野生的，都會自己過來吃，就像吃地上的食物一樣（野生動物會一點點被馴服），但路過的人不會撿走任何東西。\n野豬：紅蘿蔔、大頭菜、漿果、蘑菇。母雞：種子、大麥、蒲公英。狼：生肉和魚。蜥牛：大麥、雲莓、亞麻。",
                "中に餌を入れてください。近くにいるお腹を空かせた動物は、飼い慣らしたものもまだ野生のものも、地面に置いた食べ物と同じように自分から食べに来ます（野生の動物は少しずつ懐いていきます）。通りがかった人が拾うことはありません。\n猪：ニンジン、カブ、ベリー、キノコ。雌鶏：種、大麦、タンポポ。狼：生肉と魚。ロックス：大麦、クラウドベリー、亜麻。",
                "먹이를 넣어 두세요. 근처의 배고픈 동물들은 길들였든 아직 야생이든 땅에 놓인 음식처럼 스스로 와서 먹습니다(야생 동물은 조금씩 길들여집니다). 지나가는 사람은 아무것도 줍지 않습니다.\n멧돼지: 당근, 순무, 베리, 버섯. 암탉: 씨앗, 보리, 민들레. 늑대: 날고기와 생선. 록스: 보리, 클라우드베리, 아마.",
                "इसमें खाना रखें: आस-पास के भूखे जानवर, पालतू हों या अभी जंगली, ज़मीन पर पड़े खाने की तरह ही खुद आकर इसमें से खाते हैं (जंगली जानवर धीरे-धीरे पालतू बनते हैं), लेकिन पास से गुज़रने वाला कोई कुछ नहीं उठाता।\nजंगली सूअर: गाजर, शलजम, बेरियाँ, मशरूम। मुर्गियाँ: बीज, जौ, सिंहपर्णी। भेड़िए: कच्चा मांस और मछली। लॉक्स: जौ, क्लाउडबेरी, अलसी।",
                "ใส่อาหารไว้ข้างใน: สัตว์ที่หิวซึ่งอยู่ใกล้ๆ ทั้งที่เชื่องแล้วและที่ยังเป็นสัตว์ป่า จะเข้ามากินเอง เหมือนกับอาหารที่วางอยู่บนพื้น (สัตว์ป่าจะค่อยๆ เชื่องขึ้น) แต่คนที่เดินผ่านจะไม่เก็บอะไรไป\nหมูป่า: แครอท ผักกาด เบอร์รี่ เห็ด แม่ไก่: เมล็ดพันธุ์ บาร์เลย์ ดอกแดนดิไลออน หมาป่า: เนื้อดิบและปลา ล็อกซ์: บาร์เลย์ คลาวด์เบอร์รี่ ต้นแฟลกซ์",
                null,
                "Stavi hranu u nju: gladne životinje u blizini, pripitomljene ili još divlje, same dolaze jesti iz nje, baš kao hranu koja leži na tlu (divlje se malo-pomalo pripitomljuju), ali prolaznici ništa ne podižu.\nDivlje svinje: mrkve, repe, bobice, gljive. Kokoši: sjemenke, ječam, maslačci. Vukovi: sirovo meso i riba. Loxi: ječam, maline, lan.",
                "ჩადე შიგ საკვები: ახლომახლო მშიერი ცხოველები, მოშინაურებულიც და ჯერ კიდევ გარეულიც, თავად მოდიან და ჭამენ მისგან, ისევე როგორც მიწაზე დაგდებულ საკვებს (გარეულები ნელ-ნელა შინაურდებიან), მაგრამ გამვლელები არაფერს იღებენ.\nტახები: სტაფილო, თალგამი, კენკრა, სოკო. ქათმები: თესლი, ქერი, ზანზალაკები. მგლები: უმი ხორცი და თევზი. ლოქსები: ქერი, მაყვალი, სელი.",
                "Βάλε μέσα τροφή: τα πεινασμένα ζώα τριγύρω, εξημερωμένα ή ακόμα άγρια, έρχονται μόνα τους να φάνε από εκεί, όπως από τροφή πεσμένη στο έδαφος (τα άγρια εξημερώνονται σιγά σιγά), αλλά οι περαστικοί δεν μαζεύουν τίποτα.\nΑγριογούρουνα: καρότα, γογγύλια, μούρα, μανιτάρια. Κότες: σπόροι, κριθάρι, πικραλίδες. Λύκοι: ωμό κρέας και ψάρι. Lox: κριθάρι, βόρεια βατόμουρα, λινάρι.",
                "Stavi hranu u nju: gladne životinje u blizini, pripitomljene ili još divlje, same dolaze da jedu iz nje, baš kao hranu koja leži na zemlji (divlje se malo-pomalo pripitomljavaju), ali prolaznici ništa ne podižu.\nDivlje svinje: šargarepe, repe, bobice, pečurke. Kokoške: semenke, ječam, maslačci. Vukovi: sirovo meso i riba. Loksi: ječam, maline, lan.",
                "Поклади в неї їжу: голодні тварини поблизу, приручені чи ще дикі, самі приходять і їдять з неї, так само як їжу, що лежить на землі (дикі потроху приручаються), але перехожі нічого не підбирають.\nВепри: морква, ріпа, ягоди, гриби. Кури: насіння, ячмінь, кульбаби. Вовки: сире м'ясо та риба. Бикоящури: ячмінь, морошка, льон.",
                "Ieliec tajā barību: tuvumā esošie izsalkušie dzīvnieki, pieradināti vai vēl savvaļas, paši nāk un ēd no tās, gluži kā barību, kas guļ uz zemes (savvaļas dzīvnieki pamazām pieradinās), bet garāmgājēji neko nepaceļ.\nMežacūkas: burkāni, rāceņi, ogas, sēnes. Vistas: sēklas, mieži, pienenes. Vilki: jēla gaļa un zivis. Loksi: mieži, lācenes, lini."
            },
            ["journal_charge"] = new string[]
            {
                "{0} v{1} loaded.", null, "{0} v{1} chargé.", null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null
            },
            ["journal_repas"] = new string[]
            {
                "{0} ate {1} from a trough", null, "{0} a mangé {1} à la mangeoire", null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null
            },
            ["journal_piece"] = new string[]
            {
                "Could not create the trough \"{0}\": {1}", null, "Impossible de créer la mangeoire « {0} » : {1}", null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null
            },
            ["journal_materiaux"] = new string[]
            {
                "Game materials not found (plank={0}, wood={1}, log={2}, straw={3}; game pieces: {4}): troughs are not added yet, they will be tried again at the next world load.",
                null,
                "Matériaux du jeu introuvables (planche={0}, bois={1}, rondin={2}, paille={3} ; pièces du jeu : {4}) : mangeoires pas encore ajoutées, nouvel essai au prochain chargement d'un monde.",
                null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null
            },
            ["journal_materiaux_remplaces"] = new string[]
            {
                "Some game materials were changed by another mod, the troughs use the current ones: {0}",
                null,
                "Des matériaux du jeu ont été changés par un autre mod, les mangeoires prennent ceux d'à présent : {0}",
                null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null
            },
            ["journal_materiaux_secours"] = new string[]
            {
                "Game materials not found (plank={0}, wood={1}, log={2}, straw={3}; game pieces: {4}). Another mod probably changed these pieces: the troughs use simplified shapes and colours, so they stay buildable and the ones already built are kept.",
                null,
                "Matériaux du jeu introuvables (planche={0}, bois={1}, rondin={2}, paille={3} ; pièces du jeu : {4}). Un autre mod a sans doute changé ces pièces : les mangeoires prennent des formes et des couleurs simplifiées, pour rester constructibles et garder celles déjà construites.",
                null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null
            },
            ["journal_apercu"] = new string[]
            {
                "Could not show {0} in the trough: {1}", null, "Impossible de montrer {0} dans la mangeoire : {1}", null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null
            },
            ["journal_icone_vide"] = new string[]
            {
                "Icon of {0} is empty ({1} pixels).", null, "Icône de {0} vide ({1} pixels).", null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null
            },
            ["journal_icone"] = new string[]
            {
                "Could not draw the icon of {0}: {1}", null, "Impossible de dessiner l'icône de {0} : {1}", null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null
            },
        };

        /// <summary>
        /// The static m_instance field of the game's Localization class, public or not. It is null
        /// when the game has no such field, a case LangueDuJeu treats as the singleton being ready.
        /// </summary>
        private static readonly FieldInfo TraductionDuJeu =
            typeof(Localization).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
    }
}
