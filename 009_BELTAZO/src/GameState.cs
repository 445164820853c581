/*
 * Holds per-game flags for whether the game and its mod run.
 */
namespace BELTAZO
{
    public class GameState
    {
        public bool IsGameRunning { get; set; }
        public bool IsModRunning { get; set; }
    }

}
