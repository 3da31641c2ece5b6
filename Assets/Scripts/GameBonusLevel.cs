/// <summary>
/// Indexes scoreTable.multipliers; QueueScore.bonusNoteNames is indexed by level - 1.
/// </summary>
public enum GameBonusLevel { Normal, Level1, Level2, Level3, Special, }
