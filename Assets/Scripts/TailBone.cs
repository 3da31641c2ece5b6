/*
 * Simulates one tail bone as a Verlet point at its tip, stored in current and previous. The point
 * is moved by stiffness, drag, spring and gravity, kept at the rest length from the bone's pivot,
 * and pushed out of colliders and the ground plane at y=0. The bone is then rotated so that its
 * axis points at the tip. UpdateTail is called from elsewhere with a dance flag, and blend sets
 * how far the result moves from the incoming rotation toward the simulated one. Awake captures the
 * rest local rotation; Start captures the length and the starting tip position.
 */
using UnityEngine;

public class TailBone : MonoBehaviour
{
	/// ボーンのローカル方向
	public Vector3 boneAxis = new Vector3(-1f, 0f, 0f);

	/// すり抜け防止の当り判定
	public float radius = 0.05f;

	/// 地面用当り判定
	public float groundRadius = 0.05f;

	/// ばね係数
	public float stiffness = 0.01f;

	/// 空気抵抗
	public float drag = 0.4f;

	/// 大まかな方向性
	public Vector3 spring = new Vector3(0f,-0.0001f,0f);

	/// 子ボーン
	public Transform child;
	/// もしあれば衝突対象
	public TailCollider1[] colliders;

	/// 躍った時のブレンド割合
	public float blendMax = 0.9f;
	/// 切り替え速度
	public float blendSpeed = 1f;

	/// 重たさっぽさ
	public Vector3 gravity = new Vector3(0f,-0.01f,0f);

	private float length;

	[HideInInspector]
	public Quaternion localRotation; // visual用
	private Vector3 current;
	private Vector3 previous;
	private Quaternion original;
	
	private Transform trs;
	
	private float blend;


	public Color colorGizmos = Color.yellow;


	void Awake()
	{
		trs = transform;
		localRotation = trs.localRotation;
	}

	void Start()
	{
		length = Vector3.Distance(trs.position, child.position) / trs.lossyScale.x;

		current = child.position;
		previous = child.position;

		lastRotation = trs.localRotation;

		blend = 0;
	}

	public float lossyRadius 
	{
		get { return radius * transform.lossyScale.x; }
	}

	private Quaternion lastRotation = Quaternion.identity;

	public void UpdateTail(bool isDance)
	{
		// 落下時、ビルド時は処理が乱れるので特殊処理
		if (Time.timeScale < 0.25f || Time.deltaTime < 0.001f)
		{
			trs.localRotation = lastRotation;
			return;
		}

		original = trs.rotation;

		if (isDance)
			blend = Mathf.Min(blend + blendSpeed * Time.deltaTime, blendMax);
		else
			blend = Mathf.Max(blend - blendSpeed * Time.deltaTime, 0);

		// Resetting to the rest local rotation first makes trs.rotation below reflect the parent's
		// current pose.
		trs.localRotation = Quaternion.identity * localRotation;

		var time = Time.deltaTime * Time.deltaTime;
		// Forces are divided by dt² here and multiplied by dt² in the position step, so stiffness,
		// drag and spring act as fixed per-step displacements. Gravity alone is not divided, so
		// its effect shrinks with dt².
		var force = trs.rotation * (boneAxis * stiffness) / time;
		force += (previous - current) * drag / time;
		force += spring / time;
		force += gravity;
		var last = current;

		// A Verlet step: the new position is current plus the last movement (current minus
		// previous) plus force times dt².
		current = current - previous + current + force * time;
		// Projects the tip back onto the sphere of radius length around the pivot.
		current = ((current - trs.position).normalized * length) + trs.position;

		// 当り判定用のオフセット
		var offset = lossyRadius;

		// 当り判定
		float r;
		for (int i = 0; i < colliders.Length; i++) {
			if (colliders[i] is TailCollider3) {
				// 手に対してだけ豊富な当たり判定
				var col = colliders[i] as TailCollider3;
				r = col.lossyRadius + offset;
				var pos = col.transform.position + col.transform.rotation * col.offset;
				// A TailCollider3 sphere is centred at its transform plus its rotated offset. A
				// tip within the collider radius plus the tail radius is pushed out to that
				// distance and then projected back to length.
				if (Vector3.Distance(current, pos) <= r) {
					var nomal = (current - pos).normalized;
					current = pos + nomal * r;
					current = ((current - trs.position).normalized * length) + trs.position;
				}
			}
			else if (colliders[i] is TailCollider2) {
				// 尻尾食い込み防止用。尻尾は球の中に入りたくない（ということにする）
				r = colliders[i].lossyRadius - offset;
				// Inverted test: the tip is kept inside this sphere. For example, with collider
				// radius 0.5 and tail radius 0.05, a tip at 0.45 or farther is pulled back to
				// 0.45.
				if (Vector3.Distance(current, colliders[i].transform.position) >= r) {
					var nomal = (current - colliders[i].transform.position).normalized;
					current = colliders[i].transform.position + nomal * r;
					current = ((current - trs.position).normalized * length) + trs.position; // 距離を合わせる
				}
			}
			else {
				// Colliders are handled in array order, so a later collider can move the tip back
				// into an earlier one.
				r = colliders[i].lossyRadius + offset;
				if (Vector3.Distance(current, colliders[i].transform.position) <= r) {
					var nomal = (current - colliders[i].transform.position).normalized;
					current = colliders[i].transform.position + nomal * r;
					current = ((current - trs.position).normalized * length) + trs.position; // 距離を合わせる
				}
			}
		}

		if (groundRadius > 0) {
			// 地面用当たり判定
			var p = current;
			// p is the tip's projection onto y=0. If the tip is within r of it, the tip moves
			// along the vertical to distance r on its own side of the plane.
			p.y = 0;
			r = offset + groundRadius;
			if (Vector3.Distance(current, p) <= r) {
				var nomal = (current - p).normalized;
				current = p + nomal * r;
				current = ((current - trs.position).normalized * length) + trs.position; // 距離を合わせる
			}
		}

		// Keeping the position from before this step makes next frame's velocity term equal to
		// this step's movement.
		previous = last;

		var direction = trs.TransformDirection(boneAxis);
		var rotation = Quaternion.FromToRotation(direction, current - trs.position);
		// The FromToRotation turns the world bone axis onto the direction to the tip. Applying it
		// in front of trs.rotation gives the new world rotation.
		var result = rotation * trs.rotation;

		// 線形補間
		trs.rotation = Quaternion.Slerp(original, result, blend);

		// Saved so that the small-time-step branch can hold this pose.
		lastRotation = trs.localRotation;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = colorGizmos;

		var t = current;
		// In edit mode current has not been simulated yet, so the sphere is drawn at the child.
		if (!Application.isPlaying)
			t = child.position;

		Gizmos.DrawWireSphere(t, lossyRadius);
	}

}
