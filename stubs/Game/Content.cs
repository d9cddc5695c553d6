// Stand-in for the game's balance: the definitions it loads (items, crafts, buildings, world objects,
// perks, techs, quests), looked up by id, and the small data types they are made of (resources,
// needed and produced items, custom interactions), the player's knowledge of what is unlocked, and a station's
// craft queue, which starts a craft when its condition holds, ticks it each frame and ends it.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

/// <summary>Anything the balance defines, known by its id.</summary>
public class BalanceBaseObject
{
    public string id;
}

/// <summary>Every definition of the game, and the lookups by id.</summary>
public class GameBalance
{
    /// <summary>The balance the game plays with, set by <see cref="LoadGameBalance"/>.</summary>
    public static GameBalance Me { get; set; } = new GameBalance();

    public List<ItemDef> itemDefinitions = new List<ItemDef>();
    public List<FightDefinition> fightDefinitions = new List<FightDefinition>();
    public List<CraftDef> craftDefs = new List<CraftDef>();
    public List<AlchemyFormulaDef> alchemyFormulaDefs = new List<AlchemyFormulaDef>();
    public List<BuildingDef> buildingDefs = new List<BuildingDef>();
    public List<TownBuildingDef> townBuildingDefs = new List<TownBuildingDef>();
    public List<WGODef> wgoDefs = new List<WGODef>();
    public List<PerkDef> perkDefs = new List<PerkDef>();
    public List<TechDef> techDefs = new List<TechDef>();
    public List<QuestDef> questDefs = new List<QuestDef>();

    /// <summary>
    /// Makes the balance the one the game plays with: the one already set is kept (with whatever its
    /// lists were filled with), a new empty one is made when there is none, and the tech tree is built.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void LoadGameBalance()
    {
        Me ??= new GameBalance();
        TechDef.InitTechs();
    }

    /// <summary>The definition of type <typeparamref name="T"/> with that id, or null.</summary>
    public T GetDataOrNull<T>(string id) where T : BalanceBaseObject
    {
        if (id == null)
        {
            return null;
        }

        return AllData().OfType<T>().FirstOrDefault(data => data.id == id);
    }

    /// <summary>The craft of any kind (a recipe, a formula, a building order) with that id, or null.</summary>
    public static CraftDefBase GetCraftDefBase(string id) => Me?.GetDataOrNull<CraftDefBase>(id);

    private IEnumerable<BalanceBaseObject> AllData() =>
        itemDefinitions.Cast<BalanceBaseObject>()
            .Concat(fightDefinitions)
            .Concat(craftDefs)
            .Concat(alchemyFormulaDefs)
            .Concat(buildingDefs)
            .Concat(townBuildingDefs)
            .Concat(wgoDefs)
            .Concat(perkDefs)
            .Concat(techDefs)
            .Concat(questDefs)
            .Where(data => data != null);
}

/// <summary>Something the game's data is linked to by the id of its definition.</summary>
public class ObjectLinkedToDefinition<T> where T : BalanceBaseObject
{
    public string id;

    /// <summary>The definition with this object's id, or null when the balance has none.</summary>
    [Newtonsoft.Json.JsonIgnore]
    public T Definition => GameBalance.Me?.GetDataOrNull<T>(id);
}

// ---------------------------------------------------------------------------------------------
// Resources

/// <summary>An amount of one resource (money, a reputation, a flag...).</summary>
public class GameResAtom
{
    public GameResAtom(string type, float value)
    {
        this.type = type;
        this.value = value;
    }

    public string type;
    public float value;
}

/// <summary>A set of resource amounts.</summary>
public class GameRes
{
    public List<GameResAtom> List = new List<GameResAtom>();

    /// <summary>Adds the amount to the resource's atom, making one if there is none yet.</summary>
    public void Add(string type, float value)
    {
        GameResAtom atom = List.FirstOrDefault(each => each.type == type);
        if (atom == null)
        {
            List.Add(new GameResAtom(type, value));
        }
        else
        {
            atom.value += value;
        }
    }

    /// <summary>Whether no resource has an amount other than zero.</summary>
    public bool IsEmpty() => List.All(atom => atom == null || atom.value == 0f);
}

// ---------------------------------------------------------------------------------------------
// Crafts and buildings

/// <summary>An item a craft needs, with its amount.</summary>
public class NeedItemData
{
    public NeedItemData(string id, int count)
    {
        this.id = id;
        this.count = count;
    }

    public string id;
    public int count;
}

/// <summary>An item a craft gives, with its amount (an expression).</summary>
public class ChanceOutputItem
{
    public string id;
    public LazyExpression count;

    /// <summary>Whether the id names a group of items, one of which is given.</summary>
    public bool isStarGroup;
}

/// <summary>What a craft gives: fixed items, and groups from which one item is picked.</summary>
public class CraftOutput
{
    public List<ChanceOutputItem> chanceOutputItems = new List<ChanceOutputItem>();
    public List<List<ChanceOutputItem>> groupChanceOutputItems = new List<List<ChanceOutputItem>>();
}

/// <summary>Anything made from items at a station: what it needs and what it gives.</summary>
public class CraftDefBase : BalanceBaseObject
{
    public List<NeedItemData> needItems = new List<NeedItemData>();
    public CraftOutput outputItems = new CraftOutput();
}

/// <summary>A recipe made at stations: where, how long it takes and whether it waits to be taken out.</summary>
public class CraftDef : CraftDefBase
{
    /// <summary>The stations the craft is made at, by id.</summary>
    public List<string> craftIn = new List<string>();
    public string icon;
    public int mastery;
    public int durationTicks;

    /// <summary>Whether the craft ends by itself once its ticks are done.</summary>
    public bool isAutoFinish;

    /// <summary>Whether the craft is left out of the station's list of crafts.</summary>
    public bool isHidden;
    public bool isNeedsUnlock;

    /// <summary>What must hold at the station (the variable "wgo") for the craft to start there.</summary>
    public LazyExpression condition;
}

public class AlchemyFormulaDef : CraftDefBase
{
}

/// <summary>A build order: what it places, where it is built, and its limit.</summary>
public class BuildingDef : CraftDefBase
{
    public enum BuildAreaChoosingType
    {
        Default,
        ForceSlotBuildId,
    }

    public string tab;
    public string wgoId;
    public string customWgoPlacePreview;
    public List<string> buildsIn = new List<string>();
    public string customBuildAreaId;
    public BuildAreaChoosingType chooseCustomBuildAreaType;
    public bool isNeedsUnlock;
    public int limitMax;
    public LazyExpression currentLimitExpression;

    private string buildResultIcon;
}

public class TownBuildingDef : BalanceBaseObject
{
}

/// <summary>One craft queued at a station, with the items put in for it.</summary>
public class CraftElementBase
{
    public string CraftId { get; set; }

    public List<Item> CraftInput { get; set; } = new List<Item>();
}

public enum CraftComponentStatus
{
    Idle,
    UnfinishedFood,
}

/// <summary>A station's queue of crafts and where it is in it; the running craft takes a tick each frame.</summary>
public class CraftComponent
{
    private List<CraftElementBase> craftElementsQueue = new List<CraftElementBase>();
    private int curCraftQueueIdx = -1;
    private CraftComponentStatus status;
    private int prevQueueCount;
    private bool hasPreFinishUpdate;
    private CraftElementBase lastStartedCraftWithRequirements;
    private int ticksLeft;

    private CraftElementBase Current => curCraftQueueIdx >= 0 && curCraftQueueIdx < craftElementsQueue.Count ? craftElementsQueue[curCraftQueueIdx] : null;

    /// <summary>Starts the craft at the station when none runs there and the craft's condition holds for it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TryStartCraft(WgoData wgo, CraftDef craft)
    {
        if (craft == null || Current != null || (craft.condition != null && !craft.condition.EvaluateBool(wgo)))
        {
            return false;
        }

        var element = new CraftElementBase { CraftId = craft.id };
        craftElementsQueue.Add(element);
        curCraftQueueIdx = craftElementsQueue.Count - 1;
        ticksLeft = craft.durationTicks;
        wgo.OnCraftStart(element);
        return true;
    }

    /// <summary>One tick of the running craft; a craft that ends by itself ends once its ticks are done.</summary>
    public void Tick(WgoData wgo)
    {
        if (Current != null && --ticksLeft <= 0 && GameBalance.Me?.GetDataOrNull<CraftDef>(Current.CraftId)?.isAutoFinish == true)
        {
            FinishCraft(wgo);
        }
    }

    /// <summary>Ends the running craft, takes it off the queue and fires the game's craft-done trigger.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishCraft(WgoData wgo)
    {
        CraftElementBase element = Current;
        if (element == null)
        {
            return;
        }

        craftElementsQueue.Remove(element);
        curCraftQueueIdx = -1;
        wgo.OnCraftEnd(element);
        GlobalEventsSystem.FireTrigger(GlobalEventsSystem.Event.Type.QEventCraftDone, element.CraftId);
    }
}

// ---------------------------------------------------------------------------------------------
// World objects

/// <summary>Which tool a station's action needs.</summary>
public class ToolAction
{
    public ItemType actionableTool;
}

/// <summary>Lets only the listed items, or items of the listed groups, into an inventory.</summary>
public class WhiteListItemFilter
{
    public List<string> itemsIds = new List<string>();
    public List<string> groupsIds = new List<string>();
}

/// <summary>An extra button on a world object: shown while its condition holds, running its expressions.</summary>
public class CustomInteraction
{
    public LazyExpression condition;
    public List<LazyExpression> execution = new List<LazyExpression>();

    /// <summary>The text key of the hint the button shows.</summary>
    public string hint;
}

/// <summary>The definition of a world object: a station, an NPC, a construction site...</summary>
public class WGODef : BalanceBaseObject
{
    /// <summary>What interacting with the object does.</summary>
    public enum InteractionType
    {
        None,
        AddItemFromPlayerHands,
        AddItemFromPlayerHandsToCraft,
        AddItemFromPlayerHandsToCraftAutomate,
        AddItemFromPlayerHandsToCraftAutomateFlexibleAmount,
        Chest,
    }

    /// <summary>The asset the object is drawn with when it is not its own id.</summary>
    public string customAssetId;

    public InteractionType interactionType;
    public string craftIconId;
    public string fuelItemId;
    public string fuelItemId2;
    public List<string> attachedWorkbenchExtensionIds = new List<string>();
    public string talent;
    public bool canInsertZombie;
    public ToolAction toolAction;
    public int craftInventorySize;
    public int inventorySize;
    public WhiteListItemFilter inventoryWhiteList;
    public bool isAutoCrafter;
    public LazyExpression autocraftTickDuration;
    public string sfxOnActionTick;
    public CustomInteraction customInteraction;
    public CustomInteraction customInteraction2;
    public LazyExpression replaceToWgoOnDie;
    public int techRed;
    public int techGreen;
    public int techBlue;
    public int townQuality;
    public string npcLifeSimGroup;
    public string npcLifeSimHome;
    public bool isMovable;

    /// <summary>The resource that holds the player's reputation with this NPC.</summary>
    public string repResName;

    /// <summary>The asset id an object of this kind is drawn with.</summary>
    public string ResolveAssetId(string id) => string.IsNullOrEmpty(customAssetId) ? id : customAssetId;
}

// ---------------------------------------------------------------------------------------------
// Perks

public class PerkDef : BalanceBaseObject
{
    public bool isHidden;
    public GameRes setGameResOnRemove = new GameRes();
    public GameRes addGameResOnRemove = new GameRes();
    public List<LazyExpression> onRemoveExpressions = new List<LazyExpression>();
}

/// <summary>A perk the player has on.</summary>
public class PerkData
{
    public string id;
}

// ---------------------------------------------------------------------------------------------
// Techs

public enum TechTreeTab
{
    Downwards,
}

public enum TechDefType
{
    Common,
}

public enum TechLockType
{
    None,
}

/// <summary>A node of the tech tree: where it sits, what it costs and what it unlocks.</summary>
public class TechDef : BalanceBaseObject
{
    // Set once the techs have been linked into a tree.
    private static bool isInitialized;

    public TechTreeTab tab;
    public List<string> parents = new List<string>();

    private float posX;
    private float posY;
    private int redSpheresPrice;
    private int greenSpheresPrice;
    private int blueSpheresPrice;

    public string customIconId;
    public bool availableAtStart;
    public bool hiddenAtStart;
    public TechDefType techDefType;
    public TechLockType techLockType;
    public GameRes wgoRepLock = new GameRes();
    public GameRes districtReputationLock = new GameRes();
    public List<string> craftsAfterUnlock = new List<string>();
    public List<string> alchemyFormulasAfterUnlock = new List<string>();
    public List<string> buildingsAfterUnlock = new List<string>();
    public List<string> townBuildingsAfterUnlock = new List<string>();
    public List<string> perksAfterUnlock = new List<string>();
    public GameRes addGameResAfterUnlock = new GameRes();
    public GameRes setGameResAfterUnlock = new GameRes();
    public List<LazyExpression> expressionsAfterUnlock = new List<LazyExpression>();

    /// <summary>The rows shown under the node for what it unlocks.</summary>
    public List<LinkedEntityWidgetData> linkedEntityWidgetDatas = new List<LinkedEntityWidgetData>();

    /// <summary>The techs named in <see cref="parents"/>, once linked (built on each load, never copied).</summary>
    [System.NonSerialized]
    public List<TechDef> parentDefinitionList = new List<TechDef>();

    /// <summary>The techs that name this one as a parent, once linked (built on each load, never copied).</summary>
    [System.NonSerialized]
    public List<TechDef> childDefinitionList = new List<TechDef>();

    /// <summary>Links every tech of the balance into the tree, afresh.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void InitTechs()
    {
        List<TechDef> techs = GameBalance.Me?.techDefs ?? new List<TechDef>();
        foreach (TechDef tech in techs)
        {
            tech.parentDefinitionList.Clear();
            tech.childDefinitionList.Clear();
        }

        foreach (TechDef tech in techs)
        {
            tech.InitTechDef();
        }

        isInitialized = true;
    }

    /// <summary>Links this tech to the parents it names, and to them as their child.</summary>
    private void InitTechDef()
    {
        foreach (string parentId in parents)
        {
            TechDef parent = GameBalance.Me?.GetDataOrNull<TechDef>(parentId);
            if (parent == null || parentDefinitionList.Contains(parent))
            {
                continue;
            }

            parentDefinitionList.Add(parent);
            if (!parent.childDefinitionList.Contains(this))
            {
                parent.childDefinitionList.Add(this);
            }
        }
    }
}

/// <summary>What the player has unlocked: crafts and buildings, by id.</summary>
public class KnowledgeSystem
{
    public List<string> unlockedCrafts = new List<string>();
    public List<string> unlockedBuildings = new List<string>();
    public List<string> unlockedTechs = new List<string>();

    public void UnlockCraft(string id)
    {
        if (!unlockedCrafts.Contains(id))
        {
            unlockedCrafts.Add(id);
        }
    }

    public void UnlockBuilding(string id)
    {
        if (!unlockedBuildings.Contains(id))
        {
            unlockedBuildings.Add(id);
        }
    }
}

// ---------------------------------------------------------------------------------------------
// Conditional looks of a world object's parts

public enum ConditionalEventType
{
    HOLDED_ITEMS,
    RESOURCE,
    CRAFT_WP,
    PARAM,
}

public enum ComparisonOperator
{
    LESS,
    LESS_OR_EQUAL,
    EQUAL,
    GREATER_OR_EQUAL,
    GREATER,
}

/// <summary>A condition a conditional look is switched by.</summary>
public interface IConditionalDrawerCondition
{
}

/// <summary>Holds when the object holds a number of one item.</summary>
public class ItemCountCondition : IConditionalDrawerCondition
{
    public string itemId;
    public ComparisonOperator comparison;
    public int targetCount;
}

/// <summary>Holds when the object holds a number of items of one group.</summary>
public class ItemGroupCountCondition : IConditionalDrawerCondition
{
    public string itemGroupId;
    public ComparisonOperator comparison;
    public int targetCount;
}

/// <summary>Holds when one of the object's resources compares to a value.</summary>
public class GameResCondition : IConditionalDrawerCondition
{
    public string gameResId;
    public ComparisonOperator comparison;
    public float targetValue;
}

public enum WorkConditionType
{
    HasRecipe,
    HasWorker,
}

/// <summary>Holds when the station has a recipe set or a worker at it.</summary>
public class WorkCondition : IConditionalDrawerCondition
{
    public WorkConditionType conditionType;
}

public enum ExpectedCraftStatus
{
    InProgress,
}

/// <summary>Holds when the station's craft is in the expected state.</summary>
public class CraftStatusCondition : IConditionalDrawerCondition
{
    public ExpectedCraftStatus expectedStatus;
}

/// <summary>One condition and what its answer switches.</summary>
[System.Serializable]
public class ConditionalDrawerRule
{
    public IConditionalDrawerCondition condition;
    public List<SetActiveAction> actions = new List<SetActiveAction>();
}

/// <summary>The conditional looks of a world object's part.</summary>
public class ConditionalDrawer : UnityEngine.MonoBehaviour
{
    public List<ConditionalDrawerRule> Rules { get; } = new List<ConditionalDrawerRule>();

    /// <summary>Each frame, switches each rule's targets by its condition on the object shown; a condition the stand-in cannot answer leaves them as they are.</summary>
    private void Update()
    {
        WgoData data = GetComponentInParent<Wgo>()?.Data;
        if (data == null)
        {
            return;
        }

        foreach (ConditionalDrawerRule rule in Rules)
        {
            bool? holds = rule.condition switch
            {
                ItemCountCondition item => Compare(data.inventory?.Data.Inventory.Where(held => held.id == item.itemId).Sum(held => held.Count) ?? 0, item.comparison, item.targetCount),
                ItemGroupCountCondition group => Compare(data.inventory?.Data.Inventory.Where(held => held.Definition?.groupsIds.Contains(group.itemGroupId) == true).Sum(held => held.Count) ?? 0, group.comparison, group.targetCount),
                GameResCondition res => Compare(data.GetGameRes(res.gameResId), res.comparison, res.targetValue),
                CraftStatusCondition _ => data.CurrentCraft != null,
                _ => null,
            };
            if (holds is bool answer)
            {
                rule.actions.ForEach(action => action.Apply(answer));
            }
        }
    }

    private static bool Compare(float value, ComparisonOperator comparison, float target) => comparison switch
    {
        ComparisonOperator.LESS => value < target,
        ComparisonOperator.LESS_OR_EQUAL => value <= target,
        ComparisonOperator.EQUAL => value == target,
        ComparisonOperator.GREATER_OR_EQUAL => value >= target,
        _ => value > target,
    };
}
