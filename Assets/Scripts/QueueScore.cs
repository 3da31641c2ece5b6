/*
 * Turns timed score entries into falling notes on three lanes. The selected queue data array is
 * paired with an isDone array that is sized in Start. Each Update after start, while the game
 * sequence is Normal, Perform picks at most one entry whose offset frame has been reached and is
 * not yet done. It then spawns a note for each colour flag that entry has set. The frame counter
 * keeps advancing in every sequence. DoneNote marks every passed entry as consumed, and
 * UpdateBonusNote destroys every live note when a bonus level is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class QueueScore : QueueBase {
	static QueueScore mInstance;
	/// <summary>
	/// Looked up lazily and cached. It stays null while no QueueScore exists in the scene.
	/// </summary>
	public static QueueScore sharedInstance {
		get {
			if ( mInstance == null ) {
				mInstance = FindObjectOfType<QueueScore>();
			}
			return mInstance;
		}
	}

	public float offsetFrame = 0.0f;
	public NoteObject[] notePrefabs;
	public Transform noteParent;
	[HideInInspector]
	public LinkedList<NoteController>[] allNotes;
	public QueueDataScores[] queueDataScores;
	public int queueDataScoresIndex = 0;

	/// <summary>
	/// Parallel to GetQueueData(): entry i is true once queue entry i has spawned its notes or been
	/// skipped by DoneNote.
	/// </summary>
	private bool[] isDone;
	/// <summary>
	/// Indexed by bonus level minus one, so the order must follow GameBonusLevel after Normal: the first
	/// bonus level uses entry 0.
	/// </summary>
	public string[] bonusNoteNames = new string[]{
		"Note_copper@2x",
		"Note_silver@2x",
		"Note_gold@2x",
		"Note_rainbow@2x"
	};

	// Editor
	[FileFolderString( OpenPanelStyle.Folder )]
	public string toolsFolder = "Tools";
	[FileFolderString( OpenPanelStyle.File, "xml" )]
	public string sourceXml = "ImportWork/gaogao_music.xml";
	[FileFolderString( OpenPanelStyle.File, "xml" )]
	public string interimXml = "ImportWork/ImportInterimMusic.xml";
	[FileFolderString( OpenPanelStyle.Folder )]
	public string destinationJSONFolder = "ImportWork";
	[FileFolderString( OpenPanelStyle.Folder )]
	public string sourceJSONFolder = "ImportWork";

	/// <summary>
	/// Built in Awake so the lists exist before SetScore can add to them.
	/// </summary>
	private void Awake() {
		allNotes = new LinkedList<NoteController>[] {
			new LinkedList<NoteController>(),
			new LinkedList<NoteController>(),
			new LinkedList<NoteController>()
		};
	}

	protected override void Start () {
		base.Start ();

		var data = GetQueueData();
		if( data == null )
			return;

		isDone = new bool[data.Length];
		for( int i = 0; i < isDone.Length; ++i )
			isDone[i] = false;
	}

	public override QueueDataBase[] GetQueueData(){
		return queueDataScores[queueDataScoresIndex].queueDataScore;
	}

	protected override void SetQueueData<QueueDataType>(QueueDataType[] queueDataArray){
		queueDataScores[queueDataScoresIndex].queueDataScore = ( queueDataArray as QueueDataScore[] );
	}

	public override void Insert(){
		base.Insert<QueueDataScore>();
	}

	public override void Delete(){
		base.Delete<QueueDataScore>();
	}

	void SetScore(bool create, int index) {
		if (create == false)
			return;

		// Spawns the lane's prefab under noteParent at unit scale, then anchors it to that lane's
		// anchor object.
		GameObject o = Instantiate( notePrefabs[index].prefab, Vector3.zero, Quaternion.identity ) as GameObject;
		o.transform.parent = noteParent;
		o.transform.localScale = Vector3.one;

		UISprite sprite = o.GetComponent<UISprite>();
		sprite.SetAnchor( notePrefabs[index].anchor.gameObject, 18, 500, -18, 500 );
		sprite.UpdateAnchors();

		if( GameController.sharedInstance.currentBonusLevel != GameBonusLevel.Normal )
		{
			// The enum value minus one picks the sprite, so a bonus level whose value is 1 uses
			// "Note_copper@2x".
			sprite.spriteName = bonusNoteNames[ (int)GameController.sharedInstance.currentBonusLevel - 1 ];
		}
		OptionTag opTag = o.GetComponent<OptionTag>();
		opTag.bonusLevel = GameController.sharedInstance.currentBonusLevel;

		NoteController n = o.GetComponent<NoteController>();
		// The note keeps a reference to its own lane list, so the list and the note point at each
		// other.
		n.list = allNotes[index];
		allNotes[index].AddLast( n );
	}

	/// <summary>
	/// Does nothing if the entry is not a QueueDataScore or is the same object as the last one
	/// performed. Otherwise it spawns one note per set flag, so up to three notes come from one
	/// entry.
	/// </summary>
	public override void Perform (QueueDataBase current, QueueDataBase previous) {
		QueueDataScore p = current as QueueDataScore;
		if( p == null )
			return;
		if( current == previous )
			return;

		SetScore( p.red, 0 );
		SetScore( p.yellow, 1 );
		SetScore( p.blue, 2 );
	}

	protected override void Perform()
	{
		QueueDataBase[] data = GetQueueData();
		if( data == null )
			return;

		QueueDataBase newScore = null;
		// Scans from the last entry down and stops at the first entry whose shifted frame is
		// negative. It takes only the highest-indexed due entry that is not yet done. Example:
		// with entries at frames 10 and 20, offset 0 and frame 25, index 1 fires on this call and
		// index 0 on the next.
		for( int i = data.Length - 1; i >= 0; --i )
		{
			float f = data[i].frame + offsetFrame;
			if( f < 0.0f )
				break;
			if( f <= frame )
			{
				if( ! isDone[i] ) 
				{
					isDone[i] = true;
					newScore = data[i];
					break;
				}
			}
		}

		if( newScore == null )
			return;

		Perform(newScore, previousQueueData);
		// Remembered so the same entry object is not performed twice in a row.
		previousQueueData = newScore;
	}

	protected override void Update () {
		if( !isStart )
			return;

		// Notes spawn only in the Normal sequence, but the frame below still advances. Entries
		// that come due during other sequences are picked up later, one per Update, unless
		// DoneNote marks them first.
		if( GameController.sharedInstance.sequence == GameSequence.Normal )
			Perform();

		frame += Time.deltaTime * framePerSecond;
	}

	/// <summary>
	/// Has no effect at the Normal level. Otherwise it destroys every live note on every lane.
	/// </summary>
	public void UpdateBonusNote() {
		if ( GameController.sharedInstance.currentBonusLevel == GameBonusLevel.Normal )
			return;

		for ( int i = 0; i < allNotes.Length; i ++ ) {
			foreach ( NoteController note in allNotes[i] ) {
				Destroy( note.gameObject );
			}
			// The list is cleared after the loop, because removing items while enumerating a
			// LinkedList would throw.
			allNotes[i].Clear();
		}
	}

	/// <summary>
	/// Marks every entry whose shifted frame is strictly before the current frame as done, so
	/// Perform will never spawn it. Unlike Perform, it does not stop at negative frames.
	/// </summary>
	public void DoneNote() {
		QueueDataBase[] data = GetQueueData();
		if( data == null )
			return;
		
		for( int i = 0; i < data.Length; ++i )
		{
			float f = data[i].frame + offsetFrame;
			if( f < this.frame )
			{
				if( ! isDone[i] ) 
				{
					isDone[i] = true;
				}
			}
		}
	}
}
