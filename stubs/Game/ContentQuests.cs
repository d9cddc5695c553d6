// Stand-in for the game's quests: their definitions, the save's quest states, the checks a quest is
// finished by, the quest tree's connector lines, and the data of a spoken phrase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public enum QuestStatus
{
    NotStarted,
    Available,
    InProgress,
    Completed,
    Cancelled,
}

/// <summary>One thing a quest phrase asks of the player.</summary>
public class QuestPhraseRequirement
{
    /// <summary>How it is asked: taken, shown, a day, or something completed.</summary>
    public enum Requirement
    {
        has,
        show,
        day,
        completed,
    }

    /// <summary>What it is about.</summary>
    public enum Entity
    {
        item,
        gameRes,
        day,
        order,
    }

    public Requirement requirement;
    public Entity entity;
    public ItemCount itemCount;
    public GameResAtom gameResAtom;

    /// <summary>The number of the weekday.</summary>
    public int dayNumber;

    public string order;
}

/// <summary>How a quest is finished: by a phrase (with what it asks) or by a trigger.</summary>
public class QuestFinishCheck
{
    public string phrase = "";
    public bool hasTrigger;
    public List<QuestPhraseRequirement> phraseReqs = new List<QuestPhraseRequirement>();

    /// <summary>Whether the player meets every requirement of the phrase.</summary>
    public bool IsReadyToFinish() => phraseReqs.All(IsMet);

    private static bool IsMet(QuestPhraseRequirement requirement)
    {
        if (requirement == null)
        {
            return true;
        }

        switch (requirement.entity)
        {
            case QuestPhraseRequirement.Entity.item:
                ItemCount wanted = requirement.itemCount;
                return wanted == null || CountCarried(MainGame.PlayerData?.Inventory?.Data?.Inventory, wanted.itemId) >= wanted.count;
            case QuestPhraseRequirement.Entity.gameRes:
                GameResAtom atom = requirement.gameResAtom;
                return atom == null || PlayerRes(atom.type) >= atom.value;
            case QuestPhraseRequirement.Entity.day:
                return requirement.dayNumber == MainGame.Instance?.GameSave?.environmentData?.CurrentDayNumber;
            default:
                // No record of completed orders is kept here, so an order is never done.
                return false;
        }
    }

    /// <summary>How many of the item the list holds, bags included.</summary>
    private static int CountCarried(List<Item> items, string itemId)
    {
        if (items == null)
        {
            return 0;
        }

        return items.Where(item => item != null)
            .Sum(item => (item.id == itemId ? item.Count : 0) + CountCarried(item.Inventory, itemId));
    }

    /// <summary>The player's amount of a resource, read through the player data's GetRes(string).</summary>
    private static float PlayerRes(string id)
    {
        PlayerData player = MainGame.PlayerData;
        MethodInfo getRes = player?.GetType().GetMethod("GetRes", new[] { typeof(string) });
        return getRes != null ? Convert.ToSingle(getRes.Invoke(player, new object[] { id })) : 0f;
    }
}

/// <summary>The definition of a quest.</summary>
public class QuestDef : BalanceBaseObject
{
    /// <summary>The NPC the quest belongs to.</summary>
    public string wgoNpcId;

    public string iconId;
    public int phase;
    public List<LazyExpression> execExpressionsStart = new List<LazyExpression>();
    public List<LazyExpression> execExpressionsFinish = new List<LazyExpression>();
    public QuestFinishCheck finishCheck = new QuestFinishCheck();

    /// <summary>The reward shown for the quest.</summary>
    public GameRes repVisualisationRes = new GameRes();

    /// <summary>The quests that must be completed before this one opens; the quest book hangs it under them.</summary>
    public List<string> parentQuestIds = new List<string>();

    /// <summary>The quest's cell in the quest book, when it has one.</summary>
    public Vector2Int treeCell;

    public bool hasTreeCell;
}

/// <summary>The save's state of one quest.</summary>
public class QuestData
{
    public string id;
    public QuestStatus status;

    /// <summary>Where the quest book draws the quest, the quests it also hangs under, and whether a later step covers it.</summary>
    public Vector2Int treeCell;

    public List<string> treeParents = new List<string>();
    public bool hiddenInTree;
}

/// <summary>The quests a save holds.</summary>
public class QuestCollection
{
    public List<QuestData> quests = new List<QuestData>();
}

/// <summary>The save's quests.</summary>
public class QuestSystemData
{
    public QuestCollection questCollection = new QuestCollection();

    /// <summary>
    /// Readies the saved quests for play: a quest whose definition the balance no longer has is
    /// dropped, and every defined quest the save does not know yet is added, not started.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PrepareForGame()
    {
        List<QuestDef> defs = GameBalance.Me?.questDefs ?? new List<QuestDef>();
        List<QuestData> quests = questCollection.quests;
        quests.RemoveAll(quest => quest == null || defs.All(def => def?.id != quest.id));
        foreach (QuestDef def in defs.Where(def => def != null && quests.All(quest => quest.id != def.id)))
        {
            quests.Add(new QuestData { id = def.id, status = QuestStatus.NotStarted });
        }
    }

    /// <summary>Starts a quest not started yet, running its start expressions.</summary>
    public void StartQuest(string id) => Move(id, QuestStatus.InProgress, def => def.execExpressionsStart);

    /// <summary>Completes a quest in progress, running its finish expressions.</summary>
    public void CompleteQuest(string id) => Move(id, QuestStatus.Completed, def => def.execExpressionsFinish);

    private void Move(string id, QuestStatus to, Func<QuestDef, List<LazyExpression>> expressions)
    {
        QuestData quest = questCollection.quests.Find(each => each.id == id);
        QuestStatus from = to == QuestStatus.InProgress ? QuestStatus.NotStarted : QuestStatus.InProgress;
        if (quest == null || !(quest.status == from || (to == QuestStatus.InProgress && quest.status == QuestStatus.Available)))
        {
            return;
        }

        quest.status = to;
        foreach (LazyExpression expression in expressions(GameBalance.Me?.GetDataOrNull<QuestDef>(id) ?? new QuestDef()))
        {
            expression.Evaluate();
        }
    }
}

public enum QuestTreeConnectorType
{
    Line,
}

/// <summary>One piece of a quest tree connector line.</summary>
public class QuestTreeConnectorElement : MonoBehaviour
{
    public UnityEngine.UI.Image image;
}

/// <summary>The line between two quests of the quest tree.</summary>
public class QuestTreeConnector : MonoBehaviour
{
    private QuestTreeConnectorElement angleDownLeft;
    private QuestTreeConnectorElement angleDownRight;
    private QuestTreeConnectorElement verticalDown;

    public QuestTreeConnectorType ConnectorType { get; set; }

    /// <summary>Draws the line down to the child's element: its pieces are shown (nothing is rendered here).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Draw(LazyScrollableElement child, bool isBackground)
    {
        foreach (QuestTreeConnectorElement element in new[] { angleDownLeft, angleDownRight, verticalDown })
        {
            if (element != null)
            {
                element.gameObject.SetActive(true);
            }
        }
    }
}

/// <summary>A line spoken in a speech bubble, with how the bubble shows it.</summary>
public class PhraseData
{
    public PhraseData(bool isPlayer, WgoData speaker, string text, Action onEnded, Action onSkipped, Enum bubbleType,
        Enum cornerPosition, float duration, bool canBeSkipped)
    {
        this.isPlayer = isPlayer;
        this.speaker = speaker;
        this.text = text;
        this.onEnded = onEnded;
        this.onSkipped = onSkipped;
        this.bubbleType = bubbleType;
        this.cornerPosition = cornerPosition;
        this.duration = duration;
        this.canBeSkipped = canBeSkipped;
    }

    public bool isPlayer;
    public WgoData speaker;
    public string text;
    public Action onEnded;
    public Action onSkipped;

    /// <summary>The bubble's kind (a SpeechBubbleType).</summary>
    public Enum bubbleType;

    /// <summary>The corner the bubble is forced to (a UIBasicBubble.ForceCornerPosition).</summary>
    public Enum cornerPosition;

    /// <summary>How long the bubble shows, in seconds; 0 for as long as the text needs.</summary>
    public float duration;

    public bool canBeSkipped;
}
