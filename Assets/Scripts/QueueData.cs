/*
 * Serializable queue entries: a frame stamp and a selection flag, plus red, yellow and blue lane
 * flags.
 */
using System;

[Serializable]
public class QueueDataBase {
	public float	frame;
	public bool		selected;
}

[Serializable]
public class QueueDataScore : QueueDataBase {
	public bool		red;
	public bool		yellow;
	public bool		blue;
}

[Serializable]
public class QueueDataScores {
	public QueueDataScore[]	queueDataScore;
}
