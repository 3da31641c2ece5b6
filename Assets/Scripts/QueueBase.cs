/*
 * An abstract base for players and editors of frame-stamped queue data. While isStart is set,
 * Update calls the subclass's Perform and then advances frame. Data stamped with a frame can
 * therefore act once playback reaches it. Subclasses supply the array through GetQueueData and
 * SetQueueData, and the generic Insert and Delete rebuild that array around the entries flagged
 * selected.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays frame-stamped queue data: frame counts up at framePerSecond while isStart is set.
/// </summary>
public abstract class QueueBase : MonoBehaviour {
	public float frame = 0;
	public float framePerSecond = 60;
	public bool isStart = false;
	[HideInInspector]
	public QueueDataBase previousQueueData = null;

	protected virtual void Start () {
		frame = 0;
		previousQueueData = null;
	}

	protected virtual void Update () {
		if( !isStart )
			return;
		Perform();
		// Perform runs before the advance, so the first playing frame sees frame 0; at 60 fps with
		// framePerSecond 60, frame grows by 1 per rendered frame.
		frame += Time.deltaTime * framePerSecond;
	}

	public abstract QueueDataBase[] GetQueueData();
	protected abstract void SetQueueData<QueueDataType>(QueueDataType[] queueDataArray) where QueueDataType : QueueDataBase;
	public abstract void Perform (QueueDataBase current, QueueDataBase previous);
	protected abstract void Perform();
	public abstract void Insert();
	public abstract void Delete();

	// A blank entry goes in front of every selected entry.
	protected void Insert<QueueDataType>() where QueueDataType : QueueDataBase, new() {
		QueueDataBase[] data = GetQueueData();
		if( data == null )
			return;
		List<QueueDataType> list = new List<QueueDataType>();
		for( int i = 0; i < data.Length; ++i ) {
			if( data[i].selected )
				list.Add( new QueueDataType() );
			// For data [A, B, C] with B selected the result is [A, blank, B, C]; B stays selected
			// and the blank does not.
			list.Add( data[i] as QueueDataType );
		}
		SetQueueData( list.ToArray() );
	}

	protected void Delete<QueueDataType>() where QueueDataType : QueueDataBase {
		QueueDataBase[] data = GetQueueData();
		if( data == null )
			return;
		List<QueueDataType> list = new List<QueueDataType>();
		for( int i = 0; i < data.Length; ++i ) {
			if( !data[i].selected )
				list.Add( data[i] as QueueDataType );
		}
		SetQueueData( list.ToArray() );
	}
}
