/*
 * Holds string identifiers as compile-time constants, grouped into nested static classes by kind:
 * items, music, animation and event names per character, text keys, tech points, techs,
 * workstations per build area, sounds, perks, groups, buffs, build desks, build tabs and NPCs.
 * Apart from Npcs.All, a set filled once from every Npcs constant, no member holds state or runs
 * code. The compiler copies each const value into every place that uses it, so a changed value
 * reaches other assemblies only after they are rebuilt. Once used, only the text travels, so
 * constants in different classes with equal text cannot be told apart.
 */
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A static class cannot be instantiated or inherited, so members are reached by their full path,
/// such as TaldatiaGameIds.Items.Apple, or shortened with a using static directive on one nested
/// class. The nested class names exist only on the C# side and are not part of any value:
/// Items.Faith and Texts.Faith both compile to the same string "faith", so code that receives only
/// the string cannot recover which class it came from. Because every member here is const, each can
/// also serve as a switch case label or an attribute argument.
/// </summary>
public static class TaldatiaGameIds
{
    /// <summary>
    /// Item identifiers. Most values are lower-case words joined by underscores, with the C# name
    /// in PascalCase and each number split off by an underscore. The exceptions have to be typed
    /// exactly: "craftInventory" and "toolBeltInventory" are camelCase, "wood_OLD" has capitals,
    /// and "wood1" keeps its digit attached. Ordinary string equality is ordinal and
    /// case-sensitive, so "craftinventory" or "craft_inventory" would not match CraftInventory. The
    /// entries follow the ordinal order of their values, which is why "1h_marble" leads the list:
    /// digits sort before letters.
    /// </summary>
    public static class Items
    {
        /// <summary>
        /// A C# identifier cannot begin with a digit, so these two names carry an Item prefix that
        /// their values lack: Item1hMarble holds "1h_marble" and Item1hStone holds "1h_stone". Code
        /// that derives a constant name from a value, or the reverse, has to add or drop that
        /// prefix for these two, unlike nearly every other item, where the name is simply the value
        /// in PascalCase.
        /// </summary>
        public const string Item1hMarble = "1h_marble";
        public const string Item1hStone = "1h_stone";
        public const string Acid = "acid";
        public const string AdvancedRod = "advanced_rod";
        /// <summary>
        /// The signed form is a separate identifier with a _signed suffix, not a state of the
        /// unsigned one; PrintedMoney and PrintedMoneySigned further down follow the same shape. An
        /// equality test written for one value does not match the other, while a StartsWith test on
        /// the unsigned value matches both, because "agreement_frontman" is a prefix of
        /// "agreement_frontman_signed".
        /// </summary>
        public const string AgreementFrontman = "agreement_frontman";
        public const string AgreementFrontmanSigned = "agreement_frontman_signed";
        /// <summary>
        /// Many values share the alchemy_ prefix: the named stages such as "alchemy_nigredo" and
        /// "alchemy_rubedo", but also the bottles, the flask and the kits. A StartsWith("alchemy_")
        /// test therefore mixes those kinds together; picking out only the stages needs the
        /// individual constants.
        /// </summary>
        public const string AlchemyAlbedo = "alchemy_albedo";
        public const string AlchemyAnimaMundi = "alchemy_anima_mundi";
        /// <summary>
        /// Numbered variants keep the number as its own underscore-separated part of the value
        /// while the C# name runs it on: AlchemyBottle1 holds "alchemy_bottle_1". Code that
        /// composes such a value from a stem and a number must insert the underscore itself; for
        /// example "alchemy_kit_" plus 3 gives AlchemyKit3's value "alchemy_kit_3", while
        /// "alchemy_kit" plus 3 gives "alchemy_kit3", which no constant here holds.
        /// </summary>
        public const string AlchemyBottle1 = "alchemy_bottle_1";
        public const string AlchemyBottle2 = "alchemy_bottle_2";
        public const string AlchemyConjunctio = "alchemy_conjunctio";
        public const string AlchemyFlask = "alchemy_flask";
        public const string AlchemyKit1 = "alchemy_kit_1";
        public const string AlchemyKit2 = "alchemy_kit_2";
        public const string AlchemyKit3 = "alchemy_kit_3";
        public const string AlchemyMercurius = "alchemy_mercurius";
        public const string AlchemyMortificartio = "alchemy_mortificartio";
        public const string AlchemyNigredo = "alchemy_nigredo";
        public const string AlchemyPrimaMateria = "alchemy_prima_materia";
        public const string AlchemyQuintessence = "alchemy_quintessence";
        public const string AlchemyRubedo = "alchemy_rubedo";
        public const string AlchemySeparatio = "alchemy_separatio";
        public const string AlchemySpagyric = "alchemy_spagyric";
        public const string AlchemySulfur = "alchemy_sulfur";
        public const string Alcohol = "alcohol";
        public const string Alkali = "alkali";
        public const string AllahblessPotionTest = "allahbless_potion_test";
        public const string Alum = "alum";
        /// <summary>
        /// The rod values put a grade word first and rod last: "advanced_rod", "amateur_rod",
        /// "basic_rod", "master_rod", "pro_rod". FishingRod0 further down uses a numbered tier
        /// instead, "fishing_rod_0". The two forms share no common stem, so EndsWith("_rod") finds
        /// the five graded rods but not the numbered one, and StartsWith("fishing_rod") finds only
        /// the numbered one.
        /// </summary>
        public const string AmateurRod = "amateur_rod";
        /// <summary>
        /// "apple" is a prefix of "apple_cider", "apple_juice" and "apple_seedling", so
        /// StartsWith("apple") selects all four while equality selects only the fruit. The berry
        /// values below follow the same stem-plus-suffix shape with _cider, _juice, _pie and
        /// _seedling.
        /// </summary>
        public const string Apple = "apple";
        public const string AppleCider = "apple_cider";
        public const string AppleJuice = "apple_juice";
        public const string AppleSeedling = "apple_seedling";
        public const string AquaVitae = "aqua_vitae";
        /// <summary>
        /// Equipment tiers count up from zero with the number after an underscore: "armor_0" to
        /// "armor_4". Armor and Sword run to 4, while Axe, Bow, Hammer, Pickaxe, Pike and Shovel
        /// stop at 3. A loop that builds "axe_" plus a tier number therefore must stop at 3, or it
        /// forms a value that no constant in this class holds.
        /// </summary>
        public const string Armor0 = "armor_0";
        public const string Armor1 = "armor_1";
        public const string Armor2 = "armor_2";
        public const string Armor3 = "armor_3";
        public const string Armor4 = "armor_4";
        public const string Ash = "ash";
        public const string Axe0 = "axe_0";
        public const string Axe1 = "axe_1";
        public const string Axe2 = "axe_2";
        public const string Axe3 = "axe_3";
        /// <summary>
        /// Bag values share the bag_ prefix with one descriptive word each. BagUniversalBig adds
        /// its size word after the base name, giving "bag_universal_big", so
        /// StartsWith("bag_universal") matches both it and BagUniversal, and only equality
        /// separates them.
        /// </summary>
        public const string BagAlchemy = "bag_alchemy";
        public const string BagBuilder = "bag_builder";
        public const string BagFarming = "bag_farming";
        public const string BagFishing = "bag_fishing";
        public const string BagFood = "bag_food";
        public const string BagPotions = "bag_potions";
        public const string BagQuest = "bag_quest";
        public const string BagScrollSmall = "bag_scroll_small";
        public const string BagTools = "bag_tools";
        public const string BagUniversal = "bag_universal";
        public const string BagUniversalBig = "bag_universal_big";
        /// <summary>
        /// The _pre suffix appears on these barricade values and on Tower1Pre to Tower3Pre further
        /// down; the tier digit sits before the suffix, so tier 2 of the spiked form is
        /// "barricade_spike_2_pre". The Techs class holds "barricades_1" to "barricades_3" and
        /// "towers_1" to "towers_3", which are different strings from these item values.
        /// </summary>
        public const string Barricade1Pre = "barricade_1_pre";
        public const string Barricade2Pre = "barricade_2_pre";
        public const string Barricade3Pre = "barricade_3_pre";
        public const string BarricadeSpike1Pre = "barricade_spike_1_pre";
        public const string BarricadeSpike2Pre = "barricade_spike_2_pre";
        public const string BarricadeSpike3Pre = "barricade_spike_3_pre";
        public const string BarricadeWall1Pre = "barricade_wall_1_pre";
        public const string BarricadeWall2Pre = "barricade_wall_2_pre";
        public const string BarricadeWall3Pre = "barricade_wall_3_pre";
        public const string BasicRod = "basic_rod";
        public const string BatWings = "bat_wings";
        public const string Beer = "beer";
        public const string Beeswax = "beeswax";
        public const string Beet = "beet";
        public const string BeetSeed = "beet_seed";
        /// <summary>
        /// The words blue and berry appear in three arrangements across values: "berry_blue",
        /// "blue_berry_juice" and "blueberry_cider" (with "blueberry_seedling"). Deriving a product
        /// value by appending a suffix to one stem cannot reach all of them; for example
        /// "blueberry" plus "_juice" gives "blueberry_juice", which no constant holds, while
        /// "berry" plus "_juice" gives BerryJuice's value.
        /// </summary>
        public const string Berry = "berry";
        public const string BerryBlue = "berry_blue";
        public const string BerryCider = "berry_cider";
        public const string BerryJuice = "berry_juice";
        public const string BerryPie = "berry_pie";
        public const string BerrySeedling = "berry_seedling";
        /// <summary>
        /// Potion tiers leave the first tier unnumbered: "berserk_potion", then "berserk_potion_2"
        /// and "berserk_potion_3". Damage, energy, heal and motivator potions have the same shape.
        /// Appending "_1" to a base potion value therefore yields a string that none of these
        /// constants holds; tier 1 is the bare value.
        /// </summary>
        public const string BerserkPotion = "berserk_potion";
        public const string BerserkPotion2 = "berserk_potion_2";
        public const string BerserkPotion3 = "berserk_potion_3";
        public const string BlackOil = "black_oil";
        public const string BlackPaint = "black_paint";
        public const string Blood = "blood";
        public const string BlueBerryJuice = "blue_berry_juice";
        public const string BlueberryCider = "blueberry_cider";
        public const string BlueberrySeedling = "blueberry_seedling";
        /// <summary>
        /// Three body values share body_. "body_zombie" and "body_wild_zombie" both end in zombie,
        /// so EndsWith("zombie") matches both, while StartsWith("body_zombie") matches only
        /// BodyZombie.
        /// </summary>
        public const string BodyCorpse = "body_corpse";
        public const string BodyWildZombie = "body_wild_zombie";
        public const string BodyZombie = "body_zombie";
        /// <summary>
        /// The egg values do not share a position for the word egg: "boiled_egg" and "fried_egg"
        /// end with it while "egg_chicken" starts with it. No single StartsWith or EndsWith test on
        /// egg covers all three.
        /// </summary>
        public const string BoiledEgg = "boiled_egg";
        public const string Book = "book";
        public const string BookLove = "book_love";
        public const string BookPoetry = "book_poetry";
        public const string BottleEmpty = "bottle_empty";
        public const string Bow0 = "bow_0";
        public const string Bow1 = "bow_1";
        public const string Bow2 = "bow_2";
        public const string Bow3 = "bow_3";
        /// <summary>
        /// Box values come in two shapes: some end in a tier number, such as "box_clothes_1", and
        /// others carry none, such as "box_flour". BoxEmpty holds "box_empty", which differs from
        /// Items.Empty ("empty"), BottleEmpty ("bottle_empty") and GlassBottleEmpty
        /// ("glass_bottle_empty"); those four only share the ending empty.
        /// </summary>
        public const string BoxAppliances1 = "box_appliances_1";
        public const string BoxAppliances2 = "box_appliances_2";
        public const string BoxBeer = "box_beer";
        public const string BoxBuildingKit1 = "box_building_kit_1";
        public const string BoxBuildingKit2 = "box_building_kit_2";
        public const string BoxClothes1 = "box_clothes_1";
        public const string BoxClothes2 = "box_clothes_2";
        public const string BoxCutlery1 = "box_cutlery_1";
        public const string BoxCutlery2 = "box_cutlery_2";
        public const string BoxEmpty = "box_empty";
        public const string BoxEngineeringMechanism = "box_engineering_mechanism";
        public const string BoxFabric = "box_fabric";
        public const string BoxFlour = "box_flour";
        public const string BoxFurniture1 = "box_furniture_1";
        public const string BoxFurniture2 = "box_furniture_2";
        public const string BoxIronIngot = "box_iron_ingot";
        public const string BoxKitchenUtensils = "box_kitchen_utensils";
        public const string BoxPreserves1 = "box_preserves_1";
        public const string BoxPreserves2 = "box_preserves_2";
        public const string BoxToolsIron = "box_tools_iron";
        public const string BoxToolsSteel = "box_tools_steel";
        public const string BoxVegetables = "box_vegetables";
        public const string BoxVine = "box_vine";
        public const string Bread = "bread";
        /// <summary>
        /// Five values end in _bite: breadcrumb, insect, shrimp, ultimate and worms. NoBait holds
        /// "no_bait", which is a different word, so EndsWith("_bite") finds those five but not
        /// NoBait. Sounds.FishingBite ("fishing_bite") also ends in _bite, so the suffix test is
        /// only meaningful within this class.
        /// </summary>
        public const string BreadcrumbBite = "breadcrumb_bite";
        public const string Brick = "brick";
        public const string Brimstone = "brimstone";
        public const string BronzeGear = "bronze_gear";
        public const string BronzeScrap = "bronze_scrap";
        /// <summary>
        /// "building_kit_1" is the tail of BoxBuildingKit1's "box_building_kit_1", so EndsWith on
        /// the shorter value also matches the boxed one, while equality does not.
        /// Techs.TechBuildingKit1 is "tech_" followed by this same value; the tech and the item are
        /// therefore linked by text but are still distinct strings.
        /// </summary>
        public const string BuildingKit1 = "building_kit_1";
        public const string BuildingKit2 = "building_kit_2";
        public const string Butter = "butter";
        public const string Cacao = "cacao";
        public const string Camphor = "camphor";
        /// <summary>
        /// Candle grades put the grade word after the stem: "candle_basic", "candle_advanced",
        /// "candle_master"; IncenseBasic and IncenseAdvanced use the same order. The Techs class
        /// holds numbered values "candles_1" to "candles_3" and "incense_1" to "incense_2", which
        /// share no exact text with these item values.
        /// </summary>
        public const string CandleAdvanced = "candle_advanced";
        public const string CandleBasic = "candle_basic";
        public const string CandleMaster = "candle_master";
        public const string CardDeck = "card_deck";
        public const string Carpet = "carpet";
        public const string Carrot = "carrot";
        public const string CarrotSeed = "carrot_seed";
        public const string CarvedWood = "carved_wood";
        public const string Catalyst = "catalyst";
        /// <summary>
        /// Three groups share the ceramic_ prefix: numbered "ceramic_1" to "ceramic_3",
        /// "ceramic_fired_1" and "ceramic_fired_2", and "ceramic_broken". StartsWith("ceramic_")
        /// covers all six; telling the plain tiers from the fired ones needs the second word, since
        /// "ceramic_fired_1" does not equal "ceramic_1".
        /// </summary>
        public const string Ceramic1 = "ceramic_1";
        public const string Ceramic2 = "ceramic_2";
        public const string Ceramic3 = "ceramic_3";
        public const string CeramicBroken = "ceramic_broken";
        public const string CeramicFired1 = "ceramic_fired_1";
        public const string CeramicFired2 = "ceramic_fired_2";
        public const string Chair = "chair";
        public const string ChairComfortable = "chair_comfortable";
        public const string Cheese = "cheese";
        public const string ChestMyst = "chest_myst";
        public const string ChiselBasic = "chisel_basic";
        public const string ChiselIron = "chisel_iron";
        public const string Chocolate = "chocolate";
        public const string Cinnabar = "cinnabar";
        public const string Clay = "clay";
        public const string ClayMolds = "clay_molds";
        public const string CleanPaper = "clean_paper";
        public const string Coal = "coal";
        /// <summary>
        /// The three collars put a metal word after collar_: bronze, gold, steel. Unlike the tool
        /// and armor tiers, there is no number, so the order among them is not encoded in the value
        /// at all.
        /// </summary>
        public const string CollarBronze = "collar_bronze";
        public const string CollarGold = "collar_gold";
        public const string CollarSteel = "collar_steel";
        public const string CometsTail = "comets_tail";
        /// <summary>
        /// Values from here to CookYogurt start with cook_. A couple reuse a stem held by a raw
        /// item: "cook_elder_catfish" pairs with FishElderCatfish's "fish_elder_catfish", and
        /// "cook_kraken_jr" with "fish_kraken_jr". Swapping cook_ for fish_ works for those two,
        /// but not in general: "cook_baked_salmon" would become "fish_baked_salmon", which no
        /// constant holds, while FishSalmon is "fish_salmon".
        /// </summary>
        public const string CookBakedApple = "cook_baked_apple";
        public const string CookBakedFish = "cook_baked_fish";
        public const string CookBakedMeat = "cook_baked_meat";
        public const string CookBakedMushroom = "cook_baked_mushroom";
        public const string CookBakedSalmon = "cook_baked_salmon";
        public const string CookBeetGrated = "cook_beet_grated";
        public const string CookBeetSliced = "cook_beet_sliced";
        public const string CookBurger = "cook_burger";
        public const string CookCabbageSoup = "cook_cabbage_soup";
        public const string CookCake = "cook_cake";
        public const string CookCarrotCutlet = "cook_carrot_cutlet";
        public const string CookCarrotSoup = "cook_carrot_soup";
        public const string CookCroissant = "cook_croissant";
        public const string CookElderCatfish = "cook_elder_catfish";
        public const string CookFishNuggets = "cook_fish_nuggets";
        public const string CookFishSoup = "cook_fish_soup";
        public const string CookFishermanPie = "cook_fisherman_pie";
        public const string CookGoldenCarp = "cook_golden_carp";
        public const string CookGrapePie = "cook_grape_pie";
        public const string CookGreenJelly = "cook_green_jelly";
        public const string CookHeavenlySalmon = "cook_heavenly_salmon";
        public const string CookKebabFishMushrooms = "cook_kebab_fish_mushrooms";
        public const string CookKebabFishOnion = "cook_kebab_fish_onion";
        public const string CookKebabFishPumpkin = "cook_kebab_fish_pumpkin";
        public const string CookKrakenJr = "cook_kraken_jr";
        public const string CookLasagna = "cook_lasagna";
        public const string CookMuffin = "cook_muffin";
        public const string CookOmelette = "cook_omelette";
        public const string CookOnionRings = "cook_onion_rings";
        public const string CookOnionToast = "cook_onion_toast";
        public const string CookPancakes = "cook_pancakes";
        public const string CookPasta = "cook_pasta";
        public const string CookPumpkinBaked = "cook_pumpkin_baked";
        public const string CookPumpkinSoup = "cook_pumpkin_soup";
        public const string CookRedJelly = "cook_red_jelly";
        public const string CookSandwich = "cook_sandwich";
        public const string CookSmothie = "cook_smothie";
        public const string CookSoldierAle = "cook_soldier_ale";
        public const string CookSoldierStew = "cook_soldier_stew";
        public const string CookVegetabeSoup = "cook_vegetabe_soup";
        public const string CookVegetableStew = "cook_vegetable_stew";
        public const string CookYogurt = "cook_yogurt";
        /// <summary>
        /// Three scrap values end in _scrap with a metal word first: bronze, copper, iron.
        /// Techs.BronzeIngotScrap ("bronze_ingot_scrap") also ends in _scrap, so an
        /// EndsWith("_scrap") test over more than one class would mix items with techs.
        /// </summary>
        public const string CopperScrap = "copper_scrap";
        /// <summary>
        /// Three inventory values share no common form: "craftInventory", "toolBeltInventory" and
        /// "inventory". Inventory's value also equals Texts.Inventory, so a lookup keyed only by
        /// the string cannot tell the item from the text key, and a dictionary built from both
        /// classes would collide on that key.
        /// </summary>
        public const string CraftInventory = "craftInventory";
        public const string CrystalGoddess = "crystal_goddess";
        public const string DamagePotion = "damage_potion";
        public const string DamagePotion2 = "damage_potion_2";
        public const string DamagePotion3 = "damage_potion_3";
        /// <summary>
        /// Both a singular detail_ stem and a plural details_ stem appear: "detail_1_iron" against
        /// "details_1_bronze". StartsWith("detail_") misses the two details_ values, because the
        /// seventh character is s, not an underscore, while StartsWith("detail") catches all seven
        /// values from Detail1 to Details1Copper.
        /// </summary>
        public const string Detail1 = "detail_1";
        public const string Detail1Iron = "detail_1_iron";
        public const string Detail1Steel = "detail_1_steel";
        public const string Detail2Iron = "detail_2_iron";
        public const string Detail2Steel = "detail_2_steel";
        public const string Details1Bronze = "details_1_bronze";
        public const string Details1Copper = "details_1_copper";
        /// <summary>
        /// DiscoPrayerTest, FaithPrayerTier1Test, MoneyPrayerTier1Test and AllahblessPotionTest all
        /// end in _test. As far as these declarations go they are ordinary item ids; nothing here
        /// treats the suffix specially, so filtering them out takes an explicit EndsWith("_test")
        /// check.
        /// </summary>
        public const string DiscoPrayerTest = "disco_prayer_test";
        public const string DoctorMeetingCode = "doctor_meeting_code";
        public const string Dough = "dough";
        public const string DrapeLuxury = "drape_luxury";
        public const string DustExplosive = "dust_explosive";
        public const string Dye = "dye";
        public const string Dynamite = "dynamite";
        public const string EggChicken = "egg_chicken";
        /// <summary>
        /// The value is the literal word "empty", not the empty string, so it is not equal to
        /// string.Empty and string.IsNullOrEmpty returns false for it. BoxEmpty, BottleEmpty and
        /// GlassBottleEmpty are longer strings that merely end in _empty.
        /// </summary>
        public const string Empty = "empty";
        public const string EnergyPotion = "energy_potion";
        public const string EnergyPotion2 = "energy_potion_2";
        public const string EnergyPotion3 = "energy_potion_3";
        public const string EnergyPotionScroll = "energy_potion_scroll";
        public const string EngineeringKit = "engineering_kit";
        public const string EvNeedles = "ev_needles";
        public const string ExhumeCertificate = "exhume_certificate";
        /// <summary>
        /// Two naming schemes exist side by side. The colour forms put the colour word before
        /// potion and leave tier 1 bare: "exp_blue_potion", then "exp_blue_potion_2". The lettered
        /// forms put the letter after potion and number both tiers: "exp_potion_b_1",
        /// "exp_potion_b_2". Neither set can be converted into the other by swapping words, and the
        /// five colour words here (blue, green, orange, red, yellow) are the same five used by the
        /// buff_talent_ values in Buffs.
        /// </summary>
        public const string ExpBluePotion = "exp_blue_potion";
        public const string ExpBluePotion2 = "exp_blue_potion_2";
        public const string ExpGreenPotion = "exp_green_potion";
        public const string ExpGreenPotion2 = "exp_green_potion_2";
        public const string ExpOrangePotion = "exp_orange_potion";
        public const string ExpOrangePotion2 = "exp_orange_potion_2";
        public const string ExpPotionB1 = "exp_potion_b_1";
        public const string ExpPotionB2 = "exp_potion_b_2";
        public const string ExpPotionG1 = "exp_potion_g_1";
        public const string ExpPotionG2 = "exp_potion_g_2";
        public const string ExpPotionR1 = "exp_potion_r_1";
        public const string ExpPotionR2 = "exp_potion_r_2";
        public const string ExpRedPotion = "exp_red_potion";
        public const string ExpRedPotion2 = "exp_red_potion_2";
        public const string ExpYellowPotion = "exp_yellow_potion";
        public const string ExpYellowPotion2 = "exp_yellow_potion_2";
        /// <summary>
        /// "fabric_flax" and "thread_flax" reappear inside Techs.TechFabricFlax and
        /// Techs.TechThreadFlax, which are "tech_" plus these values. Stripping the five-character
        /// "tech_" prefix from those two techs gives back these item ids exactly.
        /// </summary>
        public const string FabricFlax = "fabric_flax";
        public const string FairySwampMap = "fairy_swamp_map";
        /// <summary>
        /// Faith's value equals Texts.Faith, and Items.KeyResurrection equals
        /// Texts.KeyResurrection. A dictionary keyed by plain strings that held entries from both
        /// classes would merge each of these pairs under one key.
        /// </summary>
        public const string Faith = "faith";
        public const string FaithPrayerTier1Test = "faith_prayer_tier_1_test";
        public const string FakePorterSlotFiller = "fake_porter_slot_filler";
        public const string Fat = "fat";
        public const string FilletFishMyst = "fillet_fish_myst";
        public const string FilletFishRiver = "fillet_fish_river";
        public const string FilletFishSea = "fillet_fish_sea";
        public const string Fire = "fire";
        public const string Fireflight = "fireflight";
        public const string Firewood = "firewood";
        /// <summary>
        /// Fish values start with fish_. FishingRod0 further down begins with "fishing_", which
        /// also starts with "fish", so StartsWith("fish") catches the rod too, while
        /// StartsWith("fish_") does not, since its fifth character is i rather than an underscore.
        /// </summary>
        public const string FishAnchovy = "fish_anchovy";
        public const string FishBream = "fish_bream";
        public const string FishCarp = "fish_carp";
        public const string FishCatfish = "fish_catfish";
        public const string FishCelestialSalmon = "fish_celestial_salmon";
        public const string FishCrucian = "fish_crucian";
        public const string FishDace = "fish_dace";
        public const string FishEel = "fish_eel";
        public const string FishElderCatfish = "fish_elder_catfish";
        public const string FishFrog = "fish_frog";
        public const string FishGoldfish = "fish_goldfish";
        public const string FishGudgeon = "fish_gudgeon";
        public const string FishKrakenJr = "fish_kraken_jr";
        public const string FishMackerel = "fish_mackerel";
        public const string FishMythicCarp = "fish_mythic_carp";
        public const string FishPike = "fish_pike";
        public const string FishRoach = "fish_roach";
        public const string FishSalmon = "fish_salmon";
        public const string FishSilverfin = "fish_silverfin";
        public const string FishSwampGhost = "fish_swamp_ghost";
        public const string FishTrout = "fish_trout";
        public const string FishTuna = "fish_tuna";
        public const string FishingRod0 = "fishing_rod_0";
        public const string FlagBlue = "flag_blue";
        public const string FlagReward = "flag_reward";
        /// <summary>
        /// Five values end in _seed: beet, carrot, flax, hop and wheat. Apple, berry, blueberry and
        /// rhod use _seedling instead, and "_seedling" does not end in "_seed", so
        /// EndsWith("_seed") misses the four seedlings.
        /// </summary>
        public const string Flax = "flax";
        public const string FlaxSeed = "flax_seed";
        public const string Flesh = "flesh";
        public const string Flitch = "flitch";
        public const string Flour = "flour";
        public const string FlowerNight = "flower_night";
        public const string FlowerRhod = "flower_rhod";
        public const string ForestPass = "forest_pass";
        public const string Fragrance = "fragrance";
        public const string FriedEgg = "fried_egg";
        public const string Frill = "frill";
        public const string FurnitureKit1 = "furniture_kit_1";
        public const string FurnitureKit2 = "furniture_kit_2";
        /// <summary>
        /// These three values end with "tech_blue", "tech_green" and "tech_red", the exact values
        /// of TechPoints.Blue, Green and Red. EndsWith on a TechPoints value therefore matches the
        /// corresponding item too, while equality keeps them apart because of the game_res_ prefix.
        /// </summary>
        public const string GameResTechBlue = "game_res_tech_blue";
        public const string GameResTechGreen = "game_res_tech_green";
        public const string GameResTechRed = "game_res_tech_red";
        public const string Gem = "gem";
        public const string Glass = "glass";
        public const string GlassBottleEmpty = "glass_bottle_empty";
        public const string GlassContainers = "glass_containers";
        public const string Glue = "glue";
        public const string GodblessPotion = "godbless_potion";
        public const string GoldNugget = "gold_nugget";
        /// <summary>
        /// Grave pieces combine a second word, bot or top, an infix (mrb, stn or wd) and a tier.
        /// Only the wd top has a 0 tier, and GraveTopWd0's value "grave_top_wd_0" is also held by
        /// Techs.GraveTopWd0, so the same string is both an item id and a tech id here.
        /// </summary>
        public const string GraveBotMrb1 = "grave_bot_mrb_1";
        public const string GraveBotMrb2 = "grave_bot_mrb_2";
        public const string GraveBotStn1 = "grave_bot_stn_1";
        public const string GraveBotStn2 = "grave_bot_stn_2";
        public const string GraveBotWd1 = "grave_bot_wd_1";
        public const string GraveBotWd2 = "grave_bot_wd_2";
        public const string GraveTopMrb1 = "grave_top_mrb_1";
        public const string GraveTopMrb2 = "grave_top_mrb_2";
        public const string GraveTopStn1 = "grave_top_stn_1";
        public const string GraveTopStn2 = "grave_top_stn_2";
        public const string GraveTopWd0 = "grave_top_wd_0";
        public const string GraveTopWd1 = "grave_top_wd_1";
        public const string GraveTopWd2 = "grave_top_wd_2";
        public const string GreenScroll = "green_scroll";
        /// <summary>
        /// Five potions have a matching scroll value that is the potion value plus "_scroll":
        /// energy, grow, heal, krotowuha and speed. For example GrowPotion "grow_potion" pairs with
        /// GrowPotionScroll "grow_potion_scroll". Because the potion value is a prefix of its
        /// scroll value, StartsWith on a potion id also matches its scroll.
        /// </summary>
        public const string GrowPotion = "grow_potion";
        public const string GrowPotionScroll = "grow_potion_scroll";
        public const string Hammer0 = "hammer_0";
        public const string Hammer1 = "hammer_1";
        public const string Hammer2 = "hammer_2";
        public const string Hammer3 = "hammer_3";
        public const string HandProthesis = "hand_prothesis";
        public const string HandProthesisElegant = "hand_prothesis_elegant";
        public const string HandTool = "hand_tool";
        public const string HealPotion = "heal_potion";
        public const string HealPotion2 = "heal_potion_2";
        public const string HealPotion3 = "heal_potion_3";
        public const string HealPotionScroll = "heal_potion_scroll";
        public const string HeroClothes9001 = "hero_clothes_9001";
        public const string HeroClothes9002 = "hero_clothes_9002";
        public const string HeroClothes9004 = "hero_clothes_9004";
        public const string HeroClothes9005 = "hero_clothes_9005";
        public const string HeroClothes9006 = "hero_clothes_9006";
        public const string HeroClothes9007 = "hero_clothes_9007";
        public const string HeroClothes9008 = "hero_clothes_9008";
        public const string Homunculus = "homunculus";
        public const string Honey = "honey";
        public const string Hop = "hop";
        public const string HopSeed = "hop_seed";
        /// <summary>
        /// The charged device is its own value, "hypno_device_charged", not a flag on
        /// "hypno_device". StartsWith("hypno_device") matches both, so telling them apart takes
        /// equality.
        /// </summary>
        public const string HypnoDevice = "hypno_device";
        public const string HypnoDeviceCharged = "hypno_device_charged";
        public const string ImportedComponents = "imported_components";
        public const string IncenseAdvanced = "incense_advanced";
        public const string IncenseBasic = "incense_basic";
        /// <summary>
        /// Metals follow ingot_ here, but the two nugget values differ in order: "nugget_copper"
        /// puts the metal last and "gold_nugget" puts it first. No single StartsWith or EndsWith
        /// test on nugget covers both.
        /// </summary>
        public const string IngotBronze = "ingot_bronze";
        public const string IngotCopper = "ingot_copper";
        public const string IngotGold = "ingot_gold";
        public const string IngotIron = "ingot_iron";
        public const string IngotSteel = "ingot_steel";
        public const string Ink = "ink";
        public const string InqNote1 = "inq_note_1";
        public const string InqNote2 = "inq_note_2";
        public const string InsectBite = "insect_bite";
        /// <summary>
        /// Four values start with intro_prison_; Sounds also holds three intro_prison_chain_
        /// values, so that prefix spans two classes and does not mark items alone.
        /// </summary>
        public const string IntroPrisonKey = "intro_prison_key";
        public const string IntroPrisonKingsSignet = "intro_prison_kings_signet";
        public const string IntroPrisonMedallion = "intro_prison_medallion";
        public const string IntroPrisonNote = "intro_prison_note";
        public const string Inventory = "inventory";
        public const string IronKit1 = "iron_kit_1";
        public const string IronKit2 = "iron_kit_2";
        public const string IronOre = "iron_ore";
        /// <summary>
        /// Like Item1hMarble, this value has a digit-letter group, but at the end: "iron_ore_2h".
        /// It still begins with IronOre's "iron_ore", so StartsWith on the ore value matches both,
        /// and the Sounds values iron_ore_hit, iron_ore_half_destroyed and iron_ore_fully_destroyed
        /// too.
        /// </summary>
        public const string IronOre2h = "iron_ore_2h";
        public const string IronScrap = "iron_scrap";
        public const string Jewelry = "jewelry";
        public const string JugMilk = "jug_milk";
        public const string KeyResurrection = "key_resurrection";
        public const string KeysLooters = "keys_looters";
        public const string KrotowuhaPotion = "krotowuha_potion";
        public const string KrotowuhaPotionScroll = "krotowuha_potion_scroll";
        public const string Lacquer = "lacquer";
        public const string Lead = "lead";
        public const string Leaf = "leaf";
        /// <summary>
        /// Lence and Lences differ only by a trailing s, and "lence" is a prefix of "lences", so
        /// StartsWith on the shorter value matches both; only exact equality keeps the two ids
        /// apart.
        /// </summary>
        public const string Lence = "lence";
        public const string Lences = "lences";
        public const string LiquidHarden = "liquid_harden";
        public const string LootBattlePurse = "loot_battle_purse";
        /// <summary>
        /// Plates come in two stems with the same three tiers: "marble_plate_1" to "marble_plate_3"
        /// and "stone_plate_1" to "stone_plate_3". The kits do not line up the same way:
        /// "marble_kit" carries no number while "stone_kit_1" does, so swapping marble for stone
        /// does not map one kit value onto the other.
        /// </summary>
        public const string Marble = "marble";
        public const string MarbleKit = "marble_kit";
        public const string MarblePlate1 = "marble_plate_1";
        public const string MarblePlate2 = "marble_plate_2";
        public const string MarblePlate3 = "marble_plate_3";
        public const string Mash = "mash";
        public const string MasterRod = "master_rod";
        public const string Mead = "mead";
        public const string MeltedFat = "melted_fat";
        public const string MincedMeat = "minced_meat";
        /// <summary>
        /// The three growing elixirs put their grade word first: "weak_growing_elixir",
        /// "rich_growing_elixir", "miracle_growing_elixir". They share only the ending
        /// growing_elixir, so they sit far apart in ordinal order and are found together only with
        /// EndsWith.
        /// </summary>
        public const string MiracleGrowingElixir = "miracle_growing_elixir";
        public const string Mirror = "mirror";
        public const string MoldGreen = "mold_green";
        public const string MoneyPrayerTier1Test = "money_prayer_tier_1_test";
        public const string Moonshine = "moonshine";
        public const string MotivatorPotion = "motivator_potion";
        public const string MotivatorPotion2 = "motivator_potion_2";
        public const string MotivatorPotion3 = "motivator_potion_3";
        public const string MouthSpit = "mouth_spit";
        /// <summary>
        /// The three mushroom values put a colour word after mushroom_. The cooked forms vary the
        /// word: CookBakedMushroom holds "cook_baked_mushroom" while CookKebabFishMushrooms holds
        /// the plural "cook_kebab_fish_mushrooms", so a Contains test for "mushroom_" finds neither
        /// cooked value.
        /// </summary>
        public const string MushroomBrown = "mushroom_brown";
        public const string MushroomGreen = "mushroom_green";
        public const string MushroomRed = "mushroom_red";
        public const string MusicNotes = "music_notes";
        public const string MwaterDrop = "mwater_drop";
        public const string NailsBronze = "nails_bronze";
        public const string NailsCopper = "nails_copper";
        public const string NailsIron = "nails_iron";
        public const string NaturalResin = "natural_resin";
        public const string Necromonicon = "necromonicon";
        public const string NoBait = "no_bait";
        public const string NoteLabTower = "note_lab_tower";
        public const string NoteResurrection = "note_resurrection";
        public const string Notebook = "notebook";
        public const string NotebookHard = "notebook_hard";
        /// <summary>
        /// These values start with the full Npcs.TownBarracksMercenary1 to 4 values and add _armor
        /// or _weapon: "npc_town_barracks_mercenary_1_armor" begins with
        /// "npc_town_barracks_mercenary_1". A StartsWith test on an NPC id therefore also matches
        /// these item ids, and only equality keeps an NPC apart from these items.
        /// </summary>
        public const string NpcTownBarracksMercenary1Armor = "npc_town_barracks_mercenary_1_armor";
        public const string NpcTownBarracksMercenary1Weapon = "npc_town_barracks_mercenary_1_weapon";
        public const string NpcTownBarracksMercenary2Armor = "npc_town_barracks_mercenary_2_armor";
        public const string NpcTownBarracksMercenary2Weapon = "npc_town_barracks_mercenary_2_weapon";
        public const string NpcTownBarracksMercenary3Armor = "npc_town_barracks_mercenary_3_armor";
        public const string NpcTownBarracksMercenary3Weapon = "npc_town_barracks_mercenary_3_weapon";
        public const string NpcTownBarracksMercenary4Armor = "npc_town_barracks_mercenary_4_armor";
        public const string NpcTownBarracksMercenary4Weapon = "npc_town_barracks_mercenary_4_weapon";
        public const string NuggetCopper = "nugget_copper";
        /// <summary>
        /// Beams and planks come in three finishes with the same endings: "oiled_beam",
        /// "reinforced_beam" and "wooden_beam", and "oiled_plank", "reinforced_plank" and
        /// "wooden_plank". The reinforced pair also appears in Techs with the same values.
        /// </summary>
        public const string OiledBeam = "oiled_beam";
        public const string OiledPlank = "oiled_plank";
        public const string OrganImproverRed = "organ_improver_red";
        public const string OrganImproverWhite = "organ_improver_white";
        public const string OrganRandomizer = "organ_randomizer";
        public const string OrganRestoration = "organ_restoration";
        public const string PaperLiquid = "paper_liquid";
        public const string PaperWanted = "paper_wanted";
        public const string PhilosopherStone = "philosopher_stone";
        public const string Pickaxe0 = "pickaxe_0";
        public const string Pickaxe1 = "pickaxe_1";
        public const string Pickaxe2 = "pickaxe_2";
        public const string Pickaxe3 = "pickaxe_3";
        public const string Pike0 = "pike_0";
        public const string Pike1 = "pike_1";
        public const string Pike2 = "pike_2";
        public const string Pike3 = "pike_3";
        public const string PolishedBronze = "polished_bronze";
        public const string PolishingPaste = "polishing_paste";
        /// <summary>
        /// Seven portal stones share the portal_stone_ prefix with one word each and no number, so
        /// they can only be matched by name; nothing in the values gives them an order.
        /// </summary>
        public const string PortalStoneEnvy = "portal_stone_envy";
        public const string PortalStoneGluttony = "portal_stone_gluttony";
        public const string PortalStoneGreed = "portal_stone_greed";
        public const string PortalStoneLust = "portal_stone_lust";
        public const string PortalStonePride = "portal_stone_pride";
        public const string PortalStoneSloth = "portal_stone_sloth";
        public const string PortalStoneWrath = "portal_stone_wrath";
        public const string Potato = "potato";
        /// <summary>
        /// The lettered powders list every multiset of one to three letters from b, g and r exactly
        /// once, written with r before g before b: "powder_r_g_b" exists but "powder_b_g_r" does
        /// not. Code that forms such an id from letters must sort them into that order first; for
        /// example the letters b, r and r give "powder_r_r_b". PowderDreams and PowderGun share the
        /// powder_ prefix but not the lettered form.
        /// </summary>
        public const string PowderB = "powder_b";
        public const string PowderBB = "powder_b_b";
        public const string PowderBBB = "powder_b_b_b";
        public const string PowderDreams = "powder_dreams";
        public const string PowderG = "powder_g";
        public const string PowderGB = "powder_g_b";
        public const string PowderGBB = "powder_g_b_b";
        public const string PowderGG = "powder_g_g";
        public const string PowderGGB = "powder_g_g_b";
        public const string PowderGGG = "powder_g_g_g";
        public const string PowderGun = "powder_gun";
        public const string PowderR = "powder_r";
        public const string PowderRB = "powder_r_b";
        public const string PowderRBB = "powder_r_b_b";
        public const string PowderRG = "powder_r_g";
        public const string PowderRGB = "powder_r_g_b";
        public const string PowderRGG = "powder_r_g_g";
        public const string PowderRR = "powder_r_r";
        public const string PowderRRB = "powder_r_r_b";
        public const string PowderRRG = "powder_r_r_g";
        public const string PowderRRR = "powder_r_r_r";
        /// <summary>
        /// Prayer items start with prayer_. The _test values elsewhere in this class put prayer in
        /// the middle ("disco_prayer_test", "faith_prayer_tier_1_test",
        /// "money_prayer_tier_1_test"), so StartsWith("prayer_") does not reach them.
        /// </summary>
        public const string PrayerInsanityLess = "prayer_insanity_less";
        public const string PrayerInsanityMore = "prayer_insanity_more";
        public const string PrayerMusic = "prayer_music";
        public const string PrayerOldGod = "prayer_old_god";
        public const string PrayerSpeed = "prayer_speed";
        public const string PrayerStorms = "prayer_storms";
        public const string Preservative = "preservative";
        public const string PrintedMoney = "printed_money";
        public const string PrintedMoneySigned = "printed_money_signed";
        public const string ProRod = "pro_rod";
        public const string ProsperityItem = "prosperity_item";
        /// <summary>
        /// The pseudo_ values and the surgeon_mistake_ values further down share seven endings:
        /// bones, brain, flesh, guts, heart, skin and skull. Replacing one prefix with the other
        /// maps between them for those seven only; pseudo_blood, pseudo_fat, pseudo_tool and
        /// pseudo_tooth have no surgeon_mistake_ form, and surgeon_mistake_optional has no pseudo_
        /// form.
        /// </summary>
        public const string PseudoBlood = "pseudo_blood";
        public const string PseudoBones = "pseudo_bones";
        public const string PseudoBrain = "pseudo_brain";
        public const string PseudoFat = "pseudo_fat";
        public const string PseudoFlesh = "pseudo_flesh";
        public const string PseudoGuts = "pseudo_guts";
        public const string PseudoHeart = "pseudo_heart";
        public const string PseudoSkin = "pseudo_skin";
        public const string PseudoSkull = "pseudo_skull";
        public const string PseudoTool = "pseudo_tool";
        public const string PseudoTooth = "pseudo_tooth";
        /// <summary>
        /// Four values cross the words food and items with gold and silver in the form
        /// quality_{word}_{word}; each combination appears exactly once, so "quality_items_gold" is
        /// the items-gold pairing and there is no duplicate to choose between.
        /// </summary>
        public const string QualityFoodGold = "quality_food_gold";
        public const string QualityFoodSilver = "quality_food_silver";
        public const string QualityItemsGold = "quality_items_gold";
        public const string QualityItemsSilver = "quality_items_silver";
        public const string QuestBell = "quest_bell";
        public const string QuestPaint = "quest_paint";
        public const string Quicksilver = "quicksilver";
        public const string RedEye = "red_eye";
        public const string ReinforcedBeam = "reinforced_beam";
        public const string ReinforcedPlank = "reinforced_plank";
        public const string Resin = "resin";
        public const string ResurrectionBalm = "resurrection_balm";
        public const string ResurrectionLiquid = "resurrection_liquid";
        public const string RhodSeedling = "rhod_seedling";
        public const string RichGrowingElixir = "rich_growing_elixir";
        public const string RoyalPardon = "royal_pardon";
        public const string Salt = "salt";
        public const string Sand = "sand";
        public const string Saw = "saw";
        public const string ScaryIdol = "scary_idol";
        public const string Science = "science";
        public const string ScienceKit1 = "science_kit_1";
        public const string ScienceKit2 = "science_kit_2";
        public const string ScrewSteel = "screw_steel";
        public const string SculptureKit1 = "sculpture_kit_1";
        public const string SculptureKit2 = "sculpture_kit_2";
        public const string SeedOil = "seed_oil";
        public const string ShieldSquad = "shield_squad";
        public const string Shovel0 = "shovel_0";
        public const string Shovel1 = "shovel_1";
        public const string Shovel2 = "shovel_2";
        public const string Shovel3 = "shovel_3";
        public const string ShrimpBite = "shrimp_bite";
        public const string SinfulIdol = "sinful_idol";
        public const string SkrollSkinPig = "skroll_skin_pig";
        public const string Slug = "slug";
        public const string SmallInstruments1 = "small_instruments_1";
        public const string SmallInstruments2 = "small_instruments_2";
        public const string SmallInstruments3 = "small_instruments_3";
        public const string SmallPrintingPress = "small_printing_press";
        public const string SomeEm1 = "some_em_1";
        public const string SomeEm2 = "some_em_2";
        public const string SpeechWritingDevice = "speech_writing_device";
        public const string SpeedPotion = "speed_potion";
        public const string SpeedPotionScroll = "speed_potion_scroll";
        public const string Spices = "spices";
        public const string Stick = "stick";
        public const string Stone = "stone";
        public const string StoneKit1 = "stone_kit_1";
        public const string StonePlate1 = "stone_plate_1";
        public const string StonePlate2 = "stone_plate_2";
        public const string StonePlate3 = "stone_plate_3";
        public const string SurgeonMistakeBones = "surgeon_mistake_bones";
        public const string SurgeonMistakeBrain = "surgeon_mistake_brain";
        public const string SurgeonMistakeFlesh = "surgeon_mistake_flesh";
        public const string SurgeonMistakeGuts = "surgeon_mistake_guts";
        public const string SurgeonMistakeHeart = "surgeon_mistake_heart";
        public const string SurgeonMistakeOptional = "surgeon_mistake_optional";
        public const string SurgeonMistakeSkin = "surgeon_mistake_skin";
        public const string SurgeonMistakeSkull = "surgeon_mistake_skull";
        public const string SurgicalKit1 = "surgical_kit_1";
        public const string SurgicalKit2 = "surgical_kit_2";
        public const string SurgicalKit3 = "surgical_kit_3";
        public const string Sword0 = "sword_0";
        public const string Sword1 = "sword_1";
        public const string Sword2 = "sword_2";
        public const string Sword3 = "sword_3";
        public const string Sword4 = "sword_4";
        public const string Tableware = "tableware";
        public const string Tannin = "tannin";
        /// <summary>
        /// Techbook values use the letter-and-tier form of the lettered exp potions: b, g or r,
        /// then 1 or 2, giving six values from "techbook_b_1" to "techbook_r_2". The letter comes
        /// before the number, so composing one takes "techbook_" plus letter, underscore, then
        /// number.
        /// </summary>
        public const string TechbookB1 = "techbook_b_1";
        public const string TechbookB2 = "techbook_b_2";
        public const string TechbookG1 = "techbook_g_1";
        public const string TechbookG2 = "techbook_g_2";
        public const string TechbookR1 = "techbook_r_1";
        public const string TechbookR2 = "techbook_r_2";
        public const string TempVillageHeadPaper = "temp_village_head_paper";
        public const string Temptation = "temptation";
        public const string ThirdEyeSalt = "third_eye_salt";
        public const string ThreadFlax = "thread_flax";
        public const string ThreadMetal = "thread_metal";
        public const string ToolBeltInventory = "toolBeltInventory";
        /// <summary>
        /// Tool books and tool talismans each run 1 to 3 under the tool_ prefix. PseudoTool
        /// ("pseudo_tool") and HandTool ("hand_tool") end in tool but do not start with tool_, so
        /// StartsWith("tool_") leaves them out; Workstations and Sounds also hold tool_ values, so
        /// the prefix alone does not mark an item.
        /// </summary>
        public const string ToolBook1 = "tool_book_1";
        public const string ToolBook2 = "tool_book_2";
        public const string ToolBook3 = "tool_book_3";
        public const string ToolTalisman1 = "tool_talisman_1";
        public const string ToolTalisman2 = "tool_talisman_2";
        public const string ToolTalisman3 = "tool_talisman_3";
        public const string Tooth = "tooth";
        public const string Tower1Pre = "tower_1_pre";
        public const string Tower2Pre = "tower_2_pre";
        public const string Tower3Pre = "tower_3_pre";
        public const string TownGratitude = "town_gratitude";
        public const string TownHappiness = "town_happiness";
        public const string Trilogy = "trilogy";
        /// <summary>
        /// Four trinkets put a material word after trinkets_: bronze, gold, stone and wood, with no
        /// number.
        /// </summary>
        public const string TrinketsBronze = "trinkets_bronze";
        public const string TrinketsGold = "trinkets_gold";
        public const string TrinketsStone = "trinkets_stone";
        public const string TrinketsWood = "trinkets_wood";
        public const string UltimateBite = "ultimate_bite";
        public const string UrnAshes1 = "urn_ashes_1";
        public const string UrnAshes2 = "urn_ashes_2";
        public const string Violine = "violine";
        public const string Water = "water";
        public const string WeakGrowingElixir = "weak_growing_elixir";
        public const string Wheat = "wheat";
        public const string WheatSeed = "wheat_seed";
        public const string Wood = "wood";
        /// <summary>
        /// The Wood names map irregularly: Wood is "wood", Wood1 is "wood1" with no underscore,
        /// Wood2 is "wood_2" with one, and WoodOLD keeps capitals as "wood_OLD". Composing "wood_"
        /// plus a number reaches Wood2 but not Wood1, and the ordinal order here, wood, wood1,
        /// wood_2, wood_OLD, follows from '1' sorting before '_' and 'O' before 'b'.
        /// </summary>
        public const string Wood1 = "wood1";
        public const string Wood2 = "wood_2";
        public const string WoodOLD = "wood_OLD";
        public const string WoodBillet = "wood_billet";
        public const string WoodWedge = "wood_wedge";
        /// <summary>
        /// "wooden_joint" is also Techs.WoodenJoint's value, so the same string is both an item id
        /// and a tech id.
        /// </summary>
        public const string WoodenBeam = "wooden_beam";
        public const string WoodenJoint = "wooden_joint";
        public const string WoodenKit1 = "wooden_kit_1";
        public const string WoodenKit2 = "wooden_kit_2";
        public const string WoodenPlank = "wooden_plank";
        public const string WormsBite = "worms_bite";
        /// <summary>
        /// Zombie items share the zombie_ prefix, but so do Techs values such as "zombie_wood" and
        /// Sounds values such as "zombie_attack", so StartsWith("zombie_") alone cannot tell which
        /// category a string came from.
        /// </summary>
        public const string ZombieGoo = "zombie_goo";
        public const string ZombieMechanism = "zombie_mechanism";
        public const string ZombiePower = "zombie_power";
    }

    /// <summary>
    /// Music track identifiers. The values are lower-case with underscores, except
    /// "sermon_organ-choir", which contains a hyphen; the C# name SermonOrganChoir hides it, so
    /// that value cannot be rebuilt from the name by inserting underscores between words.
    /// </summary>
    public static class Music
    {
        public const string CharThemeAstrologer = "char_theme_astrologer";
        public const string CharThemeDoctor = "char_theme_doctor";
        public const string CharThemeLinda = "char_theme_linda";
        public const string CharThemeMaster = "char_theme_master";
        public const string CharThemeNun = "char_theme_nun";
        public const string CharThemeOldGuard = "char_theme_old_guard";
        /// <summary>
        /// Numbered tracks come in three forms: "fight_track_1" and "fight_track_2",
        /// "town_mood_track_1", and bare "track_2" to "track_4". They share only the word track,
        /// and Contains("track") also matches "suspens_track" and "track_calm".
        /// </summary>
        public const string FightTrack1 = "fight_track_1";
        public const string FightTrack2 = "fight_track_2";
        public const string FindingYouHome = "finding_you_home";
        public const string Heartwelming = "heartwelming";
        public const string LocationThemeTavern = "location_theme_tavern";
        public const string LocationThemeTown = "location_theme_town";
        public const string LocationThemeVillage = "location_theme_village";
        public const string MainMenu = "main_menu";
        public const string SadMusic = "sad_music";
        /// <summary>
        /// Three sermon values share sermon_, and in ordinal order "sermon_default" precedes
        /// "sermon_organ-choir". The Techs values "church_music_chore" and "church_music_organ" are
        /// unrelated strings, and the hyphen here means "sermon_organ_choir" would not match.
        /// </summary>
        public const string SermonChoir = "sermon_choir";
        public const string SermonDefault = "sermon_default";
        public const string SermonOrganChoir = "sermon_organ-choir";
        public const string SuspensTrack = "suspens_track";
        public const string TownMoodTrack1 = "town_mood_track_1";
        public const string Track2 = "track_2";
        public const string Track3 = "track_3";
        public const string Track4 = "track_4";
        public const string TrackCalm = "track_calm";
        public const string Violin = "violin";
    }

    /// <summary>
    /// Animation names per character. The values are not unique: "custom_01" appears in most of the
    /// nested classes, and the custom_loop_NN_enter or _exit values reuse a small set of strings.
    /// The nested class name exists only in C#, so the string alone does not say which character it
    /// belongs to; whatever receives it has to get the character from somewhere else.
    /// </summary>
    public static class NpcAnimations
    {
        /// <summary>
        /// HeadUp and HeadDown hold the same loop number with the two suffixes,
        /// "custom_loop_04_enter" and "custom_loop_04_exit". Swaying is "custom_01", a one-part
        /// value with no loop number; Cleaning reuses loop 01 with only an enter value in this
        /// class.
        /// </summary>
        public static class Aleksta
        {
            public const string Swaying = "custom_01";
            public const string Cleaning = "custom_loop_01_enter";
            public const string HeadUp = "custom_loop_04_enter";
            public const string HeadDown = "custom_loop_04_exit";
        }

        public static class Astrologer
        {
            public const string CrashingIntoAPole = "custom_01";
            public const string Cap = "custom_02";
        }

        public static class Bishop
        {
            public const string Sigh = "custom_01";
        }

        public static class Captain
        {
            public const string MustacheDown = "custom_01";
        }

        public static class Carpenter
        {
            public const string WorkHands = "custom_loop_01_enter";
        }

        /// <summary>
        /// Sitting and WorkHands hold the same value, "custom_loop_01_enter", so anything receiving
        /// that string cannot tell which of the two names the caller used. SweepDownStart and
        /// SweepDownFinish form the loop 04 enter and exit pair.
        /// </summary>
        public static class Citizen
        {
            public const string Sitting = "custom_loop_01_enter";
            public const string WorkHands = "custom_loop_01_enter";
            public const string SweepDownStart = "custom_loop_04_enter";
            public const string SweepDownFinish = "custom_loop_04_exit";
        }

        public static class CityGuards
        {
            public const string Helm = "custom_01";
        }

        /// <summary>
        /// CityGuardsFightBow, CityGuardsFightPike and the four TownBarracksMercenary classes below
        /// all hold the same two values under the same two names: AttackSpear is
        /// "custom_loop_01_enter" and ArmorDeath is "custom_loop_02_enter". Each const is separate,
        /// so changing one class's value leaves the other five unchanged.
        /// </summary>
        public static class CityGuardsFightBow
        {
            public const string AttackSpear = "custom_loop_01_enter";
            public const string ArmorDeath = "custom_loop_02_enter";
        }

        public static class CityGuardsFightPike
        {
            public const string AttackSpear = "custom_loop_01_enter";
            public const string ArmorDeath = "custom_loop_02_enter";
        }

        public static class Dig
        {
            public const string GiveRedEye = "custom_01";
        }

        /// <summary>
        /// Three one-part values, "custom_01" to "custom_03", and one loop 04 pair, where
        /// TurningHeadToCamera holds the enter value and TurningHeadAwayFromCamera the exit value.
        /// </summary>
        public static class Donkey
        {
            public const string Graze = "custom_01";
            public const string Ear = "custom_02";
            public const string Lips = "custom_03";
            public const string TurningHeadToCamera = "custom_loop_04_enter";
            public const string TurningHeadAwayFromCamera = "custom_loop_04_exit";
        }

        /// <summary>
        /// WorkHands holds loop 01 enter and Drink loop 02 enter, the same two strings that
        /// Villager holds for WorkHands and Drink further down.
        /// </summary>
        public static class FishermanCitizen
        {
            public const string WorkHands = "custom_loop_01_enter";
            public const string Drink = "custom_loop_02_enter";
        }

        public static class Gerry
        {
            public const string Somersault = "custom_01";
        }

        /// <summary>
        /// ShowStart and ShowEnd form the loop 04 enter and exit pair, the same two strings other
        /// classes hold under names such as HeadUp and HeadDown or AsleepEnter and AsleepExit.
        /// </summary>
        public static class HeadOfTheGuards
        {
            public const string Palm = "custom_01";
            public const string ShowStart = "custom_loop_04_enter";
            public const string ShowEnd = "custom_loop_04_exit";
        }

        public static class HeadOfTheVillage
        {
            public const string Coin = "custom_01";
        }

        public static class HeadOfTheVillageMask
        {
            public const string Ritual = "custom_01";
            public const string Gesture = "custom_02";
        }

        public static class Heffry
        {
            public const string ScratchDown = "custom_01";
        }

        public static class Herm
        {
            public const string AdjustingJabbot = "custom_01";
        }

        public static class Jeffry
        {
            public const string ScratchDown = "custom_01";
        }

        public static class KeepersWife
        {
            public const string Spreads = "custom_01";
            public const string Cry = "custom_02";
            public const string Fist = "custom_03";
        }

        public static class Knight
        {
            public const string Thunderbolt = "custom_01";
        }

        public static class Larry
        {
            public const string Chattering = "custom_01";
        }

        public static class Nun
        {
            public const string Teachering = "custom_01";
        }

        public static class OldBandit01
        {
            public const string PullingSuspenders = "custom_01";
        }

        /// <summary>
        /// AsleepEnter and AsleepExit are the loop 04 pair. Sounds holds
        /// "old_bandit_02_falling_asleep" with _enter, _loop and _exit forms; those are separate
        /// sound strings and share no text with these animation values.
        /// </summary>
        public static class OldBandit02
        {
            public const string Dyspnea = "custom_01";
            public const string AsleepEnter = "custom_loop_04_enter";
            public const string AsleepExit = "custom_loop_04_exit";
        }

        /// <summary>
        /// Cough and Wiping hold "custom_01" and "custom_02". Sounds has "plague_doctor_cough" and
        /// "plague_doctor_wiping", which share no text with these values, so no string operation
        /// links an animation here to a sound there; each has to be named by its own constant.
        /// </summary>
        public static class PlagueDoctor
        {
            public const string Cough = "custom_01";
            public const string Wiping = "custom_02";
            public const string BreathingOverPotatoes = "custom_loop_01_enter";
        }

        /// <summary>
        /// AskingEye and RaisingHands both hold "custom_02". This class also holds two loop
        /// numbers: loop 04 with an enter value (SittingStart) and an exit value
        /// (GettingUpChairLeft), and loop 05 with only an enter value (LaughLeftLoopEnter).
        /// </summary>
        public static class RedEye
        {
            public const string LaughLeft = "custom_01";
            public const string AskingEye = "custom_02";
            public const string RaisingHands = "custom_02";
            public const string SittingStart = "custom_loop_04_enter";
            public const string GettingUpChairLeft = "custom_loop_04_exit";
            public const string LaughLeftLoopEnter = "custom_loop_05_enter";
        }

        /// <summary>
        /// Shrug, Thunderbolt and WorkHammerUp all hold "custom_01", so the three names compile to
        /// one string; only Facepalm, "custom_02", differs.
        /// </summary>
        public static class SecondKeeper
        {
            public const string Shrug = "custom_01";
            public const string Thunderbolt = "custom_01";
            public const string WorkHammerUp = "custom_01";
            public const string Facepalm = "custom_02";
        }

        public static class TavernOwner
        {
            public const string AdjustingBangs = "custom_01";
            public const string WipingBeerGlass = "custom_02";
            public const string ViolinLoop = "custom_loop_01_enter";
        }

        public static class TownBarracksMercenary2
        {
            public const string AttackSpear = "custom_loop_01_enter";
            public const string ArmorDeath = "custom_loop_02_enter";
        }

        public static class TownBarracksMercenary3
        {
            public const string AttackSpear = "custom_loop_01_enter";
            public const string ArmorDeath = "custom_loop_02_enter";
        }

        public static class TownBarracksMercenary4
        {
            public const string AttackSpear = "custom_loop_01_enter";
            public const string ArmorDeath = "custom_loop_02_enter";
        }

        public static class TownBarracksMercenaryLeader
        {
            public const string AttackSpear = "custom_loop_01_enter";
            public const string ArmorDeath = "custom_loop_02_enter";
        }

        /// <summary>
        /// PickingNose and WakeUp are the two one-part values; Sleeping holds loop 01 enter, and
        /// this class holds no exit value for that loop.
        /// </summary>
        public static class VillageGuard01
        {
            public const string PickingNose = "custom_01";
            public const string WakeUp = "custom_02";
            public const string Sleeping = "custom_loop_01_enter";
        }

        public static class VillageGuard02
        {
            public const string AdjustingStrap = "custom_01";
        }

        /// <summary>
        /// Sitting and WorkHands share "custom_loop_01_enter" here as well, the same overlap as in
        /// Citizen; Drink holds loop 02 enter.
        /// </summary>
        public static class Villager
        {
            public const string Sitting = "custom_loop_01_enter";
            public const string WorkHands = "custom_loop_01_enter";
            public const string Drink = "custom_loop_02_enter";
        }

        public static class WarehouseManager
        {
            public const string Book = "custom_01";
        }

        public static class Woodcarver
        {
            public const string Hammer = "custom_01";
        }

        /// <summary>
        /// Three one-part values, "custom_01" to "custom_03", and two loop enters, 01 and 02.
        /// WorkHammerUp here is "custom_loop_02_enter", while SecondKeeper.WorkHammerUp is
        /// "custom_01", so equal C# names across classes do not imply equal values.
        /// </summary>
        public static class WorkshopForeman
        {
            public const string ShakingOffDustDown = "custom_01";
            public const string NailAndSighDown = "custom_02";
            public const string NailDown = "custom_03";
            public const string WorkHandsLeft = "custom_loop_01_enter";
            public const string WorkHammerUp = "custom_loop_02_enter";
        }

        public static class WorkshopForemanWriting
        {
            public const string WritingActionPenDown = "custom_01";
            public const string WritingActionDown = "custom_loop_01_enter";
        }

        public static class YoungCount
        {
            public const string TakingOutTheBlade = "custom_01";
        }
    }

    /// <summary>
    /// Event names per character. Most values are snake_case phrases such as "set_direction_down"
    /// or "tp_to_spot", and many recur across classes, so, as with the animation names, the string
    /// does not carry the character. A few values are PascalCase instead (the donkey's "Disable",
    /// "SetInteractive" and "SetNonInteractive", "Destroy", "OnCreate"), and ordinal equality
    /// treats "SetInteractive" and "set_interactive" as different strings.
    /// </summary>
    public static class NpcEvents
    {
        public static class Aleksta
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetDirectionLeft = "set_direction_left";
            public const string TpToSpawn = "tp_to_spawn";
        }

        /// <summary>
        /// Combined events are single strings of their own: "tp_to_port_and_set_interactive" is a
        /// literal, not built from TpToPort and SetInteractive at run time, so equality against
        /// either part fails on it. Each plain value is also a prefix of its longer forms:
        /// StartsWith("tp_to_port") matches "tp_to_port", "tp_to_port_and_set_interactive" and
        /// "tp_to_port_without_puff".
        /// </summary>
        public static class Astrologer
        {
            public const string SetInteractive = "set_interactive";
            public const string TpToPort = "tp_to_port";
            public const string TpToPortAndSetInteractive = "tp_to_port_and_set_interactive";
            public const string TpToPortWithoutPuff = "tp_to_port_without_puff";
            public const string TpToSpot = "tp_to_spot";
            public const string TpToSpotWithoutPuff = "tp_to_spot_without_puff";
            public const string TpToTower = "tp_to_tower";
            public const string TpToTowerAndSetInteractive = "tp_to_tower_and_set_interactive";
        }

        /// <summary>
        /// BonfireGuard01 and BonfireGuard02 hold identical values under identical names, so the
        /// class chosen on the C# side makes no difference to the string that results.
        /// </summary>
        public static class BonfireGuard01
        {
            public const string TpToSpawn = "tp_to_spawn";
            public const string TpToSpot = "tp_to_spot";
        }

        public static class BonfireGuard02
        {
            public const string TpToSpawn = "tp_to_spawn";
            public const string TpToSpot = "tp_to_spot";
        }

        /// <summary>
        /// GoTo03 to GoTo05 keep a leading zero in the value, "go_to_03", so composing "go_to_"
        /// plus the integer 3 gives "go_to_3", which matches nothing here. The four set_direction
        /// values cover down, left, right and up.
        /// </summary>
        public static class CityGuard
        {
            public const string GoTo03 = "go_to_03";
            public const string GoTo04 = "go_to_04";
            public const string GoTo05 = "go_to_05";
            public const string SetDirectionDown = "set_direction_down";
            public const string SetDirectionLeft = "set_direction_left";
            public const string SetDirectionRight = "set_direction_right";
            public const string SetDirectionUp = "set_direction_up";
            public const string TpToBarracksLeft = "tp_to_barracks_left";
            public const string TpToBarracksRight = "tp_to_barracks_right";
        }

        /// <summary>
        /// Values here mix two cases: "Disable", "SetInteractive" and "SetNonInteractive" are
        /// PascalCase and the rest are snake_case; ordinal order puts capitals before lower-case
        /// letters, which matches their place at the head of the list. "full_cycle" is a prefix of
        /// "full_cycle_back", so only equality separates FullCycle from FullCycleBack.
        /// </summary>
        public static class Donkey
        {
            public const string Disable = "Disable";
            public const string SetInteractive = "SetInteractive";
            public const string SetNonInteractive = "SetNonInteractive";
            public const string AddBody = "add_body";
            public const string DropBody = "drop_body";
            public const string FullCycle = "full_cycle";
            public const string FullCycleBack = "full_cycle_back";
            public const string MoveFromMorgue = "move_from_morgue";
            public const string MoveToMorgue = "move_to_morgue";
            public const string StayMorgue = "stay_morgue";
        }

        public static class Fisherman
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetDirectionUp = "set_direction_up";
            public const string TpToSpawn = "tp_to_spawn";
        }

        public static class ForestGuard01
        {
            public const string MainMa = "main_ma";
            public const string SetDirectionRight = "set_direction_right";
        }

        public static class ForestGuard02
        {
            public const string SetDirectionRight = "set_direction_right";
        }

        /// <summary>
        /// This class uses two words for the same-looking step: "set_interactable" and
        /// "tp_to_barracks_and_set_interactable", but "tp_to_nun_home_and_set_interactive".
        /// PlagueDoctor and WorkshopForeman also hold set_interactable values, while Astrologer,
        /// Nun and others hold set_interactive; equality or EndsWith tests written for one word do
        /// not match the other.
        /// </summary>
        public static class HeadOfTheGuards
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetDirectionLeft = "set_direction_left";
            public const string SetInteractable = "set_interactable";
            public const string TpToBarracks = "tp_to_barracks";
            public const string TpToBarracksAndSetInteractable = "tp_to_barracks_and_set_interactable";
            public const string TpToNunHome = "tp_to_nun_home";
            public const string TpToNunHomeAndSetInteractive = "tp_to_nun_home_and_set_interactive";
            public const string TpToSpot = "tp_to_spot";
            public const string TpToSpotWithoutPuff = "tp_to_spot_without_puff";
        }

        public static class HeadOfTheVillage
        {
            public const string SetDirectionDown = "set_direction_down";
        }

        public static class HeadOfTheVillageMask
        {
            public const string SetDirectionLeft = "set_direction_left";
        }

        public static class Heffry
        {
            public const string TpToSpawn = "tp_to_spawn";
            public const string TpToSpot = "tp_to_spot";
        }

        public static class Herm
        {
            public const string GoHome = "go_home";
            public const string GoToSpawn = "go_to_spawn";
            public const string TpToSpawn = "tp_to_spawn";
            public const string TpToSpot = "tp_to_spot";
        }

        public static class Homobonus
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string TpToSpawn = "tp_to_spawn";
            public const string TpToSpot = "tp_to_spot";
        }

        public static class Jeffry
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string TpToSpawn = "tp_to_spawn";
            public const string TpToSpot = "tp_to_spot";
        }

        public static class Larry
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetDirectionRight = "set_direction_right";
            public const string SetInteractive = "set_interactive";
            public const string TpToSpawn = "tp_to_spawn";
            public const string TpToSpawnAndSetInteractive = "tp_to_spawn_and_set_interactive";
            public const string TpToSpawnWithoutPuff = "tp_to_spawn_without_puff";
            public const string TpToSpotWithoutPuff = "tp_to_spot_without_puff";
        }

        public static class Looter
        {
            public const string TpToSpot = "tp_to_spot";
        }

        /// <summary>
        /// "tp_to_crossroad" is a prefix of "tp_to_crossroad_and_set_interactive", so StartsWith on
        /// the plain value matches both, and the combined value must be compared whole to tell them
        /// apart.
        /// </summary>
        public static class Nun
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetInteractive = "set_interactive";
            public const string TpToCrossroad = "tp_to_crossroad";
            public const string TpToCrossroadAndSetInteractive = "tp_to_crossroad_and_set_interactive";
            public const string TpToHomeAndSetInteractive = "tp_to_home_and_set_interactive";
            public const string TpToSpot = "tp_to_spot";
            public const string TpToSpotWithoutPuff = "tp_to_spot_without_puff";
            public const string TpToTavern = "tp_to_tavern";
        }

        /// <summary>
        /// OldBandit01 and OldBandit02 hold identical event values, "set_direction_left" and
        /// "set_direction_right", under the same names.
        /// </summary>
        public static class OldBandit01
        {
            public const string SetDirectionLeft = "set_direction_left";
            public const string SetDirectionRight = "set_direction_right";
        }

        public static class OldBandit02
        {
            public const string SetDirectionLeft = "set_direction_left";
            public const string SetDirectionRight = "set_direction_right";
        }

        /// <summary>
        /// "tp_to_tavern" also appears under Nun, TavernOwner and YoungCount, so the resulting
        /// string is the same whichever of those four classes names it.
        /// </summary>
        public static class PlagueDoctor
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetInteractable = "set_interactable";
            public const string TpToLab = "tp_to_lab";
            public const string TpToLabAndSetInteractable = "tp_to_lab_and_set_interactable";
            public const string TpToSpot = "tp_to_spot";
            public const string TpToSpotWithoutPuff = "tp_to_spot_without_puff";
            public const string TpToTavern = "tp_to_tavern";
            public const string TpToTower = "tp_to_tower";
        }

        public static class RedEye
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string TpToHome = "tp_to_home";
            public const string TpToSpot = "tp_to_spot";
        }

        /// <summary>
        /// "tp_to_tavern" is a prefix of "tp_to_tavern_entrance", and "tp_to_spot" of
        /// "tp_to_spot_without_puff", so StartsWith on the shorter values also matches the longer
        /// ones here.
        /// </summary>
        public static class TavernOwner
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetDirectionRight = "set_direction_right";
            public const string TpToSpot = "tp_to_spot";
            public const string TpToSpotWithoutPuff = "tp_to_spot_without_puff";
            public const string TpToTavern = "tp_to_tavern";
            public const string TpToTavernEntrance = "tp_to_tavern_entrance";
        }

        /// <summary>
        /// "OnCreate" is PascalCase like a C# method name, but it is only a string constant; it
        /// does not refer to any method by itself, and it would not match "on_create".
        /// </summary>
        public static class TinyBuildCharacter
        {
            public const string OnCreate = "OnCreate";
        }

        /// <summary>
        /// VillageGuard01 and VillageGuard02 hold the same four values under the same names: three
        /// set_direction values and "tp_to_spot".
        /// </summary>
        public static class VillageGuard01
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetDirectionLeft = "set_direction_left";
            public const string SetDirectionRight = "set_direction_right";
            public const string TpToSpot = "tp_to_spot";
        }

        public static class VillageGuard02
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetDirectionLeft = "set_direction_left";
            public const string SetDirectionRight = "set_direction_right";
            public const string TpToSpot = "tp_to_spot";
        }

        public static class VillageGuardLanterns
        {
            public const string Lanterns = "lanterns";
        }

        /// <summary>
        /// "Destroy" is capitalized, so it differs from a lower-case "destroy" under ordinal
        /// comparison; Texts.UiDestroy, "ui_destroy", is a separate key.
        /// </summary>
        public static class Villager
        {
            public const string Destroy = "Destroy";
        }

        /// <summary>
        /// "go_to_home" is a prefix of "go_to_home_after", so equality is needed to separate
        /// GoToHome from GoToHomeAfter. The "go_home" value under Herm lacks the word to and does
        /// not equal "go_to_home".
        /// </summary>
        public static class Villager01Lantern
        {
            public const string GoToHome = "go_to_home";
            public const string GoToHomeAfter = "go_to_home_after";
            public const string GoToToilet = "go_to_toilet";
        }

        public static class WarehouseManager
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string TpToSpot = "tp_to_spot";
        }

        /// <summary>
        /// TpToSpot, TpToSpotFromBoat and TpToSpotWithoutPuff all begin with "tp_to_spot", so
        /// StartsWith on TpToSpot's value matches all three. This class also mixes
        /// "set_interactable" with "tp_to_port_and_set_interactive".
        /// </summary>
        public static class WorkshopForeman
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string SetInteractable = "set_interactable";
            public const string TpToBoat = "tp_to_boat";
            public const string TpToPort = "tp_to_port";
            public const string TpToPortAndSetInteractive = "tp_to_port_and_set_interactive";
            public const string TpToSpot = "tp_to_spot";
            public const string TpToSpotFromBoat = "tp_to_spot_from_boat";
            public const string TpToSpotWithoutPuff = "tp_to_spot_without_puff";
        }

        public static class YoungCount
        {
            public const string SetDirectionDown = "set_direction_down";
            public const string TpToSpot = "tp_to_spot";
            public const string TpToTavern = "tp_to_tavern";
        }
    }

    /// <summary>
    /// Text keys. Values fall into prefix groups such as action_, btn_, control_, default_, fight_,
    /// hint_, npc_, tip_, ui_ and wz_. Each npc_ key here equals an Npcs value: NpcAstrologer and
    /// Npcs.Astrologer both hold "npc_astrologer". Faith, Inventory and KeyResurrection equal Items
    /// values, so a string from this class may also be a valid id elsewhere.
    /// </summary>
    public static class Texts
    {
        public const string ActionGet = "action_get";
        public const string ActionInspect = "action_inspect";
        /// <summary>
        /// "btn_take_body" is a prefix of "btn_take_body_two_lines", so exact lookup is needed to
        /// keep BtnTakeBody and BtnTakeBodyTwoLines apart; "btn_no" and "btn_ok" are short enough
        /// to be prefixes only of themselves here.
        /// </summary>
        public const string BtnCancel = "btn_cancel";
        public const string BtnDemoRestart = "btn_demo_restart";
        public const string BtnExorcise = "btn_exorcise";
        public const string BtnExtract = "btn_extract";
        public const string BtnHintMoveAllIdenticalItems = "btn_hint_move_all_identical_items";
        public const string BtnLiftBody = "btn_lift_body";
        public const string BtnNo = "btn_no";
        public const string BtnOk = "btn_ok";
        public const string BtnPullRod = "btn_pull_rod";
        public const string BtnPutToRest = "btn_put_to_rest";
        public const string BtnRessurect = "btn_ressurect";
        public const string BtnScienceDecompose = "btn_science_decompose";
        public const string BtnSubmitBait = "btn_submit_bait";
        public const string BtnTakeBody = "btn_take_body";
        public const string BtnTakeBodyTwoLines = "btn_take_body_two_lines";
        public const string BtnUnlock = "btn_unlock";
        public const string BtnYes = "btn_yes";
        public const string ChanceSuccess = "chance_success";
        public const string CommonGreeting = "common_greeting";
        public const string CommonLeave = "common_leave";
        public const string CommonTrade = "common_trade";
        /// <summary>
        /// ControlQslot1 to ControlQslot4 split the digit off in the value, "control_qslot_1",
        /// following the underscore-before-number rule used across these constants. "control_atk"
        /// is a prefix of "control_atk_focus".
        /// </summary>
        public const string ControlAtk = "control_atk";
        public const string ControlAtkFocus = "control_atk_focus";
        public const string ControlGmenu = "control_gmenu";
        public const string ControlInteract = "control_interact";
        public const string ControlMap = "control_map";
        public const string ControlPause = "control_pause";
        public const string ControlQslot1 = "control_qslot_1";
        public const string ControlQslot2 = "control_qslot_2";
        public const string ControlQslot3 = "control_qslot_3";
        public const string ControlQslot4 = "control_qslot_4";
        public const string ControlQuests = "control_quests";
        public const string ControlWork = "control_work";
        /// <summary>
        /// The default_ keys include stems with suffix variants: "default_well" and
        /// "default_well_dots", "default_so_dots" and "default_so_q". "default_no" is a prefix of
        /// "default_nope" and of "default_not_in_million_years", so StartsWith on DefaultNo's value
        /// matches all three, and only equality separates them.
        /// </summary>
        public const string DefaultAgree = "default_agree";
        public const string DefaultAnyNews = "default_any_news";
        public const string DefaultCantAgree = "default_cant_agree";
        public const string DefaultDots = "default_dots";
        public const string DefaultFine = "default_fine";
        public const string DefaultHey = "default_hey";
        public const string DefaultImGoingHome = "default_im_going_home";
        public const string DefaultMainIFontNeedIt = "default_main_i_font_need_it";
        public const string DefaultMainMightBeUsefulLater = "default_main_might_be_useful_later";
        public const string DefaultMainNotRightNow = "default_main_not_right_now";
        public const string DefaultNo = "default_no";
        public const string DefaultNope = "default_nope";
        public const string DefaultNotInMillionYears = "default_not_in_million_years";
        public const string DefaultOkay = "default_okay";
        public const string DefaultRight = "default_right";
        public const string DefaultSeeYouTomorrow = "default_see_you_tomorrow";
        public const string DefaultSoDots = "default_so_dots";
        public const string DefaultSoQ = "default_so_q";
        public const string DefaultSure = "default_sure";
        public const string DefaultWell = "default_well";
        public const string DefaultWellDots = "default_well_dots";
        public const string DefaultWhatsUp = "default_whats_up";
        public const string DefaultYeah = "default_yeah";
        public const string DefaultYes = "default_yes";
        public const string DeleteSlot = "delete_slot";
        public const string Energy = "energy";
        /// <summary>
        /// "exit_menu_confirm" is a prefix of all five exit keys. The numbered ones keep an
        /// underscore before the digit, "exit_menu_confirm_txt_2", although the C# name is
        /// ExitMenuConfirmTxt2, while ExitMenuConfirmTxtNew ends in the word new instead.
        /// </summary>
        public const string ExitMenuConfirm = "exit_menu_confirm";
        public const string ExitMenuConfirmTxt = "exit_menu_confirm_txt";
        public const string ExitMenuConfirmTxt2 = "exit_menu_confirm_txt_2";
        public const string ExitMenuConfirmTxt3 = "exit_menu_confirm_txt_3";
        public const string ExitMenuConfirmTxtNew = "exit_menu_confirm_txt_new";
        public const string Faith = "faith";
        /// <summary>
        /// Fight keys carry capital letters inside the value, as in "fight_A1_1", and the C# names
        /// keep an underscore, FightA1_1, to separate the two numbers. Ordinal order puts every key
        /// with a capital after fight_ before "fight_lost" and the other lower-case keys, which is
        /// the order used here.
        /// </summary>
        public const string FightA1_1 = "fight_A1_1";
        public const string FightA2_1 = "fight_A2_1";
        public const string FightA2_2 = "fight_A2_2";
        public const string FightA3_1 = "fight_A3_1";
        public const string FightA4_1 = "fight_A4_1";
        public const string FightA4_2 = "fight_A4_2";
        public const string FightB1_1 = "fight_B1_1";
        public const string FightB2_1 = "fight_B2_1";
        public const string FightB2_2 = "fight_B2_2";
        public const string FightB3_1 = "fight_B3_1";
        public const string FightB3_2 = "fight_B3_2";
        public const string FightB5_1 = "fight_B5_1";
        public const string FightC0_1 = "fight_C0_1";
        public const string FightC1_1 = "fight_C1_1";
        public const string FightS0_1 = "fight_S0_1";
        public const string FightS1_1 = "fight_S1_1";
        public const string FightS2_1 = "fight_S2_1";
        public const string FightLost = "fight_lost";
        public const string FightStartEquipmentReason = "fight_start_equipment_reason";
        public const string FightStartOverheadReason = "fight_start_overhead_reason";
        public const string FightWindowDead = "fight_window_dead";
        public const string FightWindowLose = "fight_window_lose";
        public const string FightWindowWin = "fight_window_win";
        public const string FightWon = "fight_won";
        /// <summary>
        /// hint_ keys and ui_hint_ keys coexist: "hint_climb" and UiHintClimb's "ui_hint_climb" are
        /// separate keys, as are "hint_exit" and "ui_hint_exit", and "hint_grave" and
        /// "ui_hint_grave". "hint_survey" is a prefix of "hint_survey_noun", and "hint_take" of
        /// "hint_take_all", "hint_take_flag" and "hint_take_water".
        /// </summary>
        public const string HintAlchemy = "hint_alchemy";
        public const string HintBuild = "hint_build";
        public const string HintClimb = "hint_climb";
        public const string HintCraft = "hint_craft";
        public const string HintCremateBody = "hint_cremate_body";
        public const string HintDrawWater = "hint_draw_water";
        public const string HintDropBody = "hint_drop_body";
        public const string HintExit = "hint_exit";
        public const string HintFertilize = "hint_fertilize";
        public const string HintGrave = "hint_grave";
        public const string HintInspReward = "hint_insp_reward";
        public const string HintInteraction = "hint_interaction";
        public const string HintOpen = "hint_open";
        public const string HintPickUp = "hint_pick_up";
        public const string HintPlaceBody = "hint_place_body";
        public const string HintPlant = "hint_plant";
        public const string HintPray = "hint_pray";
        public const string HintPut = "hint_put";
        public const string HintPutFlag = "hint_put_flag";
        public const string HintPutZombie = "hint_put_zombie";
        public const string HintRequiredMastery = "hint_required_mastery";
        public const string HintReset = "hint_reset";
        public const string HintScienceDecompose = "hint_science_decompose";
        public const string HintSetToHotBar = "hint_set_to_hot_bar";
        public const string HintSleep = "hint_sleep";
        public const string HintSpeak = "hint_speak";
        public const string HintSteamUp = "hint_steam_up";
        public const string HintSurvey = "hint_survey";
        public const string HintSurveyNoun = "hint_survey_noun";
        public const string HintTake = "hint_take";
        public const string HintTakeAll = "hint_take_all";
        public const string HintTakeFlag = "hint_take_flag";
        public const string HintTakeWater = "hint_take_water";
        public const string HintTeleport = "hint_teleport";
        public const string HintTryToRemove = "hint_try_to_remove";
        public const string HintUseClothes = "hint_use_clothes";
        public const string HintUseRead = "hint_use_read";
        public const string HintUseSeeds = "hint_use_seeds";
        public const string HintWork = "hint_work";
        public const string InformationHeader = "information_header";
        public const string Insanity = "insanity";
        public const string Inventory = "inventory";
        public const string InventoryIsFull = "inventory_is_full";
        /// <summary>
        /// KeyDown, KeyLeft, KeyRight and KeyUp share the key_ prefix with KeyResurrection, whose
        /// value also equals Items.KeyResurrection, so StartsWith("key_") over text keys picks it
        /// up along with the four direction keys.
        /// </summary>
        public const string KeyDown = "key_down";
        public const string KeyLeft = "key_left";
        public const string KeyResurrection = "key_resurrection";
        public const string KeyRight = "key_right";
        public const string KeyUp = "key_up";
        public const string NewGame = "new_game";
        public const string NpcAstrologer = "npc_astrologer";
        public const string NpcBishop = "npc_bishop";
        public const string NpcFisherman = "npc_fisherman";
        public const string NpcHeadOfTheGuards = "npc_head_of_the_guards";
        public const string NpcHeadOfTheVillage = "npc_head_of_the_village";
        public const string NpcHeadOfTheVillageMask = "npc_head_of_the_village_mask";
        public const string NpcHeffry = "npc_heffry";
        public const string NpcHerm = "npc_herm";
        public const string NpcHomobonus = "npc_homobonus";
        public const string NpcJeffry = "npc_jeffry";
        public const string NpcLarry = "npc_larry";
        public const string NpcNun = "npc_nun";
        public const string NpcPlagueDoctor = "npc_plague_doctor";
        public const string NpcTavernOwner = "npc_tavern_owner";
        public const string NpcWarehouseManager = "npc_warehouse_manager";
        public const string NpcWoodcarver = "npc_woodcarver";
        public const string NpcWorkshopForeman = "npc_workshop_foreman";
        public const string PickASaveSlot = "pick_a_save_slot";
        public const string PlayerTalkNotEnoughItems = "player_talk_not_enough_items";
        public const string PlayerTalkNotEnoughSpace = "player_talk_not_enough_space";
        public const string PriceDialogTotal = "price_dialog_total";
        public const string Remove = "remove";
        public const string Time = "time";
        /// <summary>
        /// "tip_move_all_items" and "tip_move_similar_items" share tip_move_.
        /// BtnHintMoveAllIdenticalItems above is a different key with the btn_hint_ prefix, so a
        /// tip_ filter does not include it.
        /// </summary>
        public const string TipAccept = "tip_accept";
        public const string TipBack = "tip_back";
        public const string TipCancel = "tip_cancel";
        public const string TipFold = "tip_fold";
        public const string TipItemAction = "tip_item_action";
        public const string TipMoveAllItems = "tip_move_all_items";
        public const string TipMoveSimilarItems = "tip_move_similar_items";
        public const string TipNext = "tip_next";
        public const string TipPrev = "tip_prev";
        public const string TipRollZombieName = "tip_roll_zombie_name";
        public const string TipScroll = "tip_scroll";
        public const string TipSelect = "tip_select";
        public const string TipSwitch = "tip_switch";
        public const string TipUnfold = "tip_unfold";
        /// <summary>
        /// The ui_ keys form the largest group in this class. Within it, sub-prefixes such as
        /// ui_craft_status_, ui_end_demo_, ui_notification_, ui_pray_, ui_resurrection_, ui_save_
        /// and ui_sermon_tooltip_ select related keys with one StartsWith test.
        /// </summary>
        public const string UiAddMastery = "ui_add_mastery";
        public const string UiAddToQueue = "ui_add_to_queue";
        public const string UiAlchemyFlask1Shed = "ui_alchemy_flask_1_shed";
        public const string UiApply = "ui_apply";
        public const string UiAttack = "ui_attack";
        /// <summary>
        /// "without" begins with "with", so "ui_autopsy_wnd_with" is a prefix of both
        /// "ui_autopsy_wnd_with_bdy" and "ui_autopsy_wnd_without_bdy". The exorcism and
        /// resurrection window keys further down have the same shape, so each of these pairs can
        /// only be told apart by comparing the whole key.
        /// </summary>
        public const string UiAutopsyWndWithBdy = "ui_autopsy_wnd_with_bdy";
        public const string UiAutopsyWndWithoutBdy = "ui_autopsy_wnd_without_bdy";
        public const string UiBagSize = "ui_bag_size";
        public const string UiBaits = "ui_baits";
        public const string UiBlueprint = "ui_blueprint";
        public const string UiBodyLinkedPerk = "ui_body_linked_perk";
        public const string UiBodyParts = "ui_body_parts";
        public const string UiBoost = "ui_boost";
        public const string UiBtnLeaveReview = "ui_btn_leave_review";
        public const string UiBtnPreOrder = "ui_btn_pre_order";
        public const string UiBtnPreOrderNow = "ui_btn_pre_order_now";
        public const string UiBtnWishlist = "ui_btn_wishlist";
        public const string UiBuff = "ui_buff";
        public const string UiBuffs = "ui_buffs";
        public const string UiBuild = "ui_build";
        public const string UiBuildModeExit = "ui_build_mode_exit";
        public const string UiBuildModePlace = "ui_build_mode_place";
        public const string UiBuildModeSelect = "ui_build_mode_select";
        public const string UiBuilddeskIsEmpty = "ui_builddesk_is_empty";
        public const string UiBuilddeskTownIsEmpty = "ui_builddesk_town_is_empty";
        public const string UiBuildingsQualityInZone = "ui_buildings_quality_in_zone";
        public const string UiCantExhume = "ui_cant_exhume";
        public const string UiChoosePray = "ui_choose_pray";
        public const string UiClean = "ui_clean";
        public const string UiClose = "ui_close";
        public const string UiContinue = "ui_continue";
        public const string UiControls = "ui_controls";
        public const string UiCraft = "ui_craft";
        public const string UiCraftQueue = "ui_craft_queue";
        /// <summary>
        /// The last part of these four keys is PascalCase, as in
        /// "ui_craft_status_NotEnoughMastery", so a lower-cased form would not match under ordinal
        /// comparison. "ui_craft" is a prefix of these, of "ui_craft_queue" and of "ui_crafted_at".
        /// </summary>
        public const string UiCraftStatusDoesntHaveRequiredTool = "ui_craft_status_DoesntHaveRequiredTool";
        public const string UiCraftStatusNotEnoughMastery = "ui_craft_status_NotEnoughMastery";
        public const string UiCraftStatusNotEnoughResources = "ui_craft_status_NotEnoughResources";
        public const string UiCraftStatusNotEnoughSpaceInWgo = "ui_craft_status_NotEnoughSpaceInWgo";
        public const string UiCraftedAt = "ui_crafted_at";
        public const string UiCreate = "ui_create";
        public const string UiCursorHardware = "ui_cursor_hardware";
        public const string UiCursorSoftware = "ui_cursor_software";
        public const string UiCustomizationWindowHeader = "ui_customization_window_header";
        public const string UiDeath = "ui_death";
        public const string UiDefence = "ui_defence";
        public const string UiDefencePower = "ui_defence_power";
        public const string UiDemoPreorderBonus = "ui_demo_preorder_bonus";
        public const string UiDestroy = "ui_destroy";
        public const string UiDiscNoSpace = "ui_disc_no_space";
        public const string UiDontHavePoints = "ui_dont_have_points";
        public const string UiEffectOnUse = "ui_effect_on_use";
        public const string UiEmbalmingEffect = "ui_embalming_effect";
        /// <summary>
        /// The end-demo keys share ui_end_demo_: body, body_2, header and feature_1 to feature_6.
        /// Body and Body2 follow the bare-first pattern, where the first form has no _1, while the
        /// feature keys number from 1.
        /// </summary>
        public const string UiEndDemoBody = "ui_end_demo_body";
        public const string UiEndDemoBody2 = "ui_end_demo_body_2";
        public const string UiEndDemoFeature1 = "ui_end_demo_feature_1";
        public const string UiEndDemoFeature2 = "ui_end_demo_feature_2";
        public const string UiEndDemoFeature3 = "ui_end_demo_feature_3";
        public const string UiEndDemoFeature4 = "ui_end_demo_feature_4";
        public const string UiEndDemoFeature5 = "ui_end_demo_feature_5";
        public const string UiEndDemoFeature6 = "ui_end_demo_feature_6";
        public const string UiEndDemoHeader = "ui_end_demo_header";
        public const string UiEnergyCons = "ui_energy_cons";
        public const string UiEquip = "ui_equip";
        public const string UiEquipment = "ui_equipment";
        public const string UiExorcismWndWithBdy = "ui_exorcism_wnd_with_bdy";
        public const string UiExorcismWndWithoutBdy = "ui_exorcism_wnd_without_bdy";
        public const string UiExtract = "ui_extract";
        public const string UiExtractItemDesc = "ui_extract_item_desc";
        public const string UiExtractItemHeader = "ui_extract_item_header";
        public const string UiFenceEmpty = "ui_fence_empty";
        public const string UiFertilize = "ui_fertilize";
        public const string UiFertilizing = "ui_fertilizing";
        public const string UiFightBarricadesUnavailable = "ui_fight_barricades_unavailable";
        public const string UiFightConstructionUnavailable = "ui_fight_construction_unavailable";
        public const string UiFightTowersUnavailable = "ui_fight_towers_unavailable";
        public const string UiFishesInReservoir = "ui_fishes_in_reservoir";
        public const string UiFolioIsEmpty = "ui_folio_is_empty";
        public const string UiFpsLimit = "ui_fps_limit";
        public const string UiFpsLock = "ui_fps_lock";
        public const string UiFpsUnlimited = "ui_fps_unlimited";
        public const string UiFuelHelper = "ui_fuel_helper";
        public const string UiFullscreen = "ui_fullscreen";
        public const string UiGameBtn = "ui_game_btn";
        /// <summary>
        /// "ui_graphics_high", "ui_graphics_low", "ui_graphics_lowest" and "ui_graphics_medium" sit
        /// in ordinal order, not in the order high, medium, low, lowest. "ui_graphics_low" is a
        /// prefix of "ui_graphics_lowest", so StartsWith cannot tell those two apart.
        /// </summary>
        public const string UiGraphicsHigh = "ui_graphics_high";
        public const string UiGraphicsLow = "ui_graphics_low";
        public const string UiGraphicsLowest = "ui_graphics_lowest";
        public const string UiGraphicsMedium = "ui_graphics_medium";
        public const string UiGraphicsQuality = "ui_graphics_quality";
        /// <summary>
        /// "ui_grave" is a prefix of "ui_grave_corpse_text", "ui_grave_corpse_widget_header",
        /// "ui_grave_decor" and "ui_grave_decor_2", and "ui_grave_decor" of "ui_grave_decor_2";
        /// equality is needed to pick out any one of these five.
        /// </summary>
        public const string UiGrave = "ui_grave";
        public const string UiGraveCorpseText = "ui_grave_corpse_text";
        public const string UiGraveCorpseWidgetHeader = "ui_grave_corpse_widget_header";
        public const string UiGraveDecor = "ui_grave_decor";
        public const string UiGraveDecor2 = "ui_grave_decor_2";
        public const string UiHeaderHotBar = "ui_header_hot_bar";
        public const string UiHintClimb = "ui_hint_climb";
        public const string UiHintEnter = "ui_hint_enter";
        public const string UiHintExit = "ui_hint_exit";
        public const string UiHintExtentionFor = "ui_hint_extention_for";
        public const string UiHintGrave = "ui_hint_grave";
        public const string UiHotbarSelectionTip = "ui_hotbar_selection_tip";
        public const string UiIngridients = "ui_ingridients";
        public const string UiInsert = "ui_insert";
        public const string UiInspBtnBuy = "ui_insp_btn_buy";
        public const string UiLangNameLoc = "ui_lang_name_loc";
        public const string UiLoadSaveBtn = "ui_load_save_btn";
        public const string UiLoading = "ui_loading";
        public const string UiMastery = "ui_mastery";
        public const string UiMenuBack = "ui_menu_back";
        public const string UiMenuConfirm = "ui_menu_confirm";
        public const string UiMenuCredits = "ui_menu_credits";
        public const string UiMenuExit = "ui_menu_exit";
        public const string UiMenuOptions = "ui_menu_options";
        public const string UiMenuPlay = "ui_menu_play";
        public const string UiMonumentD = "ui_monument_d";
        public const string UiMonumentD2 = "ui_monument_d_2";
        public const string UiMultiinventory = "ui_multiinventory";
        public const string UiMumblingMode = "ui_mumbling_mode";
        public const string UiName = "ui_name";
        public const string UiNewGame = "ui_new_game";
        public const string UiNewTechUnlocked = "ui_new_tech_unlocked";
        public const string UiNoBody = "ui_no_body";
        public const string UiNoBuffs = "ui_no_buffs";
        public const string UiNoBuildings = "ui_no_buildings";
        public const string UiNoPerks = "ui_no_perks";
        public const string UiNoQueue = "ui_no_queue";
        public const string UiNoRewards = "ui_no_rewards";
        public const string UiNotEnoughParishioners = "ui_not_enough_parishioners";
        /// <summary>
        /// The ui_notification_ keys split into new_body, quest_finished, quest_start and three
        /// tech_ forms: added, disponible and revealed. StartsWith("ui_notification_tech_") selects
        /// those three.
        /// </summary>
        public const string UiNotificationNewBody = "ui_notification_new_body";
        public const string UiNotificationQuestFinished = "ui_notification_quest_finished";
        public const string UiNotificationQuestStart = "ui_notification_quest_start";
        public const string UiNotificationTechAdded = "ui_notification_tech_added";
        public const string UiNotificationTechDisponible = "ui_notification_tech_disponible";
        public const string UiNotificationTechRevealed = "ui_notification_tech_revealed";
        public const string UiOff = "ui_off";
        public const string UiOn = "ui_on";
        public const string UiOpen = "ui_open";
        public const string UiOperationFailedDesc = "ui_operation_failed_desc";
        public const string UiOperationFailedHeader = "ui_operation_failed_header";
        public const string UiOrderHeaderTooltip = "ui_order_header_tooltip";
        public const string UiOrderPossibleDays = "ui_order_possible_days";
        public const string UiOrders = "ui_orders";
        public const string UiOrgans = "ui_organs";
        public const string UiOther = "ui_other";
        public const string UiPauseMenuExitMainMenu = "ui_pause_menu_exit_main_menu";
        public const string UiPerk = "ui_perk";
        public const string UiPerks = "ui_perks";
        public const string UiPinHotBar = "ui_pin_hot_bar";
        public const string UiPlace = "ui_place";
        public const string UiPlant = "ui_plant";
        public const string UiPlayer = "ui_player";
        public const string UiPorterStationLabel = "ui_porter_station_label";
        public const string UiPorterStationNoItems = "ui_porter_station_no_items";
        /// <summary>
        /// "ui_pray_result_faith" is a prefix of "ui_pray_result_faith_bonus", and
        /// "ui_pray_result_money" of "ui_pray_result_money_bonus". UiPrayTooltipReq and
        /// UiPrayTooltipRew abbreviate their last word in the value as well, "req" and "rew".
        /// </summary>
        public const string UiPrayBonus = "ui_pray_bonus";
        public const string UiPrayFailText = "ui_pray_fail_text";
        public const string UiPrayResultFaith = "ui_pray_result_faith";
        public const string UiPrayResultFaithBonus = "ui_pray_result_faith_bonus";
        public const string UiPrayResultHeader = "ui_pray_result_header";
        public const string UiPrayResultMoney = "ui_pray_result_money";
        public const string UiPrayResultMoneyBonus = "ui_pray_result_money_bonus";
        public const string UiPrayResultVisitors = "ui_pray_result_visitors";
        public const string UiPrayStart = "ui_pray_start";
        public const string UiPraySuccessText = "ui_pray_success_text";
        public const string UiPrayTooltipReq = "ui_pray_tooltip_req";
        public const string UiPrayTooltipRew = "ui_pray_tooltip_rew";
        public const string UiPrayVisitors = "ui_pray_visitors";
        public const string UiPreOrderBonusCostume = "ui_pre_order_bonus_costume";
        public const string UiPreOrderBonusSauna = "ui_pre_order_bonus_sauna";
        public const string UiPrepare = "ui_prepare";
        public const string UiPreviousPerkLocked = "ui_previous_perk_locked";
        public const string UiProductInfo = "ui_product_info";
        public const string UiPutBody = "ui_put_body";
        public const string UiQuestInfoReq = "ui_quest_info_req";
        public const string UiReadyToResurrect = "ui_ready_to_resurrect";
        public const string UiReceivedInspirations = "ui_received_inspirations";
        public const string UiRepair = "ui_repair";
        public const string UiResurrectionInsufficientCollar = "ui_resurrection_insufficient_collar";
        public const string UiResurrectionNoCollar = "ui_resurrection_no_collar";
        public const string UiResurrectionNoLimit = "ui_resurrection_no_limit";
        public const string UiResurrectionNoLiquid = "ui_resurrection_no_liquid";
        public const string UiResurrectionNoOrgans = "ui_resurrection_no_organs";
        public const string UiResurrectionWndRqrmBdy = "ui_resurrection_wnd_rqrm_bdy";
        public const string UiResurrectionWndRqrmZmb = "ui_resurrection_wnd_rqrm_zmb";
        public const string UiResurrectionWndWithBdy = "ui_resurrection_wnd_with_bdy";
        public const string UiResurrectionWndWithoutBdy = "ui_resurrection_wnd_without_bdy";
        public const string UiReward = "ui_reward";
        public const string UiRewards = "ui_rewards";
        public const string UiRotate = "ui_rotate";
        /// <summary>
        /// "ui_save" is a prefix of every key from here to "ui_saves_menu", including that one,
        /// since "ui_saves" begins with it. DeleteSlot ("delete_slot") and UiSaveSlotDelete
        /// ("ui_save_slot_delete") are separate keys.
        /// </summary>
        public const string UiSave = "ui_save";
        public const string UiSaveDate = "ui_save_date";
        public const string UiSaveImport = "ui_save_import";
        public const string UiSaveRemoveHeader = "ui_save_remove_header";
        public const string UiSaveRemoveInfo = "ui_save_remove_info";
        public const string UiSaveSlotDelete = "ui_save_slot_delete";
        public const string UiSaveTip = "ui_save_tip";
        public const string UiSavesMenu = "ui_saves_menu";
        /// <summary>
        /// Eight keys share ui_sermon_tooltip_: base_reward, buff, item, need_start, need_success,
        /// per, sec and success_reward. "ui_sermon_tooltip_need_" selects the two need keys
        /// together.
        /// </summary>
        public const string UiSermonTooltipBaseReward = "ui_sermon_tooltip_base_reward";
        public const string UiSermonTooltipBuff = "ui_sermon_tooltip_buff";
        public const string UiSermonTooltipItem = "ui_sermon_tooltip_item";
        public const string UiSermonTooltipNeedStart = "ui_sermon_tooltip_need_start";
        public const string UiSermonTooltipNeedSuccess = "ui_sermon_tooltip_need_success";
        public const string UiSermonTooltipPer = "ui_sermon_tooltip_per";
        public const string UiSermonTooltipSec = "ui_sermon_tooltip_sec";
        public const string UiSermonTooltipSuccessReward = "ui_sermon_tooltip_success_reward";
        /// <summary>
        /// UiSettingCursorMode and UiSettingSwitchVoices use ui_setting_ without the s, while the
        /// other settings keys use ui_settings_. StartsWith("ui_settings_") misses the two singular
        /// keys, while StartsWith("ui_setting") covers all ten.
        /// </summary>
        public const string UiSettingCursorMode = "ui_setting_cursor_mode";
        public const string UiSettingSwitchVoices = "ui_setting_switch_voices";
        public const string UiSettingsHeader = "ui_settings_header";
        public const string UiSettingsLanguage = "ui_settings_language";
        public const string UiSettingsMaster = "ui_settings_master";
        public const string UiSettingsMusic = "ui_settings_music";
        public const string UiSettingsScreenMode = "ui_settings_screen_mode";
        public const string UiSettingsScreenSize = "ui_settings_screen_size";
        public const string UiSettingsSfx = "ui_settings_sfx";
        public const string UiSettingsSpeech = "ui_settings_speech";
        public const string UiSkip = "ui_skip";
        /// <summary>
        /// "ui_skulls" is a prefix of "ui_skulls_red" and "ui_skulls_white", so equality separates
        /// the plain key from the two coloured ones.
        /// </summary>
        public const string UiSkulls = "ui_skulls";
        public const string UiSkullsRed = "ui_skulls_red";
        public const string UiSkullsWhite = "ui_skulls_white";
        public const string UiSquads = "ui_squads";
        public const string UiStorage = "ui_storage";
        public const string UiSubmitBait = "ui_submit_bait";
        public const string UiSuccessChance = "ui_success_chance";
        public const string UiSureQuestion = "ui_sure_question";
        public const string UiSurveyComplete = "ui_survey_complete";
        public const string UiSurveyCompleteRunes = "ui_survey_complete_runes";
        public const string UiSurveyRequirements = "ui_survey_requirements";
        public const string UiTalent = "ui_talent";
        public const string UiTombstoneEmpty = "ui_tombstone_empty";
        public const string UiTraders = "ui_traders";
        public const string UiTutorialsButton = "ui_tutorials_button";
        public const string UiUpdate = "ui_update";
        public const string UiUse = "ui_use";
        public const string UiVendorOrderRewardTooltip = "ui_vendor_order_reward_tooltip";
        public const string UiVendorOrderUrgentTooltip = "ui_vendor_order_urgent_tooltip";
        public const string UiVendorTier1 = "ui_vendor_tier_1";
        public const string UiVendorTier2 = "ui_vendor_tier_2";
        public const string UiVendorTier3 = "ui_vendor_tier_3";
        public const string UiVer = "ui_ver";
        public const string UiVoiceoverMode = "ui_voiceover_mode";
        public const string UiVsync = "ui_vsync";
        public const string UiWindowed = "ui_windowed";
        public const string UiWorkbenchExtention = "ui_workbench_extention";
        public const string UiYoureDead = "ui_youre_dead";
        public const string UiZombieWndwChar = "ui_zombie_wndw_char";
        public const string UiZombieWndwPerks = "ui_zombie_wndw_perks";
        /// <summary>
        /// The wz_ keys sort ordinally, so "wz_493_dev_playground_test" comes first because digits
        /// precede letters. Several are prefixes of others: "wz_resurrection" of
        /// "wz_resurrection_area", "wz_warehouse" of "wz_warehouse_cellar", "wz_forest" of
        /// "wz_forest_post", and "wz_town" of "wz_town_guard_barracks". "wz_inquisition_tower" and
        /// "wz_inquisitions_base" both start with "wz_inquisition".
        /// </summary>
        public const string Wz493DevPlaygroundTest = "wz_493_dev_playground_test";
        public const string WzAlchemyLab = "wz_alchemy_lab";
        public const string WzAstrologerTower = "wz_astrologer_tower";
        public const string WzBanditsCamp = "wz_bandits_camp";
        public const string WzBasementWriting = "wz_basement_writing";
        public const string WzCanaliseum = "wz_canaliseum";
        public const string WzCarrier = "wz_carrier";
        public const string WzChurch = "wz_church";
        public const string WzConveyor = "wz_conveyor";
        public const string WzCrossroads = "wz_crossroads";
        public const string WzForest = "wz_forest";
        public const string WzForestPost = "wz_forest_post";
        public const string WzGarden = "wz_garden";
        public const string WzGraveyard = "wz_graveyard";
        public const string WzHangmanHouse = "wz_hangman_house";
        public const string WzHeartSwamp = "wz_heart_swamp";
        public const string WzHermsStore = "wz_herms_store";
        public const string WzHome = "wz_home";
        public const string WzInquisitionTower = "wz_inquisition_tower";
        public const string WzInquisitionsBase = "wz_inquisitions_base";
        public const string WzIntroScoutBuilding = "wz_intro_scout_building";
        public const string WzMailboxArea = "wz_mailbox_area";
        public const string WzMainPier = "wz_main_pier";
        public const string WzMine = "wz_mine";
        public const string WzMorgue = "wz_morgue";
        public const string WzPalace = "wz_palace";
        public const string WzPlagueDoctorLab = "wz_plague_doctor_lab";
        public const string WzPortArea = "wz_port_area";
        public const string WzPortTavern = "wz_port_tavern";
        public const string WzPrison = "wz_prison";
        public const string WzResurrection = "wz_resurrection";
        public const string WzResurrectionArea = "wz_resurrection_area";
        public const string WzRoyalFoundry = "wz_royal_foundry";
        public const string WzSandClayZone = "wz_sand_clay_zone";
        public const string WzSawmill = "wz_sawmill";
        public const string WzSewers = "wz_sewers";
        public const string WzSluiceArea = "wz_sluice_area";
        public const string WzSquare = "wz_square";
        public const string WzStiltHouses = "wz_stilt_houses";
        public const string WzSwamp = "wz_swamp";
        public const string WzTavern = "wz_tavern";
        public const string WzTown = "wz_town";
        public const string WzTownGuardBarracks = "wz_town_guard_barracks";
        public const string WzTwinsHome = "wz_twins_home";
        public const string WzVillage = "wz_village";
        public const string WzVineyard = "wz_vineyard";
        public const string WzWarehouse = "wz_warehouse";
        public const string WzWarehouseCellar = "wz_warehouse_cellar";
        public const string WzWell = "wz_well";
        public const string WzWinery = "wz_winery";
        public const string WzWorkshopConveyor = "wz_workshop_conveyor";
        public const string WzYard = "wz_yard";
    }

    /// <summary>
    /// Three values with the tech_ prefix and a colour word. Some Techs values also start with
    /// tech_, such as "tech_assemblybench_1" and "tech_lenses", so StartsWith("tech_") alone does
    /// not separate tech points from techs; no Techs value equals any of these three.
    /// </summary>
    public static class TechPoints
    {
        public const string Blue = "tech_blue";
        public const string Green = "tech_green";
        public const string Red = "tech_red";
    }

    /// <summary>
    /// Tech identifiers. Some values equal Items values (dynamite, jewelry, lacquer, quest_paint,
    /// reinforced_beam, reinforced_plank, resurrection_liquid, grave_top_wd_0, wooden_joint), and
    /// some equal workstation values (circular_saw, firewood_shed_2, paper_press, tool_rack), so
    /// the string alone cannot tell a tech from an item or a workstation.
    /// </summary>
    public static class Techs
    {
        public const string AlchemyBattlePotions1 = "alchemy_battle_potions_1";
        public const string AlchemyBattlePotions2 = "alchemy_battle_potions_2";
        public const string AlchemyBattlePotions3 = "alchemy_battle_potions_3";
        public const string AlchemyDistillation = "alchemy_distillation";
        public const string AlchemyHardener = "alchemy_hardener";
        public const string AlchemyItemStar1 = "alchemy_item_star_1";
        public const string AlchemyLab2 = "alchemy_lab_2";
        public const string AlchemyMix2PlaceP = "alchemy_mix_2_place_p";
        public const string AlchemyOrgans1 = "alchemy_organs_1";
        public const string AlchemyStart = "alchemy_start";
        public const string Autopsy1 = "autopsy_1";
        public const string AutopsyGutsBrainHeart = "autopsy_guts_brain_heart";
        public const string AutopsyResurection = "autopsy_resurection";
        public const string AutopsySkinBones = "autopsy_skin_bones";
        public const string AutopsySkullTeeth = "autopsy_skull_teeth";
        public const string AutopsySoft = "autopsy_soft";
        public const string AutopsyUpgrades2 = "autopsy_upgrades_2";
        public const string Barricades1 = "barricades_1";
        public const string Barricades2 = "barricades_2";
        public const string Barricades3 = "barricades_3";
        public const string BodyPlaces1 = "body_places_1";
        public const string BodyPlaces2 = "body_places_2";
        public const string BreadAndPie = "bread_and_pie";
        public const string BrickMaking = "brick_making";
        public const string BronzeDetails = "bronze_details";
        public const string BronzeEdges = "bronze_edges";
        public const string BronzeHeads = "bronze_heads";
        public const string BronzeIngotScrap = "bronze_ingot_scrap";
        public const string BronzeIngots = "bronze_ingots";
        public const string BronzeInstruments = "bronze_instruments";
        public const string BronzePolishing = "bronze_polishing";
        public const string BronzeWeapons = "bronze_weapons";
        public const string BronzeWorks = "bronze_works";
        public const string Candles1 = "candles_1";
        public const string Candles2 = "candles_2";
        public const string Candles3 = "candles_3";
        public const string CeramicFiring = "ceramic_firing";
        public const string Chooping = "chooping";
        public const string ChurchMusicChore = "church_music_chore";
        public const string ChurchMusicOrgan = "church_music_organ";
        public const string ChurchPassiveBuidlings1 = "church_passive_buidlings_1";
        public const string ChurchPassiveBuidlings2 = "church_passive_buidlings_2";
        public const string ChurchPassiveBuidlings3 = "church_passive_buidlings_3";
        public const string ChurchUpgrade1Bench1 = "church_upgrade_1_bench_1";
        public const string ChurchUpgrade2 = "church_upgrade_2";
        public const string ChurchUpgrade3 = "church_upgrade_3";
        public const string CircularSaw = "circular_saw";
        public const string CookingBeet = "cooking_beet";
        public const string CookingCabbage = "cooking_cabbage";
        public const string CookingCarrot = "cooking_carrot";
        public const string CookingChocolate = "cooking_chocolate";
        /// <summary>
        /// Cooking techs start with cooking_. Three of them, "cooking_fish_myst",
        /// "cooking_fish_river" and "cooking_fish_sea", end with the same words as
        /// Items.FilletFishMyst, FilletFishRiver and FilletFishSea ("fillet_fish_river"); the four
        /// cooking_fish_leg_ values end in a single fish word instead.
        /// </summary>
        public const string CookingFire = "cooking_fire";
        public const string CookingFishLegCarp = "cooking_fish_leg_carp";
        public const string CookingFishLegCatfish = "cooking_fish_leg_catfish";
        public const string CookingFishLegKraken = "cooking_fish_leg_kraken";
        public const string CookingFishLegSalmon = "cooking_fish_leg_salmon";
        public const string CookingFishMyst = "cooking_fish_myst";
        public const string CookingFishRiver = "cooking_fish_river";
        public const string CookingFishSea = "cooking_fish_sea";
        public const string CookingMeat = "cooking_meat";
        public const string CookingMeatMinced = "cooking_meat_minced";
        public const string CookingOnion = "cooking_onion";
        public const string CookingPastries = "cooking_pastries";
        public const string CookingPumpkin = "cooking_pumpkin";
        public const string CookingSoldier = "cooking_soldier";
        public const string CookingVegetables = "cooking_vegetables";
        public const string CookingWild = "cooking_wild";
        public const string Dynamite = "dynamite";
        public const string EmbalmingBasic = "embalming_basic";
        public const string EmbalmingMaster = "embalming_master";
        /// <summary>
        /// These techs spell "fertilizer_1" to "fertilizer_4". The Perks class uses fertilize_
        /// without r in its add_cells, farming, peat and start_bonus values but fertilizer_ in its
        /// two slot values, so Contains("fertilizer") misses most of those perks while
        /// Contains("fertilize") finds them all.
        /// </summary>
        public const string Fertilizer1 = "fertilizer_1";
        public const string Fertilizer2 = "fertilizer_2";
        public const string Fertilizer3 = "fertilizer_3";
        public const string Fertilizer4 = "fertilizer_4";
        public const string FirewoodShed2 = "firewood_shed_2";
        public const string Fishing1 = "fishing_1";
        public const string Fishing2 = "fishing_2";
        public const string Fishing3 = "fishing_3";
        public const string Fishing4 = "fishing_4";
        public const string GardenBed = "garden_bed";
        public const string GardenBeer = "garden_beer";
        public const string GardenHoney = "garden_honey";
        public const string GardenImprove1 = "garden_improve_1";
        public const string GardenImprove2 = "garden_improve_2";
        public const string GardenMead = "garden_mead";
        public const string GardenSider = "garden_sider";
        public const string GardenVineyard = "garden_vineyard";
        public const string GardenWine = "garden_wine";
        public const string GlassBlowing = "glass_blowing";
        public const string GlassBlowing2 = "glass_blowing_2";
        public const string GradenTrees = "graden_trees";
        /// <summary>
        /// The grave_buildings_ values cross marble, stone and wood with tiers 1 and 2, six in all.
        /// GraveTopWd0 just below holds "grave_top_wd_0", the same string as Items.GraveTopWd0.
        /// </summary>
        public const string GraveBuildingsMarble1 = "grave_buildings_marble_1";
        public const string GraveBuildingsMarble2 = "grave_buildings_marble_2";
        public const string GraveBuildingsStone1 = "grave_buildings_stone_1";
        public const string GraveBuildingsStone2 = "grave_buildings_stone_2";
        public const string GraveBuildingsWood1 = "grave_buildings_wood_1";
        public const string GraveBuildingsWood2 = "grave_buildings_wood_2";
        public const string GraveTopWd0 = "grave_top_wd_0";
        public const string GraveyardImprovement1 = "graveyard_improvement_1";
        public const string GraveyardImprovement2 = "graveyard_improvement_2";
        public const string Incense1 = "incense_1";
        public const string Incense2 = "incense_2";
        public const string IronArmor = "iron_armor";
        public const string IronDetails = "iron_details";
        public const string IronIngots = "iron_ingots";
        public const string IronInstruments1 = "iron_instruments_1";
        public const string IronInstruments2 = "iron_instruments_2";
        public const string IronProducts = "iron_products";
        public const string IronWeapons = "iron_weapons";
        public const string Jewelry = "jewelry";
        public const string KitchenOven2 = "kitchen_oven_2";
        public const string KitchenTable2 = "kitchen_table_2";
        public const string Lacquer = "lacquer";
        /// <summary>
        /// Each lock_npc_ value contains an Npcs value: "lock_npc_astrologer_30" holds
        /// "npc_astrologer" from index 5, after the five characters "lock_", then an underscore and
        /// a number. Several characters have more than one such value, differing only in that final
        /// number, so the whole string must be compared.
        /// </summary>
        public const string LockNpcAstrologer30 = "lock_npc_astrologer_30";
        public const string LockNpcAstrologer40 = "lock_npc_astrologer_40";
        public const string LockNpcHeadOfTheGuards20 = "lock_npc_head_of_the_guards_20";
        public const string LockNpcNun25 = "lock_npc_nun_25";
        public const string LockNpcNun30 = "lock_npc_nun_30";
        public const string LockNpcNun50 = "lock_npc_nun_50";
        public const string LockNpcPlagueDoctor10 = "lock_npc_plague_doctor_10";
        public const string LockNpcWorkshopForeman40 = "lock_npc_workshop_foreman_40";
        public const string LockNpcWorkshopForeman50 = "lock_npc_workshop_foreman_50";
        public const string LockNpcWorkshopForeman70 = "lock_npc_workshop_foreman_70";
        public const string MarbleCarving = "marble_carving";
        public const string MasterArmor = "master_armor";
        public const string MillstoneAndFlour = "millstone_and_flour";
        /// <summary>
        /// The modules_ techs group into columbarium 1 to 2, decor 1 to 2, grave 1 to 4 and mixed 1
        /// to 3; every tier starts at 1, with no bare form.
        /// </summary>
        public const string ModulesColumbarium1 = "modules_columbarium_1";
        public const string ModulesColumbarium2 = "modules_columbarium_2";
        public const string ModulesDecor1 = "modules_decor_1";
        public const string ModulesDecor2 = "modules_decor_2";
        public const string ModulesGrave1 = "modules_grave_1";
        public const string ModulesGrave2 = "modules_grave_2";
        public const string ModulesGrave3 = "modules_grave_3";
        public const string ModulesGrave4 = "modules_grave_4";
        public const string ModulesMixed1 = "modules_mixed_1";
        public const string ModulesMixed2 = "modules_mixed_2";
        public const string ModulesMixed3 = "modules_mixed_3";
        public const string Newspaper = "newspaper";
        public const string OiledWood = "oiled_wood";
        public const string PaperPress = "paper_press";
        public const string PolishedMarble = "polished_marble";
        public const string PolishedStone = "polished_stone";
        public const string PotteryBasic = "pottery_basic";
        public const string QuestPaint = "quest_paint";
        public const string ReinforcedBeam = "reinforced_beam";
        public const string ReinforcedPlank = "reinforced_plank";
        public const string ResurrectionAdvanced = "resurrection_advanced";
        public const string ResurrectionLiquid = "resurrection_liquid";
        public const string ResurrectionMaster = "resurrection_master";
        public const string SermonsMoneyFaith = "sermons_money_faith";
        public const string SermonsWarTrade = "sermons_war_trade";
        public const string SermonsWritingBasic = "sermons_writing_basic";
        public const string SleepingBed2 = "sleeping_bed_2";
        public const string SteelArmor = "steel_armor";
        public const string SteelCasting = "steel_casting";
        public const string SteelProducts = "steel_products";
        public const string SteelWeapons = "steel_weapons";
        public const string StoneBasic = "stone_basic";
        public const string StoneCarving = "stone_carving";
        /// <summary>
        /// Values from here to tech_zombie_mechanisms start with tech_. Several are tech_ put
        /// before an existing id: "tech_iron_anvil" before Yard.IronAnvil, "tech_jeweler_table"
        /// before Writing.JewelerTable, "tech_box_appliances_1" before Items.BoxAppliances1.
        /// Stripping the five-character prefix gives those ids back, but not for every value:
        /// "tech_lenses" leaves "lenses", which is Items.Lences, while "tech_bioreactor" leaves
        /// "bioreactor", which no constant holds.
        /// </summary>
        public const string TechAssemblybench1 = "tech_assemblybench_1";
        public const string TechBioreactor = "tech_bioreactor";
        public const string TechBoxAppliances1 = "tech_box_appliances_1";
        public const string TechBoxAppliances2 = "tech_box_appliances_2";
        public const string TechBuildingKit1 = "tech_building_kit_1";
        public const string TechBuildingKit2 = "tech_building_kit_2";
        public const string TechCarvedWood = "tech_carved_wood";
        public const string TechClothes1 = "tech_clothes_1";
        public const string TechClothes2 = "tech_clothes_2";
        public const string TechConvBoxEmpty = "tech_conv_box_empty";
        public const string TechConveyorAssemblybenchHammer = "tech_conveyor_assemblybench_hammer";
        public const string TechConveyorAssemblybenchT2 = "tech_conveyor_assemblybench_t2";
        public const string TechConveyorAssemblybenchT3 = "tech_conveyor_assemblybench_t3";
        public const string TechConveyorAssemblybenchWheel = "tech_conveyor_assemblybench_wheel";
        public const string TechConveyorFurnaceBellows = "tech_conveyor_furnace_bellows";
        public const string TechConveyorFurnaceT2 = "tech_conveyor_furnace_t2";
        public const string TechConveyors = "tech_conveyors";
        public const string TechCustomization = "tech_customization";
        public const string TechFabricFlax = "tech_fabric_flax";
        public const string TechFlourSupplies = "tech_flour_supplies";
        public const string TechFurnaceBellows = "tech_furnace_bellows";
        public const string TechFurnitureKit1 = "tech_furniture_kit_1";
        public const string TechFurnitureKit2 = "tech_furniture_kit_2";
        public const string TechHouseRepair = "tech_house_repair";
        public const string TechIronAnvil = "tech_iron_anvil";
        public const string TechJewelerTable = "tech_jeweler_table";
        public const string TechKitchenSupplies = "tech_kitchen_supplies";
        public const string TechLenses = "tech_lenses";
        public const string TechMarbleConcept = "tech_marble_concept";
        public const string TechPreserve2Supplies = "tech_preserve_2_supplies";
        public const string TechPreserveSupplies = "tech_preserve_supplies";
        public const string TechSelfBooks = "tech_self_books";
        public const string TechSelfBooks2 = "tech_self_books_2";
        public const string TechSewing = "tech_sewing";
        public const string TechSmithy1 = "tech_smithy_1";
        public const string TechSmithyHammer = "tech_smithy_hammer";
        public const string TechSteelInstruments1 = "tech_steel_instruments_1";
        public const string TechSteelInstruments2 = "tech_steel_instruments_2";
        public const string TechSteelWorks = "tech_steel_works";
        public const string TechStorytelling = "tech_storytelling";
        public const string TechThreadFlax = "tech_thread_flax";
        public const string TechTownBuilding1 = "tech_town_building_1";
        public const string TechTownBuilding2 = "tech_town_building_2";
        public const string TechTownBuilding3 = "tech_town_building_3";
        public const string TechTownBuildingBig1 = "tech_town_building_big_1";
        public const string TechTownBuildingBig2 = "tech_town_building_big_2";
        public const string TechVegetablesSupply = "tech_vegetables_supply";
        public const string TechVinePress = "tech_vine_press";
        public const string TechVineyardImprovement = "tech_vineyard_improvement";
        public const string TechWaysOfStone = "tech_ways_of_stone";
        public const string TechWoodenKit2 = "tech_wooden_kit_2";
        /// <summary>
        /// The tech_zombie_ values sit under the tech_ prefix, while the zombie_ techs at the end
        /// of this class do not, so StartsWith("zombie_") finds zombie_gardening to zombie_zavhoz
        /// but none of these four.
        /// </summary>
        public const string TechZombieCarousel = "tech_zombie_carousel";
        public const string TechZombieDelivery = "tech_zombie_delivery";
        public const string TechZombieDigging = "tech_zombie_digging";
        public const string TechZombieMechanisms = "tech_zombie_mechanisms";
        /// <summary>
        /// "tool_rack" equals Workstations.Yard.ToolRack's value; "tool_rack_2" differs from the
        /// yard's "tool_rack_fine", so the two second forms share only the prefix tool_rack.
        /// </summary>
        public const string ToolRack = "tool_rack";
        public const string ToolRack2 = "tool_rack_2";
        public const string Towers1 = "towers_1";
        public const string Towers2 = "towers_2";
        public const string Towers3 = "towers_3";
        public const string WoodBasic = "wood_basic";
        public const string WoodenJoint = "wooden_joint";
        public const string WorkWithWood1 = "work_with_wood_1";
        public const string WorkWithWood2 = "work_with_wood_2";
        public const string WritingBooks1 = "writing_books_1";
        public const string WritingBooks2 = "writing_books_2";
        public const string WritingItems = "writing_items";
        public const string WritingTools1 = "writing_tools_1";
        public const string WritingTools2 = "writing_tools_2";
        /// <summary>
        /// "zombie_wood" and "zombie_wood_2" follow the bare-first pattern, where the first tier
        /// carries no number and the second adds _2.
        /// </summary>
        public const string ZombieGardening = "zombie_gardening";
        public const string ZombieMarble = "zombie_marble";
        public const string ZombieMining = "zombie_mining";
        public const string ZombieStone = "zombie_stone";
        public const string ZombieVineyard = "zombie_vineyard";
        public const string ZombieWood = "zombie_wood";
        public const string ZombieWood2 = "zombie_wood_2";
        public const string ZombieZavhoz = "zombie_zavhoz";
    }

    /// <summary>
    /// Workstation identifiers, one nested class per area. Every nested class except Placed has a
    /// BuildDesks constant with the same C# name, such as Workstations.Morgue and
    /// BuildDesks.Morgue, though nothing in these declarations links them. Some values appear in
    /// more than one area: "firewood_shed_kitchen_1" and "_2" under AlchemyLab, Home and
    /// VineyardBasement, and "formulation_bench" under AlchemyLab and Writing.
    /// </summary>
    public static class Workstations
    {
        public static class AlchemyLab
        {
            /// <summary>
            /// "alchemy_flask_1_shed" puts the digit in the middle rather than at the end.
            /// Texts.UiAlchemyFlask1Shed is "ui_" followed by this same value.
            /// </summary>
            public const string AlchemyFlask1Shed = "alchemy_flask_1_shed";
            /// <summary>
            /// "alchemy_mix" is the bare first form, with "alchemy_mix_2" and "alchemy_mix_3" after
            /// it. Techs.AlchemyMix2PlaceP, "alchemy_mix_2_place_p", starts with "alchemy_mix_2",
            /// so StartsWith on that workstation value also matches the tech.
            /// </summary>
            public const string AlchemyMix = "alchemy_mix";
            public const string AlchemyMix2 = "alchemy_mix_2";
            public const string AlchemyMix3 = "alchemy_mix_3";
            public const string AlchemyWorkbench = "alchemy_workbench";
            public const string DistillationCube = "distillation_cube";
            public const string FirewoodShedKitchen1 = "firewood_shed_kitchen_1";
            public const string FirewoodShedKitchen2 = "firewood_shed_kitchen_2";
            public const string FormulationBench = "formulation_bench";
            /// <summary>
            /// "tool_grind" and "tool_mix" share the tool_ prefix with the Items tool books and
            /// talismans, Techs "tool_rack" and the Sounds tool values, so that prefix does not
            /// mark a category.
            /// </summary>
            public const string ToolGrind = "tool_grind";
            public const string ToolMix = "tool_mix";
        }

        /// <summary>
        /// These two values end in _zombie_crafter. Mine's "mine_ore_coal_crafter" and Sawmill's
        /// "sawmill_wood_crafter" also end in _crafter, so EndsWith("_crafter") reaches across
        /// three nested classes.
        /// </summary>
        public static class ClaySand
        {
            public const string ClayZombieCrafter = "clay_zombie_crafter";
            public const string SandZombieCrafter = "sand_zombie_crafter";
        }

        /// <summary>
        /// Conveyor values split into assemblybench_, furnace_ and kitchen_ groups. Five of them,
        /// "conveyor_furnace_bellows", "conveyor_furnace_hammer", "conveyor_furnace_press",
        /// "conveyor_kitchen_conservat" and "conveyor_kitchen_millstone", are also Sounds values,
        /// so those strings serve as workstation ids and sound ids at once.
        /// </summary>
        public static class Conveyor
        {
            public const string ConveyorAssemblybenchHammer = "conveyor_assemblybench_hammer";
            public const string ConveyorAssemblybenchMachine = "conveyor_assemblybench_machine";
            public const string ConveyorAssemblybenchPress = "conveyor_assemblybench_press";
            public const string ConveyorAssemblybenchT1 = "conveyor_assemblybench_t1";
            public const string ConveyorAssemblybenchT2 = "conveyor_assemblybench_t2";
            public const string ConveyorAssemblybenchT3 = "conveyor_assemblybench_t3";
            public const string ConveyorAssemblybenchTurning = "conveyor_assemblybench_turning";
            public const string ConveyorAssemblybenchWheel = "conveyor_assemblybench_wheel";
            /// <summary>
            /// "conveyor_bioreactor" does not contain Techs.TechBioreactor's value in any form,
            /// unlike the conveyor techs such as "tech_conveyor_furnace_t2", which is "tech_" plus
            /// ConveyorFurnaceT2's value.
            /// </summary>
            public const string ConveyorBioreactor = "conveyor_bioreactor";
            public const string ConveyorFurnaceBellows = "conveyor_furnace_bellows";
            public const string ConveyorFurnaceHammer = "conveyor_furnace_hammer";
            public const string ConveyorFurnacePress = "conveyor_furnace_press";
            public const string ConveyorFurnaceStone = "conveyor_furnace_stone";
            public const string ConveyorFurnaceT1 = "conveyor_furnace_t1";
            public const string ConveyorFurnaceT2 = "conveyor_furnace_t2";
            public const string ConveyorKitchenConservat = "conveyor_kitchen_conservat";
            public const string ConveyorKitchenMillstone = "conveyor_kitchen_millstone";
            public const string ConveyorKitchenStove = "conveyor_kitchen_stove";
            public const string ConveyorKitchenT1 = "conveyor_kitchen_t1";
            public const string ConveyorKitchenT2 = "conveyor_kitchen_t2";
        }

        /// <summary>
        /// Every value here begins with garden_tablet_ followed by one crop word. Vineyard's two
        /// values use the same prefix, so StartsWith("garden_tablet_") reaches into both classes.
        /// </summary>
        public static class Garden
        {
            public const string GardenTabletBeet = "garden_tablet_beet";
            public const string GardenTabletCabbage = "garden_tablet_cabbage";
            public const string GardenTabletCarrot = "garden_tablet_carrot";
            public const string GardenTabletFlax = "garden_tablet_flax";
            public const string GardenTabletOnion = "garden_tablet_onion";
            public const string GardenTabletPumpkin = "garden_tablet_pumpkin";
            public const string GardenTabletWheat = "garden_tablet_wheat";
        }

        public static class Home
        {
            public const string FirewoodShedKitchen1 = "firewood_shed_kitchen_1";
            public const string FirewoodShedKitchen2 = "firewood_shed_kitchen_2";
            public const string Millstone = "millstone";
        }

        public static class Mine
        {
            public const string MineOreCoalCrafter = "mine_ore_coal_crafter";
        }

        /// <summary>
        /// Autopsy tables, crematoria and embalm tables come in tiers 1 and 2, the resurrection
        /// table in tier 1 only. Sounds has "crematorium_start" and "crematorium_finish", which
        /// share the crematorium_ prefix but do not equal either value here.
        /// </summary>
        public static class Morgue
        {
            public const string AutopsyTable1 = "autopsy_table_1";
            public const string AutopsyTable2 = "autopsy_table_2";
            public const string Crematorium1 = "crematorium_1";
            public const string Crematorium2 = "crematorium_2";
            public const string EmbalmTable1 = "embalm_table_1";
            public const string EmbalmTable2 = "embalm_table_2";
            public const string ResurrectionTable1 = "resurrection_table_1";
        }

        /// <summary>
        /// This group has no BuildDesks constant of the same name. PanicReductionMachine1 to 5 and
        /// the zombie source pairs number from 1, while KitchenOvenT2 and KitchenTableT2 mark their
        /// tier with a t, "kitchen_oven_t2", and their first tier is bare.
        /// </summary>
        public static class Placed
        {
            public const string CompostPile1 = "compost_pile_1";
            public const string CompostPile2 = "compost_pile_2";
            public const string ConveyorWoodworkbench = "conveyor_woodworkbench";
            public const string KitchenOven = "kitchen_oven";
            public const string KitchenOvenT2 = "kitchen_oven_t2";
            public const string KitchenTable = "kitchen_table";
            public const string KitchenTableT2 = "kitchen_table_t2";
            public const string MarbleZombieSource1 = "marble_zombie_source_1";
            public const string MarbleZombieSource2 = "marble_zombie_source_2";
            public const string PanicReductionMachine1 = "panic_reduction_machine_1";
            public const string PanicReductionMachine2 = "panic_reduction_machine_2";
            public const string PanicReductionMachine3 = "panic_reduction_machine_3";
            public const string PanicReductionMachine4 = "panic_reduction_machine_4";
            public const string PanicReductionMachine5 = "panic_reduction_machine_5";
            public const string StoneZombieSource1 = "stone_zombie_source_1";
            public const string StoneZombieSource2 = "stone_zombie_source_2";
        }

        public static class Sawmill
        {
            public const string SawmillWoodCrafter = "sawmill_wood_crafter";
        }

        public static class Vineyard
        {
            public const string GardenTabletGrape = "garden_tablet_grape";
            public const string GardenTabletHop = "garden_tablet_hop";
        }

        public static class VineyardBasement
        {
            public const string BrewingStand = "brewing_stand";
            public const string FermentationBarrel = "fermentation_barrel";
            public const string FirewoodShedKitchen1 = "firewood_shed_kitchen_1";
            public const string FirewoodShedKitchen2 = "firewood_shed_kitchen_2";
            public const string VinePress = "vine_press";
            public const string WineBarrel = "wine_barrel";
        }

        /// <summary>
        /// "paper_press" equals Techs.PaperPress; Sounds has "paper_press_work" and
        /// "paper_press_2_work", which start with it. "newspaper_press" ends with "paper_press", so
        /// EndsWith on PaperPress's value also matches NewspaperPress.
        /// </summary>
        public static class Writing
        {
            public const string FormulationBench = "formulation_bench";
            public const string JewelerTable = "jeweler_table";
            public const string NewspaperPress = "newspaper_press";
            public const string PaperPress = "paper_press";
            public const string WritingDesk1 = "writing_desk_1";
        }

        /// <summary>
        /// Yard values mix bare and numbered forms: "furnace_1" and "furnace_2", "firewood_shed_1"
        /// and "_2", "woodworking_workbench_1" and "_2", but "bucket_anvil", "iron_anvil",
        /// "steel_anvil" and "wooden_anvil" with no number. "circular_saw" equals both
        /// Techs.CircularSaw and Sounds.CircularSaw.
        /// </summary>
        public static class Yard
        {
            public const string BrickKiln1 = "brick_kiln_1";
            public const string BucketAnvil = "bucket_anvil";
            public const string ChoppingSpot = "chopping_spot";
            public const string CircularSaw = "circular_saw";
            public const string FirewoodShed1 = "firewood_shed_1";
            public const string FirewoodShed2 = "firewood_shed_2";
            public const string Furnace1 = "furnace_1";
            public const string Furnace2 = "furnace_2";
            public const string FurnaceBellows1 = "furnace_bellows_1";
            public const string FurnaceCastingTable1 = "furnace_casting_table_1";
            public const string IronAnvil = "iron_anvil";
            public const string MfHammer0 = "mf_hammer_0";
            public const string PotterWheel1 = "potter_wheel_1";
            public const string Sawhorse = "sawhorse";
            public const string SewingTable = "sewing_table";
            public const string SluiceBox = "sluice_box";
            public const string SpinningWheel = "spinning_wheel";
            public const string SteelAnvil = "steel_anvil";
            public const string ToolRack = "tool_rack";
            public const string ToolRackFine = "tool_rack_fine";
            public const string WeavingLoom = "weaving_loom";
            public const string WoodenAnvil = "wooden_anvil";
            public const string WoodworkingWorkbench1 = "woodworking_workbench_1";
            public const string WoodworkingWorkbench2 = "woodworking_workbench_2";
        }
    }

    /// <summary>
    /// Sound identifiers. Some values equal ids in other classes: "circular_saw" (Techs, Yard),
    /// "mirror" (Items.Mirror), and five conveyor_ values shared with Workstations.Conveyor. Many
    /// values share a stem with suffixes such as _start, _loop, _work or _finish; nothing here ties
    /// such a group together, so each member is its own constant.
    /// </summary>
    public static class Sounds
    {
        public const string AbandonedTown = "abandoned_town";
        public const string Agatha = "agatha";
        public const string AlbertCured = "albert_cured";
        public const string AlbertSick = "albert_sick";
        public const string AlchemyMixWork = "alchemy_mix_work";
        public const string AllyArmorFootsteps = "ally_armor_footsteps";
        public const string AllyDeathHuman = "ally_death_human";
        public const string AllyDeathZombie = "ally_death_zombie";
        public const string AmbientDay = "ambient_day";
        public const string AmbientNight = "ambient_night";
        public const string Applause = "applause";
        public const string ArrowHitDoorZombie = "arrow_hit_door_zombie";
        /// <summary>
        /// "astrologer_crashing_into_pole" resembles NpcAnimations.Astrologer.CrashingIntoAPole by
        /// name, but that animation's value is "custom_01", so the sound and the animation share no
        /// text.
        /// </summary>
        public const string AstrologerCrashingIntoPole = "astrologer_crashing_into_pole";
        public const string AutopsyTick = "autopsy_tick";
        public const string BagClose = "bag_close";
        public const string BagOpen = "bag_open";
        public const string BannerPlace = "banner_place";
        public const string BannerTake = "banner_take";
        public const string BarrelHarvest = "barrel_harvest";
        public const string BarricadeDestroy = "barricade_destroy";
        public const string BarricadeDestroy2 = "barricade_destroy_2";
        public const string BarricadeDestroy3 = "barricade_destroy_3";
        public const string BathhouseAmbient = "bathhouse_ambient";
        public const string BathhouseInteraction = "bathhouse_interaction";
        public const string BioreactorLoop = "bioreactor_loop";
        public const string BioreactorStart = "bioreactor_start";
        public const string Bishop = "bishop";
        public const string BlimpGrow = "blimp_grow";
        public const string BlockageCleaned = "blockage_cleaned";
        /// <summary>
        /// "bow_aim_start", "bow_aim_loop" and "bow_aim_shot" share bow_aim_; "bow_hit_zombie"
        /// shares only bow_.
        /// </summary>
        public const string BowAimLoop = "bow_aim_loop";
        public const string BowAimShot = "bow_aim_shot";
        public const string BowAimStart = "bow_aim_start";
        public const string BowHitZombie = "bow_hit_zombie";
        public const string BrokenBell = "broken_bell";
        public const string BrokenPlates = "broken_plates";
        public const string BroomSweep = "broom_sweep";
        public const string Buff = "buff";
        public const string BuildPlace = "build_place";
        public const string BushChop = "bush_chop";
        public const string BushCollect = "bush_collect";
        public const string CampfireCrackling = "campfire_crackling";
        public const string Captain = "captain";
        public const string CarouselZombieStep = "carousel_zombie_step";
        public const string Carpenter1 = "carpenter_1";
        public const string Carpenter2 = "carpenter_2";
        public const string ChestClose = "chest_close";
        public const string ChestOpen = "chest_open";
        public const string ChurchEnableTEMP = "church_enable_TEMP";
        public const string ChurchFontain = "church_fontain";
        public const string CircularSaw = "circular_saw";
        public const string CityGatesClose = "city_gates_close";
        public const string CityGatesOpen = "city_gates_open";
        public const string CoinsSound = "coins_sound";
        public const string CommonIndoor = "common_indoor";
        public const string ConveyorArea = "conveyor_area";
        /// <summary>
        /// The assembly sounds use "conveyor_assembly_", not "conveyor_assemblybench_" as the
        /// workstations do, so "conveyor_assembly_hammer" does not equal
        /// "conveyor_assemblybench_hammer". StartsWith("conveyor_assembly") matches both kinds, but
        /// StartsWith("conveyor_assembly_") matches only these sounds.
        /// </summary>
        public const string ConveyorAssemblyDrill = "conveyor_assembly_drill";
        public const string ConveyorAssemblyHammer = "conveyor_assembly_hammer";
        public const string ConveyorAssemblyLoom = "conveyor_assembly_loom";
        public const string ConveyorAssemblySewing = "conveyor_assembly_sewing";
        public const string ConveyorAssemblyTick = "conveyor_assembly_tick";
        public const string ConveyorAssemblyTurning = "conveyor_assembly_turning";
        public const string ConveyorAssemblyWheel = "conveyor_assembly_wheel";
        public const string ConveyorCell = "conveyor_cell";
        public const string ConveyorFurnaceBellows = "conveyor_furnace_bellows";
        public const string ConveyorFurnaceFire = "conveyor_furnace_fire";
        public const string ConveyorFurnaceGrinder = "conveyor_furnace_grinder";
        public const string ConveyorFurnaceHammer = "conveyor_furnace_hammer";
        public const string ConveyorFurnacePress = "conveyor_furnace_press";
        public const string ConveyorFurnaceWheel = "conveyor_furnace_wheel";
        public const string ConveyorKitchenConservat = "conveyor_kitchen_conservat";
        public const string ConveyorKitchenMillstone = "conveyor_kitchen_millstone";
        public const string CrematoriumFinish = "crematorium_finish";
        public const string CrematoriumStart = "crematorium_start";
        public const string Dig = "dig";
        public const string DonkeyBell = "donkey_bell";
        public const string DonkeyEatingGrass = "donkey_eating_grass";
        public const string DonkeyLips = "donkey_lips";
        public const string Door = "door";
        public const string DryBushChop = "dry_bush_chop";
        public const string DryWood = "dry_wood";
        public const string DynamiteExplosion = "dynamite_explosion";
        public const string EquipTool = "equip_tool";
        public const string Fairy = "fairy";
        public const string FallingLooterFall = "falling_looter_fall";
        public const string FallingLooterSteps = "falling_looter_steps";
        /// <summary>
        /// "fight_lose", "fight_start" and "fight_win" are sound values; Texts holds "fight_lost"
        /// and "fight_won", which are different strings.
        /// </summary>
        public const string FightLose = "fight_lose";
        public const string FightStart = "fight_start";
        public const string FightWin = "fight_win";
        public const string FinalPortalAmbient = "final_portal_ambient";
        public const string FinalPortalGlyph = "final_portal_glyph";
        public const string FinalPortalGo = "final_portal_go";
        public const string FinalPortalStart = "final_portal_start";
        public const string Fisherman = "fisherman";
        /// <summary>
        /// Eleven fishing_ values. "fishing_bite" is a prefix of "fishing_bite_success", and
        /// "fishing_reel_long" and "fishing_reel_short" share fishing_reel_, so equality is needed
        /// to pick out the plain bite.
        /// </summary>
        public const string FishingBite = "fishing_bite";
        public const string FishingBiteSuccess = "fishing_bite_success";
        public const string FishingBlop = "fishing_blop";
        public const string FishingCastSwoosh = "fishing_cast_swoosh";
        public const string FishingFail = "fishing_fail";
        public const string FishingFloundering = "fishing_floundering";
        public const string FishingLineBreak = "fishing_line_break";
        public const string FishingReelLong = "fishing_reel_long";
        public const string FishingReelShort = "fishing_reel_short";
        public const string FishingStart = "fishing_start";
        public const string FishingSuccess = "fishing_success";
        public const string ForemanNailDown = "foreman_nail_down";
        public const string ForemanShakingOffDust = "foreman_shaking_off_dust";
        public const string ForemanWriting = "foreman_writing";
        public const string ForemanWritingAction = "foreman_writing_action";
        public const string ForemanWritingPenDown = "foreman_writing_pen_down";
        /// <summary>
        /// The furnace_, home_oven_ and millstone_ groups each have a _start and a _finish value,
        /// but their third member uses a different word: "furnace_working", "home_oven_loop",
        /// "millstone_work". Potters wheel follows the millstone word with "potters_wheel_work".
        /// </summary>
        public const string FurnaceFinish = "furnace_finish";
        public const string FurnaceStart = "furnace_start";
        public const string FurnaceWorking = "furnace_working";
        public const string Garry = "garry";
        public const string GerrySomersault = "gerry_somersault";
        public const string GetInspiration = "get_inspiration";
        public const string GoddessNature = "goddess_nature";
        /// <summary>
        /// "gui_hover" is a prefix of "gui_hover_light", so StartsWith on it matches both.
        /// </summary>
        public const string GuiClick = "gui_click";
        public const string GuiHover = "gui_hover";
        public const string GuiHoverLight = "gui_hover_light";
        public const string Gunter = "gunter";
        public const string Hans = "hans";
        public const string HarvestFinish = "harvest_finish";
        public const string HarvestTick = "harvest_tick";
        public const string HeadOfGueardsBaldPalm = "head_of_gueards_bald_palm";
        public const string HeadOfVillageCoin = "head_of_village_coin";
        public const string HeadOfVillageRitual = "head_of_village_ritual";
        public const string Heffry = "heffry";
        public const string HerbertHeadGuards = "herbert_head_guards";
        public const string HitDoorZombie = "hit_door_zombie";
        public const string HiveEmpty = "hive_empty";
        public const string HiveFull = "hive_full";
        public const string HomeOvenFinish = "home_oven_finish";
        public const string HomeOvenLoop = "home_oven_loop";
        public const string HomeOvenStart = "home_oven_start";
        public const string Homobonus = "homobonus";
        public const string HoneyCollecting = "honey_collecting";
        public const string IntroPrisonChainFairy = "intro_prison_chain_fairy";
        public const string IntroPrisonChainFinal = "intro_prison_chain_final";
        public const string IntroPrisonChainTry = "intro_prison_chain_try";
        public const string IronAnvilTick = "iron_anvil_tick";
        /// <summary>
        /// "iron_ore_hit", "iron_ore_half_destroyed" and "iron_ore_fully_destroyed" all start with
        /// Items.IronOre's "iron_ore", so StartsWith on that item id matches these three sounds as
        /// well as Items.IronOre2h.
        /// </summary>
        public const string IronOreFullyDestroyed = "iron_ore_fully_destroyed";
        public const string IronOreHalfDestroyed = "iron_ore_half_destroyed";
        public const string IronOreHit = "iron_ore_hit";
        public const string ItemPickup = "item_pickup";
        public const string ItemPut = "item_put";
        public const string ItemUseDrink = "item_use_drink";
        public const string ItemUseFood = "item_use_food";
        public const string ItemUseHerb = "item_use_herb";
        public const string ItemUsePaper = "item_use_paper";
        public const string ItemUseWater = "item_use_water";
        public const string JackWorkshopForeman = "jack_workshop_foreman";
        public const string Januarius = "januarius";
        public const string Jeffry = "jeffry";
        public const string JewelerTableTick = "jeweler_table_tick";
        public const string JewelerTableWork = "jeweler_table_work";
        public const string Jully = "jully";
        public const string KeeperArmorFootsteps = "keeper_armor_footsteps";
        public const string KitchenWorkTick = "kitchen_work_tick";
        public const string KnockX2 = "knock_x2";
        public const string KnockX3 = "knock_x3";
        /// <summary>
        /// "ladder_climb" is a prefix of "ladder_climb_finish" and "ladder_climb_start".
        /// </summary>
        public const string LadderClimb = "ladder_climb";
        public const string LadderClimbFinish = "ladder_climb_finish";
        public const string LadderClimbStart = "ladder_climb_start";
        public const string Larry = "larry";
        public const string LarryChatterteeth = "larry_chatterteeth";
        public const string LarrySteps = "larry_steps";
        public const string LightningStrike = "lightning_strike";
        public const string Linda = "linda";
        public const string LootersLeader = "looters_leader";
        public const string MercLeader = "merc_leader";
        public const string MerchantAdjustingAbbot = "merchant_adjusting_abbot";
        public const string MilestoneActive = "milestone_active";
        public const string MillstoneFinish = "millstone_finish";
        public const string MillstoneStart = "millstone_start";
        public const string MillstoneWork = "millstone_work";
        public const string Mirror = "mirror";
        public const string NewDayBell = "new_day_bell";
        public const string NobelKnight = "nobel_knight";
        /// <summary>
        /// The oh_ values pair _grab with _drop for corpse, wood and zombie; corpse and wood each
        /// add one more drop form, "oh_corpse_grave_drop" and "oh_wood_container_drop".
        /// </summary>
        public const string OhCorpseDrop = "oh_corpse_drop";
        public const string OhCorpseGrab = "oh_corpse_grab";
        public const string OhCorpseGraveDrop = "oh_corpse_grave_drop";
        public const string OhWoodContainerDrop = "oh_wood_container_drop";
        public const string OhWoodDrop = "oh_wood_drop";
        public const string OhWoodGrab = "oh_wood_grab";
        public const string OhZombieDrop = "oh_zombie_drop";
        public const string OhZombieGrab = "oh_zombie_grab";
        /// <summary>
        /// "old_bandit_02_falling_asleep" is a prefix of its _enter, _exit and _loop forms, four
        /// values in all.
        /// </summary>
        public const string OldBandit01PullingSuspenders = "old_bandit_01_pulling_suspenders";
        public const string OldBandit02Dyspnea = "old_bandit_02_dyspnea";
        public const string OldBandit02FallingAsleep = "old_bandit_02_falling_asleep";
        public const string OldBandit02FallingAsleepEnter = "old_bandit_02_falling_asleep_enter";
        public const string OldBandit02FallingAsleepExit = "old_bandit_02_falling_asleep_exit";
        public const string OldBandit02FallingAsleepLoop = "old_bandit_02_falling_asleep_loop";
        public const string OldGod = "old_god";
        public const string PaperPress2Work = "paper_press_2_work";
        public const string PaperPressWork = "paper_press_work";
        public const string PlagueDoctorCough = "plague_doctor_cough";
        public const string PlagueDoctorWiping = "plague_doctor_wiping";
        public const string Planting = "planting";
        public const string PlayerDeath = "player_death";
        public const string PotDestroy = "pot_destroy";
        /// <summary>
        /// These sounds use "potters_wheel_" while Workstations.Yard has "potter_wheel_1", so no
        /// prefix or suffix operation on one yields the other.
        /// </summary>
        public const string PottersWheelFinish = "potters_wheel_finish";
        public const string PottersWheelStart = "potters_wheel_start";
        public const string PottersWheelWork = "potters_wheel_work";
        public const string PrisonAmbient = "prison_ambient";
        /// <summary>
        /// "rain_heavy" and "rain_light" stand apart from "weather_rain_1" to "weather_rain_5";
        /// StartsWith("rain_") finds only the first two, while Contains("rain") finds all seven.
        /// </summary>
        public const string RainHeavy = "rain_heavy";
        public const string RainLight = "rain_light";
        public const string RedEyeAppear = "red_eye_appear";
        public const string RedEyeLaughing = "red_eye_laughing";
        public const string Refugee1 = "refugee_1";
        public const string Refugee2 = "refugee_2";
        public const string ResurrectionBody = "resurrection_body";
        public const string ResurrectionWork = "resurrection_work";
        public const string ResurrectionWorkLoop = "resurrection_work_loop";
        public const string RoyalMailbox = "royal_mailbox";
        public const string SarcophagusBreak = "sarcophagus_break";
        public const string SawhorseWorking = "sawhorse_working";
        public const string Scout1 = "scout_1";
        public const string Scout2 = "scout_2";
        public const string SecondKeeperFacepalm = "second_keeper_facepalm";
        public const string SecretPathOpen = "secret_path_open";
        public const string SermonBook = "sermon_book";
        public const string SermonFail = "sermon_fail";
        public const string SermonSuccess = "sermon_success";
        public const string SewerChannels = "sewer_channels";
        public const string SewingTableRun = "sewing_table_run";
        public const string SluiceBoxTick = "sluice_box_tick";
        public const string SluiceGateClose = "sluice_gate_close";
        public const string Soldier1 = "soldier_1";
        public const string Soldier2 = "soldier_2";
        public const string SpearAttack = "spear_attack";
        public const string SpearHitZombie = "spear_hit_zombie";
        public const string SpinningWheelRun = "spinning_wheel_run";
        public const string SpitterAttack = "spitter_attack";
        public const string SpitterHit = "spitter_hit";
        public const string SplashScreenLogo = "splash_screen_logo";
        public const string StepDirt = "step_dirt";
        public const string StepGrass = "step_grass";
        public const string StepStone = "step_stone";
        public const string StepWood = "step_wood";
        public const string StinkerDeath = "stinker_death";
        public const string SurveyTableWork = "survey_table_work";
        public const string Sven = "sven";
        public const string SwampBubbles = "swamp_bubbles";
        public const string SwampBubblesIntense = "swamp_bubbles_intense";
        public const string SwordAttack = "sword_attack";
        public const string SwordHit = "sword_hit";
        public const string TabClick = "tab_click";
        public const string TavernOwnerWipingGlass = "tavern_owner_wiping_glass";
        public const string TechPointCollect = "tech_point_collect";
        public const string TechPointCollectFailed = "tech_point_collect_failed";
        /// <summary>
        /// ThunderBolt is "thunder_bolt" and Thunderbolt is "thunderbolt": the C# names differ only
        /// in case and the values differ by the underscore. Ordinal order puts "thunder_bolt"
        /// first, since '_' sorts before 'b'.
        /// </summary>
        public const string ThunderBolt = "thunder_bolt";
        public const string Thunderbolt = "thunderbolt";
        /// <summary>
        /// "tool_axe", "tool_hammer", "tool_pickaxe" and "tool_shovel" share tool_ with values in
        /// Items, Techs and Workstations; "equip_tool" and "unequip_tool" end in tool instead.
        /// </summary>
        public const string ToolAxe = "tool_axe";
        public const string ToolHammer = "tool_hammer";
        public const string ToolPickaxe = "tool_pickaxe";
        public const string ToolShovel = "tool_shovel";
        public const string TownRepair = "town_repair";
        public const string Trademaster = "trademaster";
        public const string TrashCollecting = "trash_collecting";
        public const string TrashHarvest = "trash_harvest";
        public const string TreeFall = "tree_fall";
        public const string TreeIdle = "tree_idle";
        public const string TreeWind = "tree_wind";
        public const string TwinScrathingHead1 = "twin_scrathing_head_1";
        public const string TwinScrathingHead2 = "twin_scrathing_head_2";
        public const string UnequipTool = "unequip_tool";
        public const string Unlock = "unlock";
        public const string VillageGuard = "village_guard";
        public const string VillageGuard2 = "village_guard_2";
        public const string VinePressWorking = "vine_press_working";
        public const string VoiceDonkey = "voice_donkey";
        public const string VoiceFeather = "voice_feather";
        public const string VoiceLarry = "voice_larry";
        public const string WallStash = "wall_stash";
        public const string WarehouseManagerReading = "warehouse_manager_reading";
        public const string WaterPond = "water_pond";
        public const string WaterRiverBig = "water_river_big";
        public const string WaterRiverSmall = "water_river_small";
        public const string WaterSeashore = "water_seashore";
        public const string WaterWaterfall = "water_waterfall";
        public const string WeatherRain1 = "weather_rain_1";
        public const string WeatherRain2 = "weather_rain_2";
        public const string WeatherRain3 = "weather_rain_3";
        public const string WeatherRain4 = "weather_rain_4";
        public const string WeatherRain5 = "weather_rain_5";
        public const string WeatherWind = "weather_wind";
        public const string WeavingLoomWork = "weaving_loom_work";
        public const string WellGardenWork = "well_garden_work";
        public const string WellPump = "well_pump";
        public const string Wife = "wife";
        public const string WinClose = "win_close";
        public const string WinOpen = "win_open";
        public const string WispAppear = "wisp_appear";
        public const string WispDisappear = "wisp_disappear";
        public const string WolvesHowl = "wolves_howl";
        public const string WoodBreak = "wood_break";
        public const string Woodcarver = "woodcarver";
        public const string WoodcarverHammerFlip = "woodcarver_hammer_flip";
        public const string WoodworkingWorkbenchTick = "woodworking_workbench_tick";
        public const string WoodworkingWorkbenchWork = "woodworking_workbench_work";
        public const string WritingDeskWork = "writing_desk_work";
        public const string YoungCountBlade = "young_count_blade";
        /// <summary>
        /// "zombie_hit_player" and "zombie_hit_wood" share zombie_hit_. HitDoorZombie and
        /// ArrowHitDoorZombie put zombie last, "hit_door_zombie", so StartsWith("zombie_") over
        /// sounds misses them.
        /// </summary>
        public const string ZombieAttack = "zombie_attack";
        public const string ZombieBell = "zombie_bell";
        public const string ZombieCarouselWork = "zombie_carousel_work";
        public const string ZombieChestRummage = "zombie_chest_rummage";
        public const string ZombieDeath = "zombie_death";
        public const string ZombieHitPlayer = "zombie_hit_player";
        public const string ZombieHitWood = "zombie_hit_wood";
        public const string ZombieIdle = "zombie_idle";
    }

    /// <summary>
    /// Perk identifiers. The C# name drops the perk_ prefix: Alchemist is "perk_alchemist". Names
    /// starting with Z map to perk_z_, ZCarpenter1 to "perk_z_carpenter_1"; names starting with
    /// Zombie map to zperk_, ZombieMiller to "zperk_miller", except ZombieTeacher, which is
    /// "perk_zombie_teacher". The value, not the name, decides which prefix test catches a perk.
    /// </summary>
    public static class Perks
    {
        public const string Alchemist = "perk_alchemist";
        public const string Artist = "perk_artist";
        public const string Axeman = "perk_axeman";
        public const string Beggar = "perk_beggar";
        public const string Bellmaster = "perk_bellmaster";
        public const string Beltmaster = "perk_beltmaster";
        public const string Blacksmith = "perk_blacksmith";
        public const string Bookworm = "perk_bookworm";
        public const string Botanist = "perk_botanist";
        public const string Brewer = "perk_brewer";
        public const string Builder = "perk_builder";
        public const string Butcher = "perk_butcher";
        public const string Cardinal = "perk_cardinal";
        /// <summary>
        /// "perk_carpenter" is a prefix of "perk_carpenter_1" and "perk_carpenter_2", so the three
        /// must be compared whole. Jeweler and Jeweller further down are likewise two distinct
        /// values, "perk_jeweler" and "perk_jeweller".
        /// </summary>
        public const string Carpenter = "perk_carpenter";
        public const string Carpenter1 = "perk_carpenter_1";
        public const string Carpenter2 = "perk_carpenter_2";
        public const string Chimera = "perk_chimera";
        public const string ChurchMaterialist = "perk_church_materialist";
        public const string Cipollino = "perk_cipollino";
        public const string CompostChemist = "perk_compost_chemist";
        public const string Cook = "perk_cook";
        public const string Cook2 = "perk_cook_2";
        public const string Cremator = "perk_cremator";
        public const string CubeDistillations = "perk_cube_distillations";
        public const string Curiousmind = "perk_curiousmind";
        public const string DarkGluttonyPride = "perk_dark_gluttony_pride";
        public const string DarkLustEnvy = "perk_dark_lust_envy";
        public const string DarkWraithSloth = "perk_dark_wraith_sloth";
        public const string Deeppockets = "perk_deeppockets";
        public const string DistillIt = "perk_distill_it";
        public const string DrinkLittle = "perk_drink_little";
        public const string Engineer = "perk_engineer";
        public const string EnhancedSelection = "perk_enhanced_selection";
        public const string ExpertAnatomist = "perk_expert_anatomist";
        public const string ExtraOverhead1 = "perk_extra_overhead_1";
        public const string Farmer = "perk_farmer";
        public const string Farmer2 = "perk_farmer_2";
        public const string FastGrower = "perk_fast_grower";
        /// <summary>
        /// FertilizeFarming runs from 1 to 8, while fertilize_add_cells, fertilize_start_bonus and
        /// fertilizer_slot run from 1 to 2; "perk_fertilize_peat" has no number.
        /// </summary>
        public const string FertilizeAddCells1 = "perk_fertilize_add_cells_1";
        public const string FertilizeAddCells2 = "perk_fertilize_add_cells_2";
        public const string FertilizeFarming1 = "perk_fertilize_farming_1";
        public const string FertilizeFarming2 = "perk_fertilize_farming_2";
        public const string FertilizeFarming3 = "perk_fertilize_farming_3";
        public const string FertilizeFarming4 = "perk_fertilize_farming_4";
        public const string FertilizeFarming5 = "perk_fertilize_farming_5";
        public const string FertilizeFarming6 = "perk_fertilize_farming_6";
        public const string FertilizeFarming7 = "perk_fertilize_farming_7";
        public const string FertilizeFarming8 = "perk_fertilize_farming_8";
        public const string FertilizePeat = "perk_fertilize_peat";
        public const string FertilizeStartBonus1 = "perk_fertilize_start_bonus_1";
        public const string FertilizeStartBonus2 = "perk_fertilize_start_bonus_2";
        public const string FertilizerSlot1 = "perk_fertilizer_slot_1";
        public const string FertilizerSlot2 = "perk_fertilizer_slot_2";
        public const string Fireman = "perk_fireman";
        public const string Fishcutter = "perk_fishcutter";
        public const string Fisherman = "perk_fisherman";
        public const string FissureFinder = "perk_fissure_finder";
        public const string FormulaOne = "perk_formula_one";
        public const string Frankenstein = "perk_frankenstein";
        public const string GardenUpg1 = "perk_garden_upg_1";
        public const string Gearmaster = "perk_gearmaster";
        public const string Glassworker = "perk_glassworker";
        public const string Godsartist = "perk_godsartist";
        public const string Golddigger = "perk_golddigger";
        public const string GoodPress = "perk_good_press";
        public const string Goodcutter = "perk_goodcutter";
        public const string Goodfellow = "perk_goodfellow";
        public const string Gourmet = "perk_gourmet";
        public const string Grapemaster = "perk_grapemaster";
        public const string GraveCrafter = "perk_grave_crafter";
        public const string GreenThumb = "perk_green_thumb";
        public const string Greenkeeper = "perk_greenkeeper";
        public const string HappySupplier = "perk_happy_supplier";
        public const string Happybook = "perk_happybook";
        public const string HeatHandler = "perk_heat_handler";
        public const string HeatSaver = "perk_heat_saver";
        public const string Insanity = "perk_insanity";
        public const string Ironwill = "perk_ironwill";
        public const string Jeweler = "perk_jeweler";
        public const string Jeweller = "perk_jeweller";
        public const string JuniorButcher = "perk_junior_butcher";
        public const string KnownAuthor = "perk_known_author";
        public const string LikeKing = "perk_like_king";
        public const string Likemaster = "perk_likemaster";
        public const string LogCutter1 = "perk_log_cutter_1";
        public const string LogCutter2 = "perk_log_cutter_2";
        public const string Lumberjack1 = "perk_lumberjack_1";
        public const string Lumberjack2 = "perk_lumberjack_2";
        public const string Marauder = "perk_marauder";
        public const string Mason = "perk_mason";
        public const string MasterBrewer = "perk_master_brewer";
        public const string MasterEmbalmer = "perk_master_embalmer";
        public const string Mastergatherer = "perk_mastergatherer";
        public const string Miner = "perk_miner";
        public const string MonumentBuilder = "perk_monument_builder";
        public const string Moonwalk = "perk_moonwalk";
        public const string Motivator = "perk_motivator";
        public const string Negotiator = "perk_negotiator";
        public const string OneMorePotion = "perk_one_more_potion";
        public const string Oneofus = "perk_oneofus";
        public const string OperationsHouse = "perk_operations_house";
        public const string PaperMaker = "perk_paper_maker";
        public const string Performer = "perk_performer";
        public const string PlantBreeder = "perk_plant_breeder";
        public const string PotionBrewer = "perk_potion_brewer";
        public const string Potter1 = "perk_potter_1";
        public const string Potter2 = "perk_potter_2";
        public const string PrMachinist = "perk_pr_machinist";
        public const string Preacher = "perk_preacher";
        public const string Priest = "perk_priest";
        public const string ProWriter = "perk_pro_writer";
        public const string Quickhands = "perk_quickhands";
        public const string RichSupplier = "perk_rich_supplier";
        public const string RichSurgeon = "perk_rich_surgeon";
        public const string SaladGuru = "perk_salad_guru";
        public const string Sanity = "perk_sanity";
        public const string Science = "perk_science";
        public const string Scientist = "perk_scientist";
        public const string Scribe = "perk_scribe";
        public const string SeedGeneratorUpg1 = "perk_seed_generator_upg_1";
        public const string Seedmaster = "perk_seedmaster";
        public const string SeniorFarmer = "perk_senior_farmer";
        public const string SermonWriter = "perk_sermon_writer";
        public const string SmarthResearcher = "perk_smarth_researcher";
        public const string Sommelier = "perk_sommelier";
        public const string SplinterProof = "perk_splinter_proof";
        public const string StoneCutter = "perk_stone_cutter";
        public const string StoneMiner1 = "perk_stone_miner_1";
        public const string StoneMiner2 = "perk_stone_miner_2";
        public const string Stonemason1 = "perk_stonemason_1";
        public const string Stonemason2 = "perk_stonemason_2";
        public const string Storyteller = "perk_storyteller";
        public const string Surgeon = "perk_surgeon";
        public const string Swordmaster = "perk_swordmaster";
        public const string TalentedJeweler = "perk_talented_jeweler";
        public const string TellingTales = "perk_telling_tales";
        public const string TemperingExpert = "perk_tempering_expert";
        public const string Tempter = "perk_tempter";
        public const string Toolbelt = "perk_toolbelt";
        public const string TreeSociety = "perk_tree_society";
        public const string Trustworthy = "perk_trustworthy";
        public const string VoiceFaith = "perk_voice_faith";
        public const string Warengineer = "perk_warengineer";
        public const string Warsupplier = "perk_warsupplier";
        public const string Whileyoudontwatch = "perk_whileyoudontwatch";
        public const string Wholenewworld = "perk_wholenewworld";
        public const string Winemaster = "perk_winemaster";
        public const string WoodArtisan = "perk_wood_artisan";
        /// <summary>
        /// Several perks have a perk_z_ twin: inserting "z_" after "perk_" maps "perk_potter_2" to
        /// "perk_z_potter_2", and works the same for carpenter, lumberjack, stone miner and
        /// stonemason values. It does not work for every z value: ZStoneCutter1 is
        /// "perk_z_stone_cutter_1" while StoneCutter is "perk_stone_cutter" with no number.
        /// </summary>
        public const string ZCarpenter1 = "perk_z_carpenter_1";
        public const string ZCarpenter2 = "perk_z_carpenter_2";
        public const string ZLogCutter1 = "perk_z_log_cutter_1";
        public const string ZLumberjack1 = "perk_z_lumberjack_1";
        public const string ZLumberjack2 = "perk_z_lumberjack_2";
        public const string ZPotter1 = "perk_z_potter_1";
        public const string ZPotter2 = "perk_z_potter_2";
        public const string ZStoneCutter1 = "perk_z_stone_cutter_1";
        public const string ZStoneMiner1 = "perk_z_stone_miner_1";
        public const string ZStoneMiner2 = "perk_z_stone_miner_2";
        public const string ZStonemason1 = "perk_z_stonemason_1";
        public const string ZStonemason2 = "perk_z_stonemason_2";
        public const string ZWoodArtisan1 = "perk_z_wood_artisan_1";
        public const string ZombieTeacher = "perk_zombie_teacher";
        /// <summary>
        /// The zperk_ values sort after every perk_ value in ordinal order. The C# names add Zombie
        /// in front; where zombie is already part of the value, the name repeats it, as
        /// ZombieZombieMiner for "zperk_zombie_miner" and ZombieDeftZombie for "zperk_deft_zombie".
        /// </summary>
        public const string ZombieAdvancedBlacksmith = "zperk_advanced_blacksmith";
        public const string ZombieAlchemist = "zperk_alchemist";
        public const string ZombieAlchemyTalent = "zperk_alchemy_talent";
        public const string ZombieApprenticeCarpenter = "zperk_apprentice_carpenter";
        public const string ZombieBlindseye = "zperk_blindseye";
        public const string ZombieBooksTalent = "zperk_books_talent";
        public const string ZombieBrewer = "zperk_brewer";
        public const string ZombieChurchSuppliesTalent = "zperk_church_supplies_talent";
        public const string ZombieCubeDistillations1 = "zperk_cube_distillations_1";
        public const string ZombieDeadKing = "zperk_dead_king";
        public const string ZombieDeadPrinter = "zperk_dead_printer";
        public const string ZombieDeadShakespeare = "zperk_dead_shakespeare";
        public const string ZombieDeftZombie = "zperk_deft_zombie";
        public const string ZombieDistillationsTalent = "zperk_distillations_talent";
        public const string ZombieExcavator = "zperk_excavator";
        public const string ZombieFactoryOperative = "zperk_factory_operative";
        public const string ZombieFarmer1 = "zperk_farmer_1";
        public const string ZombieFarmer2 = "zperk_farmer_2";
        public const string ZombieFertilizerExpert = "zperk_fertilizer_expert";
        public const string ZombieFormulationTalent = "zperk_formulation_talent";
        public const string ZombieGraveCrafter = "zperk_grave_crafter";
        public const string ZombieGravesFencesTalent = "zperk_graves_fences_talent";
        public const string ZombieImpaler = "zperk_impaler";
        public const string ZombieJeweller = "zperk_jeweller";
        public const string ZombieJewellerTalent = "zperk_jeweller_talent";
        public const string ZombieLogger = "zperk_logger";
        public const string ZombieMagpiesEye = "zperk_magpies_eye";
        public const string ZombieMasterBlacksmith = "zperk_master_blacksmith";
        public const string ZombieMasterCarpenter = "zperk_master_carpenter";
        public const string ZombieMasterStonemason = "zperk_master_stonemason";
        public const string ZombieMiller = "zperk_miller";
        /// <summary>
        /// The zperk_musician_ values name three grades by word, basic, advanced and master, rather
        /// than by number, so they cannot be iterated by counting.
        /// </summary>
        public const string ZombieMusicianAdvanced = "zperk_musician_advanced";
        public const string ZombieMusicianBasic = "zperk_musician_basic";
        public const string ZombieMusicianMaster = "zperk_musician_master";
        public const string ZombieNewspaperTalent = "zperk_newspaper_talent";
        public const string ZombieNoviceBlacksmith = "zperk_novice_blacksmith";
        public const string ZombieNoviceFisherman = "zperk_novice_fisherman";
        public const string ZombieNoviceStonemason = "zperk_novice_stonemason";
        public const string ZombiePaperTalent = "zperk_paper_talent";
        public const string ZombiePotionsTalent = "zperk_potions_talent";
        public const string ZombiePreserver = "zperk_preserver";
        public const string ZombiePresser = "zperk_presser";
        public const string ZombiePuffMaster = "zperk_puff_master";
        public const string ZombieQuarryman = "zperk_quarryman";
        public const string ZombieSmartZombie = "zperk_smart_zombie";
        public const string ZombieSpeed = "zperk_speed";
        public const string ZombieStoriesTalent = "zperk_stories_talent";
        public const string ZombieStrongZombie = "zperk_strong_zombie";
        public const string ZombieTailor = "zperk_tailor";
        public const string ZombieTinCan = "zperk_tin_can";
        public const string ZombieUndeadResistance = "zperk_undead_resistance";
        public const string ZombieVeteranFisherman = "zperk_veteran_fisherman";
        public const string ZombieWinemaker = "zperk_winemaker";
        public const string ZombieWritingTalent = "zperk_writing_talent";
        public const string ZombieZombieMiner = "zperk_zombie_miner";
        public const string ZombieZombieTools = "zperk_zombie_tools";
    }

    /// <summary>
    /// Group identifiers. The town_ values repeat _day_all, _day_sweep and _guards for each of A1
    /// to A4, with capitals in the value; the villagers_ values pair day with all or chopping and
    /// night with guard or toilet, sixteen values in all. The same A1 to A4 codes appear inside
    /// Npcs values such as "npc_town_A1_citizen_01".
    /// </summary>
    public static class Groups
    {
        public const string TownA1DayAll = "town_A1_day_all";
        public const string TownA1DaySweep = "town_A1_day_sweep";
        public const string TownA1Guards = "town_A1_guards";
        public const string TownA2DayAll = "town_A2_day_all";
        public const string TownA2DaySweep = "town_A2_day_sweep";
        public const string TownA2Guards = "town_A2_guards";
        public const string TownA3DayAll = "town_A3_day_all";
        public const string TownA3DaySweep = "town_A3_day_sweep";
        public const string TownA3Guards = "town_A3_guards";
        public const string TownA4DayAll = "town_A4_day_all";
        public const string TownA4DaySweep = "town_A4_day_sweep";
        public const string TownA4Guards = "town_A4_guards";
        public const string VillagersDayAll = "villagers_day_all";
        public const string VillagersDayChopping = "villagers_day_chopping";
        public const string VillagersNightGuard = "villagers_night_guard";
        public const string VillagersNightToilet = "villagers_night_toilet";
    }

    /// <summary>
    /// Buff identifiers. Most values are "buff_" plus the C# name in snake_case; the last two
    /// differ: DebuffExcessiveZombie is "debuff_excessive_zombie" and LackOfSleepDebuff is
    /// "lack_of_sleep_debuff". StartsWith("buff_") misses both, while Contains("buff") catches
    /// them.
    /// </summary>
    public static class Buffs
    {
        public const string Alchomaster = "buff_alchomaster";
        public const string Beer = "buff_beer";
        public const string Berserk1 = "buff_berserk_1";
        public const string Berserk2 = "buff_berserk_2";
        public const string Berserk3 = "buff_berserk_3";
        public const string Cleancut = "buff_cleancut";
        /// <summary>
        /// Bare "buff_combat" is a separate value alongside tiers 1 to 3, and Farm works the same
        /// way. Fishing has "buff_fishing" and "buff_fishing2", with no underscore before the 2, so
        /// "buff_fishing_2" matches nothing here.
        /// </summary>
        public const string Combat = "buff_combat";
        public const string Combat1 = "buff_combat_1";
        public const string Combat2 = "buff_combat_2";
        public const string Combat3 = "buff_combat_3";
        public const string Consumption1 = "buff_consumption_1";
        public const string Consumption2 = "buff_consumption_2";
        public const string Consumption3 = "buff_consumption_3";
        public const string Corpses1 = "buff_corpses_1";
        public const string Corpses2 = "buff_corpses_2";
        public const string Corpses3 = "buff_corpses_3";
        public const string Damage1 = "buff_damage_1";
        public const string Damage2 = "buff_damage_2";
        public const string Damage3 = "buff_damage_3";
        public const string Demand1 = "buff_demand_1";
        public const string Demand2 = "buff_demand_2";
        public const string Demand3 = "buff_demand_3";
        public const string DiscoSuperStar = "buff_disco_super_star";
        public const string Excellence1 = "buff_excellence_1";
        public const string Excellence2 = "buff_excellence_2";
        public const string Excellence3 = "buff_excellence_3";
        public const string Farm = "buff_farm";
        public const string Farm1 = "buff_farm_1";
        public const string Farm2 = "buff_farm_2";
        public const string Farm3 = "buff_farm_3";
        public const string Fermentation = "buff_fermentation";
        public const string Fishing = "buff_fishing";
        public const string Fishing2 = "buff_fishing2";
        public const string Hardwork = "buff_hardwork";
        public const string Hypno1 = "buff_hypno_1";
        public const string Hypno2 = "buff_hypno_2";
        public const string Hypno3 = "buff_hypno_3";
        public const string Imagination1 = "buff_imagination_1";
        public const string Imagination2 = "buff_imagination_2";
        public const string Imagination3 = "buff_imagination_3";
        public const string Insanity1 = "buff_insanity_1";
        public const string Insanity2 = "buff_insanity_2";
        public const string Insanity3 = "buff_insanity_3";
        public const string Likes1 = "buff_likes_1";
        public const string Likes2 = "buff_likes_2";
        public const string Likes3 = "buff_likes_3";
        public const string Longtimer = "buff_longtimer";
        public const string Motivator1 = "buff_motivator_1";
        public const string Motivator2 = "buff_motivator_2";
        public const string Motivator3 = "buff_motivator_3";
        public const string Obedience1 = "buff_obedience_1";
        public const string Obedience2 = "buff_obedience_2";
        public const string Obedience3 = "buff_obedience_3";
        public const string Plant = "buff_plant";
        public const string Protection1 = "buff_protection_1";
        public const string Protection2 = "buff_protection_2";
        public const string Protection3 = "buff_protection_3";
        public const string Purity1 = "buff_purity_1";
        public const string Purity2 = "buff_purity_2";
        public const string Purity3 = "buff_purity_3";
        public const string Sauna = "buff_sauna";
        public const string Sins = "buff_sins";
        public const string Sleep = "buff_sleep";
        public const string Speed = "buff_speed";
        public const string Storm = "buff_storm";
        public const string Survay = "buff_survay";
        /// <summary>
        /// Five colour words times three tiers give fifteen talent values of the form
        /// buff_talent_{colour}_{tier}; orange tier 2, for example, is "buff_talent_orange_2". The
        /// colour words are the same five used by the colour exp potions in Items.
        /// </summary>
        public const string TalentBlue1 = "buff_talent_blue_1";
        public const string TalentBlue2 = "buff_talent_blue_2";
        public const string TalentBlue3 = "buff_talent_blue_3";
        public const string TalentGreen1 = "buff_talent_green_1";
        public const string TalentGreen2 = "buff_talent_green_2";
        public const string TalentGreen3 = "buff_talent_green_3";
        public const string TalentOrange1 = "buff_talent_orange_1";
        public const string TalentOrange2 = "buff_talent_orange_2";
        public const string TalentOrange3 = "buff_talent_orange_3";
        public const string TalentRed1 = "buff_talent_red_1";
        public const string TalentRed2 = "buff_talent_red_2";
        public const string TalentRed3 = "buff_talent_red_3";
        public const string TalentYellow1 = "buff_talent_yellow_1";
        public const string TalentYellow2 = "buff_talent_yellow_2";
        public const string TalentYellow3 = "buff_talent_yellow_3";
        public const string ThirdEyeSalt = "buff_third_eye_salt";
        public const string ThriftyFarmer = "buff_thrifty_farmer";
        public const string DebuffExcessiveZombie = "debuff_excessive_zombie";
        public const string LackOfSleepDebuff = "lack_of_sleep_debuff";
    }

    /// <summary>
    /// Build desk identifiers with the builder_ prefix. GK1927 comes first because ordinal
    /// comparison puts capitals before lower-case letters, so "builder_GK1927" sorts ahead of
    /// "builder_alchemy_lab". "builder_conveyor" is a prefix of "builder_conveyor_storage", and
    /// "builder_vineyard" of "builder_vineyard_basement".
    /// </summary>
    public static class BuildDesks
    {
        public const string GK1927 = "builder_GK1927";
        public const string AlchemyLab = "builder_alchemy_lab";
        public const string Carrier = "builder_carrier";
        public const string Church = "builder_church";
        public const string ClaySand = "builder_clay_sand";
        public const string Conveyor = "builder_conveyor";
        public const string ConveyorStorage = "builder_conveyor_storage";
        public const string FightMain = "builder_fight_main";
        public const string Garden = "builder_garden";
        public const string Graveyard = "builder_graveyard";
        public const string Home = "builder_home";
        public const string MilitaryBase = "builder_military_base";
        public const string Mine = "builder_mine";
        public const string Morgue = "builder_morgue";
        public const string Sawmill = "builder_sawmill";
        public const string Vineyard = "builder_vineyard";
        public const string VineyardBasement = "builder_vineyard_basement";
        public const string Writing = "builder_writing";
        public const string Yard = "builder_yard";
    }

    /// <summary>
    /// Tab identifiers. Apart from First, each value is "tab_" plus the C# name in snake_case;
    /// GraveColumbarium, for example, is "tab_grave_columbarium".
    /// </summary>
    public static class BuildTabs
    {
        public const string First = "";

        public const string AssemblyExtension = "tab_assembly_extension";
        public const string BenchLantern = "tab_bench_lantern";
        public const string BuildingExtension = "tab_building_extension";
        public const string FurnaceExtension = "tab_furnace_extension";
        public const string GardenTablet = "tab_garden_tablet";
        public const string GraveColumbarium = "tab_grave_columbarium";
        public const string GraveyardModule = "tab_graveyard_module";
        public const string KitchenExtension = "tab_kitchen_extension";
        public const string MetallurgyExtension = "tab_metallurgy_extension";
        public const string MonumentumFlowerbed = "tab_monumentum_flowerbed";
        public const string SewingExtension = "tab_sewing_extension";
    }

    /// <summary>
    /// NPC identifiers, each "npc_" plus a snake_case form of the C# name. Town values embed a
    /// capitalized code such as A1 and sometimes a four-digit number, as in
    /// "npc_town_A1_citizen_1101_01"; the name keeps an underscore where the value has two number
    /// groups in a row. Ordinal equality tells "npc_town_a1" from "npc_town_A1", so case must be
    /// kept.
    /// </summary>
    public static class Npcs
    {
        public const string Aleksta = "npc_aleksta";
        public const string Astrologer = "npc_astrologer";
        public const string BanditSkeleton = "npc_bandit_skeleton";
        public const string BanditSkeletonLarry = "npc_bandit_skeleton_larry";
        public const string BathhouseMonk01 = "npc_bathhouse_monk_01";
        public const string BathhouseMonk02 = "npc_bathhouse_monk_02";
        public const string Bishop = "npc_bishop";
        public const string BonfireGuard01 = "npc_bonfire_guard_01";
        public const string BonfireGuard02 = "npc_bonfire_guard_02";
        public const string Captain = "npc_captain";
        public const string Carpenter01 = "npc_carpenter_01";
        public const string Carpenter02 = "npc_carpenter_02";
        public const string Carpenter03 = "npc_carpenter_03";
        public const string Carpenter04 = "npc_carpenter_04";
        /// <summary>
        /// CityGuard02 and CityGuard03 hold two-digit values, while the 621, 622 and 629 groups add
        /// a second number after an underscore in both name and value; the 629 group also ends in
        /// _torch after that number.
        /// </summary>
        public const string CityGuard02 = "npc_city_guard_02";
        public const string CityGuard03 = "npc_city_guard_03";
        public const string CityGuard621_01 = "npc_city_guard_621_01";
        public const string CityGuard621_02 = "npc_city_guard_621_02";
        public const string CityGuard621_03 = "npc_city_guard_621_03";
        public const string CityGuard621_04 = "npc_city_guard_621_04";
        public const string CityGuard621_05 = "npc_city_guard_621_05";
        public const string CityGuard622_01 = "npc_city_guard_622_01";
        public const string CityGuard622_02 = "npc_city_guard_622_02";
        public const string CityGuard622_03 = "npc_city_guard_622_03";
        public const string CityGuard622_04 = "npc_city_guard_622_04";
        public const string CityGuard622_05 = "npc_city_guard_622_05";
        public const string CityGuard629_01Torch = "npc_city_guard_629_01_torch";
        public const string CityGuard629_02Torch = "npc_city_guard_629_02_torch";
        public const string CityGuard629_03Torch = "npc_city_guard_629_03_torch";
        public const string CityGuard629_04Torch = "npc_city_guard_629_04_torch";
        public const string CityGuard629_05Torch = "npc_city_guard_629_05_torch";
        public const string CityGuardsFight01 = "npc_city_guards_fight_01";
        public const string CityGuardsFight02 = "npc_city_guards_fight_02";
        public const string CityGuardsFight03 = "npc_city_guards_fight_03";
        public const string CityGuardsFight04 = "npc_city_guards_fight_04";
        public const string CityGuardsFight05 = "npc_city_guards_fight_05";
        public const string CityGuardsFight06 = "npc_city_guards_fight_06";
        public const string CityGuardsFightPike = "npc_city_guards_fight_pike";
        public const string Dig = "npc_dig";
        /// <summary>
        /// "npc_donkey" is a prefix of "npc_donkey_demo" and "npc_donkey_test", so only equality
        /// separates the three.
        /// </summary>
        public const string Donkey = "npc_donkey";
        public const string DonkeyDemo = "npc_donkey_demo";
        public const string DonkeyTest = "npc_donkey_test";
        public const string FakeVillagers = "npc_fake_villagers";
        public const string FightingZoneBuilder = "npc_fighting_zone_builder";
        public const string Fisherman = "npc_fisherman";
        public const string Fisherman01 = "npc_fisherman_01";
        public const string Fisherman02 = "npc_fisherman_02";
        public const string Fisherman03 = "npc_fisherman_03";
        public const string Fisherwoman01 = "npc_fisherwoman_01";
        public const string Fisherwoman02 = "npc_fisherwoman_02";
        public const string Fisherwoman03 = "npc_fisherwoman_03";
        public const string ForestGuard01 = "npc_forest_guard_01";
        public const string ForestGuard02 = "npc_forest_guard_02";
        public const string Gerry = "npc_gerry";
        public const string GoddessStatue = "npc_goddess_statue";
        public const string HeadOfTheGuards = "npc_head_of_the_guards";
        public const string HeadOfTheVillage = "npc_head_of_the_village";
        public const string HeadOfTheVillageMask = "npc_head_of_the_village_mask";
        public const string Heffry = "npc_heffry";
        public const string Herm = "npc_herm";
        public const string Homobonus = "npc_homobonus";
        public const string Irishperson01 = "npc_irishperson_01";
        public const string Irishperson02 = "npc_irishperson_02";
        public const string Irishperson03 = "npc_irishperson_03";
        public const string Irishperson04 = "npc_irishperson_04";
        public const string IrishpersonWoman01 = "npc_irishperson_woman_01";
        public const string IrishpersonWoman02 = "npc_irishperson_woman_02";
        public const string IrishpersonWoman03 = "npc_irishperson_woman_03";
        public const string Jeffry = "npc_jeffry";
        public const string KeepersWife = "npc_keepers_wife";
        public const string Knight = "npc_knight";
        public const string Larry = "npc_larry";
        public const string LarryEvent = "npc_larry_event";
        public const string LarryInPocket = "npc_larry_in_pocket";
        public const string Looter01 = "npc_looter_01";
        public const string Looter02 = "npc_looter_02";
        public const string Looter03 = "npc_looter_03";
        public const string Looter04 = "npc_looter_04";
        public const string Looter05 = "npc_looter_05";
        public const string Mirror = "npc_mirror";
        public const string Monk01 = "npc_monk_01";
        public const string Monk02 = "npc_monk_02";
        public const string Monk03 = "npc_monk_03";
        public const string Monk04 = "npc_monk_04";
        public const string Nun = "npc_nun";
        public const string OldBandit01 = "npc_old_bandit_01";
        public const string OldBandit02 = "npc_old_bandit_02";
        public const string PlagueDoctor = "npc_plague_doctor";
        public const string Prapor = "npc_prapor";
        public const string RedEye = "npc_red_eye";
        public const string Scout = "npc_scout";
        public const string ScoutFall = "npc_scout_fall";
        public const string SecondKeeper = "npc_second_keeper";
        public const string TavernOwner = "npc_tavern_owner";
        public const string Template = "npc_template";
        public const string TownA1Citizen01 = "npc_town_A1_citizen_01";
        public const string TownA1Citizen02 = "npc_town_A1_citizen_02";
        public const string TownA1Citizen03 = "npc_town_A1_citizen_03";
        public const string TownA1Citizen04 = "npc_town_A1_citizen_04";
        public const string TownA1Citizen05 = "npc_town_A1_citizen_05";
        public const string TownA1Citizen06 = "npc_town_A1_citizen_06";
        public const string TownA1Citizen1101_01 = "npc_town_A1_citizen_1101_01";
        public const string TownA1Citizen1101_02 = "npc_town_A1_citizen_1101_02";
        public const string TownA1Citizen1103_01 = "npc_town_A1_citizen_1103_01";
        public const string TownA1Citizen1104_01 = "npc_town_A1_citizen_1104_01";
        public const string TownA1Citizen1105_01 = "npc_town_A1_citizen_1105_01";
        public const string TownA1Citizen1105_02 = "npc_town_A1_citizen_1105_02";
        public const string TownA1Citizen1106_01 = "npc_town_A1_citizen_1106_01";
        public const string TownA1Citizen1107_01 = "npc_town_A1_citizen_1107_01";
        public const string TownA1CitizenGuard01 = "npc_town_A1_citizen_guard_01";
        public const string TownA1CitizenGuard02 = "npc_town_A1_citizen_guard_02";
        public const string TownA1CitizenGuard03 = "npc_town_A1_citizen_guard_03";
        public const string TownA1CitizenGuard04 = "npc_town_A1_citizen_guard_04";
        public const string TownA1CitizenWoman01 = "npc_town_A1_citizen_woman_01";
        public const string TownA1CitizenWoman02 = "npc_town_A1_citizen_woman_02";
        public const string TownA1CitizenWoman03 = "npc_town_A1_citizen_woman_03";
        public const string TownA1CitizenWoman04 = "npc_town_A1_citizen_woman_04";
        public const string TownA1CitizenWoman05 = "npc_town_A1_citizen_woman_05";
        public const string TownA1CitizenWoman06 = "npc_town_A1_citizen_woman_06";
        public const string TownA1CitizenWoman1101_01 = "npc_town_A1_citizen_woman_1101_01";
        public const string TownA1CitizenWoman1103_01 = "npc_town_A1_citizen_woman_1103_01";
        public const string TownA1CitizenWoman1105_01 = "npc_town_A1_citizen_woman_1105_01";
        public const string TownA1CitizenWoman1105_02 = "npc_town_A1_citizen_woman_1105_02";
        public const string TownA1CitizenWoman1107_01 = "npc_town_A1_citizen_woman_1107_01";
        public const string TownA1CitizenWoman1108_01 = "npc_town_A1_citizen_woman_1108_01";
        public const string TownA2Citizen1201_01 = "npc_town_A2_citizen_1201_01";
        public const string TownA2Citizen1202_01 = "npc_town_A2_citizen_1202_01";
        public const string TownA2Citizen1204_01 = "npc_town_A2_citizen_1204_01";
        public const string TownA2Citizen1205_01 = "npc_town_A2_citizen_1205_01";
        public const string TownA2Citizen1205_02 = "npc_town_A2_citizen_1205_02";
        public const string TownA2Citizen1206_01 = "npc_town_A2_citizen_1206_01";
        public const string TownA2Citizen1207_01 = "npc_town_A2_citizen_1207_01";
        public const string TownA2Citizen1207_02 = "npc_town_A2_citizen_1207_02";
        public const string TownA2CitizenGuard01 = "npc_town_A2_citizen_guard_01";
        public const string TownA2CitizenGuard02 = "npc_town_A2_citizen_guard_02";
        public const string TownA2CitizenGuard03 = "npc_town_A2_citizen_guard_03";
        public const string TownA2CitizenGuard04 = "npc_town_A2_citizen_guard_04";
        public const string TownA2CitizenWoman1201_01 = "npc_town_A2_citizen_woman_1201_01";
        public const string TownA2CitizenWoman1204_01 = "npc_town_A2_citizen_woman_1204_01";
        public const string TownA2CitizenWoman1205_01 = "npc_town_A2_citizen_woman_1205_01";
        public const string TownA2CitizenWoman1205_02 = "npc_town_A2_citizen_woman_1205_02";
        public const string TownA2CitizenWoman1207_01 = "npc_town_A2_citizen_woman_1207_01";
        public const string TownA3Citizen1301_01 = "npc_town_A3_citizen_1301_01";
        public const string TownA3Citizen1301_02 = "npc_town_A3_citizen_1301_02";
        public const string TownA3Citizen1302_01 = "npc_town_A3_citizen_1302_01";
        public const string TownA3Citizen1303_01 = "npc_town_A3_citizen_1303_01";
        public const string TownA3Citizen1304_01 = "npc_town_A3_citizen_1304_01";
        public const string TownA3Citizen1304_02 = "npc_town_A3_citizen_1304_02";
        public const string TownA3CitizenGuard01 = "npc_town_A3_citizen_guard_01";
        public const string TownA3CitizenGuard02 = "npc_town_A3_citizen_guard_02";
        public const string TownA3CitizenGuard03 = "npc_town_A3_citizen_guard_03";
        public const string TownA3CitizenGuard04 = "npc_town_A3_citizen_guard_04";
        public const string TownA3CitizenWoman1301_01 = "npc_town_A3_citizen_woman_1301_01";
        public const string TownA3CitizenWoman1302_01 = "npc_town_A3_citizen_woman_1302_01";
        public const string TownA3CitizenWoman1303_01 = "npc_town_A3_citizen_woman_1303_01";
        public const string TownA3CitizenWoman1304_01 = "npc_town_A3_citizen_woman_1304_01";
        public const string TownA4Citizen1401_01 = "npc_town_A4_citizen_1401_01";
        public const string TownA4Citizen1401_02 = "npc_town_A4_citizen_1401_02";
        public const string TownA4Citizen1403_01 = "npc_town_A4_citizen_1403_01";
        public const string TownA4Citizen1404_01 = "npc_town_A4_citizen_1404_01";
        public const string TownA4Citizen1405_01 = "npc_town_A4_citizen_1405_01";
        public const string TownA4Citizen1406_01 = "npc_town_A4_citizen_1406_01";
        public const string TownA4Citizen1406_02 = "npc_town_A4_citizen_1406_02";
        public const string TownA4CitizenGuard01 = "npc_town_A4_citizen_guard_01";
        public const string TownA4CitizenGuard02 = "npc_town_A4_citizen_guard_02";
        public const string TownA4CitizenGuard03 = "npc_town_A4_citizen_guard_03";
        public const string TownA4CitizenGuard04 = "npc_town_A4_citizen_guard_04";
        public const string TownA4CitizenWoman1401_01 = "npc_town_A4_citizen_woman_1401_01";
        public const string TownA4CitizenWoman1403_01 = "npc_town_A4_citizen_woman_1403_01";
        public const string TownA4CitizenWoman1404_01 = "npc_town_A4_citizen_woman_1404_01";
        public const string TownA4CitizenWoman1405_01 = "npc_town_A4_citizen_woman_1405_01";
        public const string TownA4CitizenWoman1406_01 = "npc_town_A4_citizen_woman_1406_01";
        public const string TownA4CitizenWoman1407_01 = "npc_town_A4_citizen_woman_1407_01";
        public const string TownBarracksMercenary1 = "npc_town_barracks_mercenary_1";
        public const string TownBarracksMercenary2 = "npc_town_barracks_mercenary_2";
        public const string TownBarracksMercenary3 = "npc_town_barracks_mercenary_3";
        public const string TownBarracksMercenary4 = "npc_town_barracks_mercenary_4";
        /// <summary>
        /// Every value from here to VendorWeaver starts with npc_vendor_, and no other Npcs value
        /// does, so StartsWith("npc_vendor_") selects exactly these eleven.
        /// </summary>
        public const string VendorAlchemist = "npc_vendor_alchemist";
        public const string VendorApothecary = "npc_vendor_apothecary";
        public const string VendorBaker = "npc_vendor_baker";
        public const string VendorBlacksmith = "npc_vendor_blacksmith";
        public const string VendorBrewer = "npc_vendor_brewer";
        public const string VendorFisherman = "npc_vendor_fisherman";
        public const string VendorJeweler = "npc_vendor_jeweler";
        public const string VendorPotter = "npc_vendor_potter";
        public const string VendorTavern = "npc_vendor_tavern";
        public const string VendorVegetables = "npc_vendor_vegetables";
        public const string VendorWeaver = "npc_vendor_weaver";
        public const string VillageGuard01 = "npc_village_guard_01";
        public const string VillageGuard02 = "npc_village_guard_02";
        public const string VillageGuard02Torch = "npc_village_guard_02_torch";
        public const string VillageGuardLanterns = "npc_village_guard_lanterns";
        /// <summary>
        /// "npc_villager" is a prefix of every villager value, including the npc_villager_woman_
        /// ones and "npc_villager_01_lantern", so a prefix test cannot single out plain Villager.
        /// </summary>
        public const string Villager = "npc_villager";
        public const string Villager01 = "npc_villager_01";
        public const string Villager01Lantern = "npc_villager_01_lantern";
        public const string Villager02 = "npc_villager_02";
        public const string Villager03 = "npc_villager_03";
        public const string Villager04 = "npc_villager_04";
        public const string Villager05 = "npc_villager_05";
        public const string Villager06 = "npc_villager_06";
        public const string VillagerWoman01 = "npc_villager_woman_01";
        public const string VillagerWoman02 = "npc_villager_woman_02";
        public const string VillagerWoman03 = "npc_villager_woman_03";
        public const string VillagerWoman04 = "npc_villager_woman_04";
        public const string VillagerWoman05 = "npc_villager_woman_05";
        public const string VillagerWoman06 = "npc_villager_woman_06";
        public const string WarehouseManager = "npc_warehouse_manager";
        public const string Wispy = "npc_wispy";
        public const string WithLanterPlaygroundMover = "npc_with_lanter_playground_mover";
        public const string Woodcarver = "npc_woodcarver";
        public const string WorkshopForeman = "npc_workshop_foreman";
        public const string WorkshopForemanWriting = "npc_workshop_foreman_writing";
        public const string YoungCount = "npc_young_count";
        /// <summary>
        /// Each constant in this class, down to this one, also appears in the All list below; a new
        /// constant is not added to All by itself and needs an entry in both places to be part of
        /// that set.
        /// </summary>
        public const string YoungCountSewer = "npc_young_count_sewer";

        /// <summary>
        /// Builds a HashSet once, during static initialization of Npcs rather than on each access,
        /// and exposes it as IReadOnlyCollection so callers see Count and enumeration but no Add.
        /// The default string comparer is ordinal and case-sensitive, and the enumeration order is
        /// not promised to follow the listing. Add ignores a repeat, so two constants with equal
        /// values would count once. Enumerable.Contains on this property uses the set's own hash
        /// lookup, since HashSet implements ICollection&lt;string&gt;.
        /// </summary>
        public static IReadOnlyCollection<string> All { get; } = new HashSet<string>
        {
            Aleksta,
            Astrologer,
            BanditSkeleton,
            BanditSkeletonLarry,
            BathhouseMonk01,
            BathhouseMonk02,
            Bishop,
            BonfireGuard01,
            BonfireGuard02,
            Captain,
            Carpenter01,
            Carpenter02,
            Carpenter03,
            Carpenter04,
            CityGuard02,
            CityGuard03,
            CityGuard621_01,
            CityGuard621_02,
            CityGuard621_03,
            CityGuard621_04,
            CityGuard621_05,
            CityGuard622_01,
            CityGuard622_02,
            CityGuard622_03,
            CityGuard622_04,
            CityGuard622_05,
            CityGuard629_01Torch,
            CityGuard629_02Torch,
            CityGuard629_03Torch,
            CityGuard629_04Torch,
            CityGuard629_05Torch,
            CityGuardsFight01,
            CityGuardsFight02,
            CityGuardsFight03,
            CityGuardsFight04,
            CityGuardsFight05,
            CityGuardsFight06,
            CityGuardsFightPike,
            Dig,
            Donkey,
            DonkeyDemo,
            DonkeyTest,
            FakeVillagers,
            FightingZoneBuilder,
            Fisherman,
            Fisherman01,
            Fisherman02,
            Fisherman03,
            Fisherwoman01,
            Fisherwoman02,
            Fisherwoman03,
            ForestGuard01,
            ForestGuard02,
            Gerry,
            GoddessStatue,
            HeadOfTheGuards,
            HeadOfTheVillage,
            HeadOfTheVillageMask,
            Heffry,
            Herm,
            Homobonus,
            Irishperson01,
            Irishperson02,
            Irishperson03,
            Irishperson04,
            IrishpersonWoman01,
            IrishpersonWoman02,
            IrishpersonWoman03,
            Jeffry,
            KeepersWife,
            Knight,
            Larry,
            LarryEvent,
            LarryInPocket,
            Looter01,
            Looter02,
            Looter03,
            Looter04,
            Looter05,
            Mirror,
            Monk01,
            Monk02,
            Monk03,
            Monk04,
            Nun,
            OldBandit01,
            OldBandit02,
            PlagueDoctor,
            Prapor,
            RedEye,
            Scout,
            ScoutFall,
            SecondKeeper,
            TavernOwner,
            Template,
            TownA1Citizen01,
            TownA1Citizen02,
            TownA1Citizen03,
            TownA1Citizen04,
            TownA1Citizen05,
            TownA1Citizen06,
            TownA1Citizen1101_01,
            TownA1Citizen1101_02,
            TownA1Citizen1103_01,
            TownA1Citizen1104_01,
            TownA1Citizen1105_01,
            TownA1Citizen1105_02,
            TownA1Citizen1106_01,
            TownA1Citizen1107_01,
            TownA1CitizenGuard01,
            TownA1CitizenGuard02,
            TownA1CitizenGuard03,
            TownA1CitizenGuard04,
            TownA1CitizenWoman01,
            TownA1CitizenWoman02,
            TownA1CitizenWoman03,
            TownA1CitizenWoman04,
            TownA1CitizenWoman05,
            TownA1CitizenWoman06,
            TownA1CitizenWoman1101_01,
            TownA1CitizenWoman1103_01,
            TownA1CitizenWoman1105_01,
            TownA1CitizenWoman1105_02,
            TownA1CitizenWoman1107_01,
            TownA1CitizenWoman1108_01,
            TownA2Citizen1201_01,
            TownA2Citizen1202_01,
            TownA2Citizen1204_01,
            TownA2Citizen1205_01,
            TownA2Citizen1205_02,
            TownA2Citizen1206_01,
            TownA2Citizen1207_01,
            TownA2Citizen1207_02,
            TownA2CitizenGuard01,
            TownA2CitizenGuard02,
            TownA2CitizenGuard03,
            TownA2CitizenGuard04,
            TownA2CitizenWoman1201_01,
            TownA2CitizenWoman1204_01,
            TownA2CitizenWoman1205_01,
            TownA2CitizenWoman1205_02,
            TownA2CitizenWoman1207_01,
            TownA3Citizen1301_01,
            TownA3Citizen1301_02,
            TownA3Citizen1302_01,
            TownA3Citizen1303_01,
            TownA3Citizen1304_01,
            TownA3Citizen1304_02,
            TownA3CitizenGuard01,
            TownA3CitizenGuard02,
            TownA3CitizenGuard03,
            TownA3CitizenGuard04,
            TownA3CitizenWoman1301_01,
            TownA3CitizenWoman1302_01,
            TownA3CitizenWoman1303_01,
            TownA3CitizenWoman1304_01,
            TownA4Citizen1401_01,
            TownA4Citizen1401_02,
            TownA4Citizen1403_01,
            TownA4Citizen1404_01,
            TownA4Citizen1405_01,
            TownA4Citizen1406_01,
            TownA4Citizen1406_02,
            TownA4CitizenGuard01,
            TownA4CitizenGuard02,
            TownA4CitizenGuard03,
            TownA4CitizenGuard04,
            TownA4CitizenWoman1401_01,
            TownA4CitizenWoman1403_01,
            TownA4CitizenWoman1404_01,
            TownA4CitizenWoman1405_01,
            TownA4CitizenWoman1406_01,
            TownA4CitizenWoman1407_01,
            TownBarracksMercenary1,
            TownBarracksMercenary2,
            TownBarracksMercenary3,
            TownBarracksMercenary4,
            VendorAlchemist,
            VendorApothecary,
            VendorBaker,
            VendorBlacksmith,
            VendorBrewer,
            VendorFisherman,
            VendorJeweler,
            VendorPotter,
            VendorTavern,
            VendorVegetables,
            VendorWeaver,
            VillageGuard01,
            VillageGuard02,
            VillageGuard02Torch,
            VillageGuardLanterns,
            Villager,
            Villager01,
            Villager01Lantern,
            Villager02,
            Villager03,
            Villager04,
            Villager05,
            Villager06,
            VillagerWoman01,
            VillagerWoman02,
            VillagerWoman03,
            VillagerWoman04,
            VillagerWoman05,
            VillagerWoman06,
            WarehouseManager,
            Wispy,
            WithLanterPlaygroundMover,
            Woodcarver,
            WorkshopForeman,
            WorkshopForemanWriting,
            YoungCount,
            YoungCountSewer,
        };
    }
}
