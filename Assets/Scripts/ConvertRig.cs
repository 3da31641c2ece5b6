/*
 * Maps rig transforms onto renderer materials. Eye and mouth frames are picked from a 2×4 texture
 * atlas by a rig's local y; a gain float and a renderer's visibility follow two other rigs. While
 * the Animator plays a dance-tagged state, the eye and mouth rigs are ignored and two AnimateFace
 * players take over. Each player waits a random interval, then steps through a timed frame
 * sequence, and an animation event switches it to a second sequence. Color gain is written from
 * its rig every LateUpdate in both modes.
 */
using UnityEngine;

[System.Serializable]
public class ControlPoint
{
    [Range(0, 90)]
    public float theta = 0;
    [Range(0, 1)]
    public float radius = 0.5f;
}

[System.Serializable]
public class ConvertRigTarget
{
    public Renderer renderer = null;
    /// <summary>
    /// Picks which of renderer.materials is changed.
    /// </summary>
    public int index = 0;
}

[System.Serializable]
public struct AnimateFaceData
{
    public int index;
    /// <summary>
    /// Seconds this frame stays up before the next one.
    /// </summary>
    public float time;
    /// <summary>
    /// Whether the visibility renderer is shown while this frame is up.
    /// </summary>
    public bool visibility;
    public AnimateFaceData(int index_, float time_, bool visibility_ = false)
    {
        index = index_;
        time = time_;
        visibility = visibility_;
    }
}
[System.Serializable]
public class AnimateFace
{
    /// <summary>
    /// Row of the sequence table being played: 0 is the default row, 1 the row started by an event.
    /// OnEvent reads it.
    /// </summary>
    [HideInInspector]
    public int section;
    /// <summary>
    /// Set by ConvertRig.OnEvent and consumed by the next UpdateFace.
    /// </summary>
    [HideInInspector]
    public bool isEvent;
    public float intervalMin = 1.0f;
    public float intervalMax = 3.0f;
    /// <summary>
    /// Countdown to the next sequence, used while sequenceCount is -1.
    /// </summary>
    private float timer0 = 0;
    /// <summary>
    /// Time left on the current frame.
    /// </summary>
    private float timer1 = 0;
    /// <summary>
    /// -1 while waiting; otherwise the index of the frame being shown.
    /// </summary>
    private int sequenceCount;
    private AnimateFaceData[][] sequences = null;
    private UpdateRigTextureDelegate func = null;
    private ConvertRigTarget target = null;
    private ConvertRigTarget visibility = null;
    /// <summary>
    /// Must run before UpdateFace. The first sequence starts after a random delay between
    /// intervalMin and intervalMax.
    /// </summary>
    public void StartFace(AnimateFaceData[][] sequences_, UpdateRigTextureDelegate func_, ConvertRigTarget target_, ConvertRigTarget visibility_ = null)
    {
        sequences = sequences_;
        func = func_;
        target = target_;
        visibility = visibility_;

        timer0 = Random.Range(intervalMin, intervalMax);
        timer1 = 0;
        sequenceCount = -1;
        section = 0;
        isEvent = false;
    }
    public void UpdateFace()
    {
        if (target == null){ return; }

        // An event skips the wait: with timer0 at 0, the countdown below expires in this same call
        // and row 1 starts at once.
        if (isEvent)
        {
            isEvent = false;
            sequenceCount = -1;
            timer0 = 0.0f;
            section = 1; // insert frame
        }

        if (sequenceCount < 0)
        {
            timer0 -= Time.deltaTime;
            if (timer0 <= 0)
            {
                sequenceCount = 0;
                int end_ = sequences[section].Length;
                timer1 = SetTexture(sequenceCount, end_);
            }
        }
        else
        {
            timer1 -= Time.deltaTime;
            if (timer1 <= 0)
            {
                ++sequenceCount;
                int end_ = sequences[section].Length;
                timer1 = SetTexture(sequenceCount, end_);
                // SetTexture returns 0 once the frames are used up. That ends the sequence and
                // goes back to row 0 with a new random wait. For example, row 1 shows frames 0, 3,
                // 0 for 0.1, 0.3 and 0.1 s, then stops.
                if (timer1 <= 0)
                {
                    sequenceCount = -1;
                    section = 0;
                    timer0 = Random.Range(intervalMin, intervalMax);
                }
            }
        }
    }
    /// <summary>
    /// Returns the frame's duration, or 0 when count is past the end. Otherwise it applies the
    /// frame index through the 2-wide, 4-high atlas lookup.
    /// </summary>
    private float SetTexture(int count, int end)
    {
        if (count >= end)
        {
            return 0;
        }

        func(2, 4, sequences[section][count].index, target);

        if (visibility != null && visibility.renderer != null)
        {
            visibility.renderer.enabled = sequences[section][count].visibility;
        }

        return sequences[section][count].time;
    }
}

public class ConvertRig : MonoBehaviour
{	
    public Transform rigEye = null; //convert -10 to 10
    public Transform rigMouth = null; //convert -10 to 10
    public Transform rigColorGain = null;
    public Transform rigVisibility = null;
    public ConvertRigTarget targetEye = null;
    public ConvertRigTarget targetMouth = null;
    public ConvertRigTarget targetColorGain = null;
    public ConvertRigTarget targetVisibility = null;
	public Animator animator = null;
    public AnimateFace animateEye;
    public AnimateFace animateMouth;
    /// <summary>
    /// Row 0 shows frames 0, 1, 2, 1, 0 over 0.4 s in total. Row 1 holds frame 3 for 0.3 s between
    /// two frame-0 steps.
    /// </summary>
    private AnimateFaceData[][] sequencesEye = new AnimateFaceData[][]{
        new AnimateFaceData[]{
            new AnimateFaceData(0, 0.1f),new AnimateFaceData(1, 0.05f),new AnimateFaceData(2, 0.1f),
            new AnimateFaceData(1, 0.05f),new AnimateFaceData(0, 0.1f),
        },
        new AnimateFaceData[]{
            new AnimateFaceData(0, 0.1f),new AnimateFaceData(3, 0.3f),new AnimateFaceData(0, 0.1f),
        },
    };
    /// <summary>
    /// Same timing as the eye rows. Only frame 2 of row 0 shows the visibility renderer; every
    /// other frame hides it.
    /// </summary>
    private AnimateFaceData[][] sequencesMouth = new AnimateFaceData[][]{
        new AnimateFaceData[]{
            new AnimateFaceData(0, 0.1f),new AnimateFaceData(1, 0.05f),new AnimateFaceData(2, 0.1f, true),
            new AnimateFaceData(1, 0.05f),new AnimateFaceData(0, 0.1f),
        },
        new AnimateFaceData[]{
            new AnimateFaceData(0, 0.1f),new AnimateFaceData(3, 0.3f),new AnimateFaceData(0, 0.1f),
        },
    };

    void Start()
    {
        animateEye.StartFace(sequencesEye, UpdateRigTexture, targetEye);
        animateMouth.StartFace(sequencesMouth, UpdateRigTexture, targetMouth, targetVisibility);
        // Applies the rig values once, so the materials are set before the first LateUpdate.
        UpdateRigs();
    }
    void LateUpdate()
    {
        UpdateRigs();
    }
    private void UpdateRigs()
    {
        // A missing Animator, or one in a transition, counts as not dancing, so the rig values
        // drive the face during blends.
        bool isDancing = (animator != null && !animator.IsInTransition(0)) ? animator.GetCurrentAnimatorStateInfo(0).IsTag("Dance") || animator.GetCurrentAnimatorStateInfo(0).IsTag("BDance") : false;
        if (!isDancing)
        {
            UpdateRigTexture(2, 4, 10.0f, 1, rigEye, targetEye);
            UpdateRigTexture(2, 4, 10.0f, 1, rigMouth, targetMouth);
            // With scale 100, a rig y of 0.005 or more shows the renderer.
            UpdateRigVisibility(100.0f, 1, rigVisibility, targetVisibility);
        }
        else
        {
            animateEye.UpdateFace();
            animateMouth.UpdateFace();
        }
        UpdateRigColorGain(1, 1, rigColorGain, targetColorGain);
    }

    private void UpdateRigTexture(int w, int h, float scale, int indexAxis, Transform rig, ConvertRigTarget target)
    {
        if (rig == null){ return; }
        // Rounds the scaled y to a frame and wraps it modulo w·h. For example, y 0.35 gives
        // (int)(3.5 + 0.5) = 4, which is frame 4.
        int n = (int)((rig.localPosition[indexAxis] * scale) + 0.5f) % (w * h);
        UpdateRigTexture(w, h, n, target);
    }
    private void UpdateRigTexture(int w, int h, int n, ConvertRigTarget target)
    {
        if (target.renderer == null){ return; }
        Material material = target.renderer.materials[target.index];
        // Frame n lies in column n / h and in row n % h counted from the top. For n = 5: x is 1/2
        // = 0.5 and y is (4 − 1) % 4 / 4 = 0.75. For n = 0, y is 0.
        float x = (n / h) / (float)w;
        float y = (float)((h - n % h) % h) / (float)h;
        material.SetTextureOffset("_MainTex", new Vector2(x, y));
    }
	private void UpdateRigColorGain(float scale, int indexAxis, Transform rig, ConvertRigTarget target)
	{
		if(rig == null || target.renderer == null){ return; }
		Material material = target.renderer.materials[target.index];
		// The rig's local y is written as _Gain directly, since the caller passes scale 1.
		material.SetFloat("_Gain", rig.localPosition[indexAxis] * scale);
	}
    private void UpdateRigVisibility(float scale, int indexAxis, Transform rig, ConvertRigTarget target)
    {
        if (rig == null || target.renderer == null){ return; }
        target.renderer.enabled = rig.localPosition[indexAxis] * scale >= 0.5f;
    }

    /// <summary>
    /// Animation event receiver. Each of the eye and mouth honours it only while in section 0, so a
    /// running event frame is not restarted.
    /// </summary>
    private void OnEvent()
    {
        if (animateEye.section == 0){ animateEye.isEvent = true; }
        if (animateMouth.section == 0){ animateMouth.isEvent = true; }
    }
}
