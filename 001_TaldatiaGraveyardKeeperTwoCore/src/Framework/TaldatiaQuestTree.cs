using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Colours the quest tree's connection lines that lead into a quest with a
    /// line colour of its own.
    /// </summary>
    internal static class TaldatiaQuestTree
    {
        /// <summary>
        /// Reached through Harmony, since the parts of the connector are not public; the field is
        /// named by its string.
        /// </summary>
        private static readonly HarmonyLib.AccessTools.FieldRef<QuestTreeConnector, QuestTreeConnectorElement> _angleDownLeft
            = HarmonyLib.AccessTools.FieldRefAccess<QuestTreeConnector, QuestTreeConnectorElement>("angleDownLeft");

        private static readonly HarmonyLib.AccessTools.FieldRef<QuestTreeConnector, QuestTreeConnectorElement> _angleDownRight
            = HarmonyLib.AccessTools.FieldRefAccess<QuestTreeConnector, QuestTreeConnectorElement>("angleDownRight");

        private static readonly HarmonyLib.AccessTools.FieldRef<QuestTreeConnector, QuestTreeConnectorElement> _verticalDown
            = HarmonyLib.AccessTools.FieldRefAccess<QuestTreeConnector, QuestTreeConnectorElement>("verticalDown");

        /// <summary>
        /// Colours one connector line if its quest has a line colour, and leaves
        /// it alone if not.
        /// </summary>
        internal static void TintLine(QuestTreeConnector line, LazyScrollableElement child, bool isBackground)
        {
            // Background lines, other connector types, and quests with no line colour are all left
            // with the game's colour.
            if (isBackground || line.ConnectorType != QuestTreeConnectorType.Line
                || child?.Data is not QuestTreeElementWidgetData { questData: { } quest }
                || TaldatiaQuests.LineColorOf(quest.id) is not { } colorOf)
            {
                return;
            }

            // The colour function comes from the plugin; a throw is kept inside this line, so the
            // rest of the tree still draws.
            TaldatiaSafe.Run(
                () =>
                {
                    Color color = colorOf();

                    // A part of the connector that is missing is skipped.
                    Tint(_angleDownLeft(line), color);
                    Tint(_angleDownRight(line), color);
                    Tint(_verticalDown(line), color);
                },
                $"TaldatiaQuestTree|Coloring the quest tree line into '{quest.id}'");
        }

        private static void Tint(QuestTreeConnectorElement element, Color color)
        {
            if (element != null)
            {
                element.image.color = color;
            }
        }
    }
}
