// Stand-in for the game engine library (LazyBearTechnology): input state and the other types the
// plug-in files use.
namespace LazyBearTechnology
{
    public static class LazyInput
    {
        /// <summary>Whether the last input came from a gamepad.</summary>
        public static bool IsGamepadActive { get; set; }
    }
}
