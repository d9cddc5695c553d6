/*
 * Tracks the game's cinematic bars and whether this code raised them. TryShowBars raises them only
 * when they are down and marks them as ours, and HideBars lowers them and drops the mark. IsUp
 * clears the mark whenever it finds the bars down or hiding, so ownership never outlives the bars.
 * IsRunning treats bars raised elsewhere, or player control taken for a cinematic, as a scene in
 * progress.
 */
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaStoryScene
    {
        private static readonly AccessTools.FieldRef<UICinematic, System.Boolean> _barsHiding = TaldatiaReflection.TryField<UICinematic, System.Boolean>("isAnimatingDisabling");
        /// <summary>
        /// True only while bars raised by TryShowBars are up. HideBars, Reset and IsUp clear it.
        /// </summary>
        private static System.Boolean _barsOurs;

        internal static System.Boolean BarsUp
        {
            get
            {
                UICinematic bars = Bars();
                return bars is not null && IsUp(bars);
            }
        }

        internal static System.Boolean BarsAreOurs => BarsUp && _barsOurs;

        internal static System.Boolean IsRunning
        {
            get
            {
                // Bars up but not raised here count as a running scene.
                if (BarsUp && !_barsOurs)
                {
                    return true;
                }
                PlayerController controller = MainGame.PlayerController;
                // Otherwise a scene is running when a player exists and cinematic control is
                // disabled. With no player the result is false.
                return controller is not null && !controller.IsControlEnabledByType(TakenControlType.Cinematic);
            }
        }

        internal static System.Boolean GameHasPlayer(params TakenControlType[] ignored) => TaldatiaPlayerControl.IsTakenByGame(ignored);


        internal static System.Boolean TryShowBars(System.Action then)
        {
            var shown = false;
            TaldatiaSafe.Run(() =>
                {
                    UICinematic bars = Bars();
                    // Fails when there are no bars or they are already up, so bars raised
                    // elsewhere are never claimed.
                    if (bars == null || IsUp(bars))
                    {
                        return;
                    }
                    bars.EnableCinematic(then, false);
                    // Set only after EnableCinematic returns, so if it throws, the wrapped run
                    // leaves both flags false.
                    _barsOurs = true;
                    shown = true;
                }, "TaldatiaStoryScene|Showing the cinematic bars"
            );
            return shown;
        }

        internal static void HideBars()
        {
            _barsOurs = false;
            TaldatiaSafe.Run(() => Bars()?.DisableCinematic(null, false), "TaldatiaStoryScene|Hiding the cinematic bars");
        }

        internal static void Reset() => _barsOurs = false;

        private static UICinematic Bars()
        {
            UICinematic bars = LazyBearTechnology.LazyUI.Get<UICinematic>();
            // The second test is Unity's object truth check, so a destroyed component also counts
            // as missing.
            return bars is not null && bars ? bars : null;
        }

        private static System.Boolean IsUp(UICinematic bars)
        {
            // Active bars playing their hide animation count as down. If the reflected field is
            // missing, being active is enough.
            var up = bars.gameObject.activeSelf && (_barsHiding == null || !_barsHiding(bars));
            if (!up)
            {
                _barsOurs = false;
            }
            return up;
        }

    }
}
