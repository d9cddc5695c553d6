/*
 * Plain settable data describing a mod's group, description, author and links. ShowInGroup starts
 * true and every other property starts null until the mod sets it.
 */
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Where a mod sits on the settings dialog.</summary>
    public sealed class TaldatiaModInfo
    {
        public string ModGroupName { get; set; }
        public string ModGroupId { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public string NexusLink { get; set; }
        public string SteamWorkshopLink { get; set; }
        public string ThunderstoreLink { get; set; }
        public string WebsiteLink { get; set; }
        public bool ShowInGroup { get; set; } = true;
    }
}
