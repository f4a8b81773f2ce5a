namespace DealOrNoDeal
{
    /// <summary>
    /// States of one game session in GameManager; TelevisionHost and Idle block input.
    /// </summary>
    public enum GameState
    {
        Introduction,
        InitialChoice,
        OpenCases,
        BankerOffer,
        KeepOrSwapBriefcases,
        GameResult,
        EndGame,
        TelevisionHost,
        Idle
    }
}
