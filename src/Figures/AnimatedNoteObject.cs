using DG.Tweening;
using UnityEngine;

/// <summary>
/// A note drawn as a little creature: its body and eyes animate, it can run, jump, be dragged,
/// raise dust, burn, cast a shadow and leave a trail while held.
/// </summary>
public class AnimatedNoteObject : NoteObject
{
	private const float JumpHeight = 0.5f;
	private const float MaxJumpHeight = 1f;
	private const float JumpDuration = 0.3f;

	public Animator BodyAnimator;
	public Animator EyesAnimator;
	public ParticleSystem Dust;
	public ParticleSystem Fire;
	public ParticleSystem ColorBomb;
	public GameObject Shadow;
	public TrailRenderer Trail;

	private Sequence jump;
	private float landingY;

	/// <summary>
	/// Back to the prefab's state before the figure is reused.
	/// </summary>
	public void Restart()
	{
		StopJumpAnimation();
		StopDragNoteAnimation();
		SetAnimationSpeed(1f);
	}

	public void PlayEyesAnimation()
	{
		EyesAnimator.Play("Blink", 0, 0f);
	}

	public void PlayIdleAnimation()
	{
		BodyAnimator.Play("Idle", 0, 0f);
	}

	public void StopIdleAnimation()
	{
		BodyAnimator.Play("Still", 0, 0f);
	}

	public void SetAnimationSpeed(float speed)
	{
		BodyAnimator.speed = speed;
		EyesAnimator.speed = speed;
	}

	public void ToggleDust(bool on)
	{
		Toggle(Dust, on);
	}

	public void PauseDust()
	{
		Dust.Pause();
	}

	public void SetDustEmission(float rate)
	{
		var emission = Dust.emission;
		emission.rateOverTime = rate;
	}

	public void ToggleFire(bool on)
	{
		Toggle(Fire, on);
	}

	public void SetFireEmission(float rate)
	{
		var emission = Fire.emission;
		emission.rateOverTime = rate;
	}

	public void ToggleShadow(bool on)
	{
		Shadow.SetActive(on);
	}

	public void ToggleRunning(bool on)
	{
		BodyAnimator.SetBool("Running", on);
	}

	public void ToggleTrail(bool on)
	{
		Trail.enabled = on;
	}

	/// <summary>
	/// How long the trail behind the note lasts; infinity keeps it as it is.
	/// </summary>
	public void SetTrailDuration(float seconds)
	{
		Trail.time = seconds;
	}

	public void StopEffects()
	{
		Dust.Stop();
		Fire.Stop();
		ColorBomb.Stop();
		ToggleTrail(false);
		ToggleRunning(false);
		StopJumpAnimation();
	}

	/// <summary>
	/// The body jumps and lands: a happy jump for a right answer, with a burst of colour when asked.
	/// </summary>
	public void DoJumpAnimation(bool isCorrect = true, bool useColorBomb = false, bool jumpToMaxHeight = false)
	{
		StopJumpAnimation();
		BodyAnimator.SetBool("Happy", isCorrect);
		if (useColorBomb)
		{
			ColorBomb.Play();
		}
		float height = jumpToMaxHeight ? MaxJumpHeight : JumpHeight;
		landingY = Body.transform.localPosition.y;
		jump = DOTween.Sequence()
			.Append(Body.transform.DOLocalMoveY(landingY + height, JumpDuration / 2).SetEase(Ease.OutQuad))
			.Append(Body.transform.DOLocalMoveY(landingY, JumpDuration / 2).SetEase(Ease.InQuad));
	}

	public void StopJumpAnimation()
	{
		if (jump == null)
		{
			return;
		}
		jump.Kill();
		jump = null;
		Body.transform.SetLocalPositionY(landingY);
	}

	public void PlayDragNoteAnimation()
	{
		BodyAnimator.SetBool("Dragged", true);
	}

	public void StopDragNoteAnimation()
	{
		BodyAnimator.SetBool("Dragged", false);
	}

	private static void Toggle(ParticleSystem particles, bool on)
	{
		if (on)
		{
			particles.Play();
		}
		else
		{
			particles.Stop();
		}
	}
}
