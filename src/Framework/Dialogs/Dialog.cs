using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A dialog made from its prefab under Resources. It opens with a scale-in and closes with a
/// scale-out; it takes no input while either runs. Confirm and Cancel close it and then run
/// onConfirm or onCancel.
/// </summary>
public class Dialog : MonoBehaviour
{
	const float OpenAnimationDuration = 0.25f;
	const float CloseAnimationDuration = 0.2f;

	/// <summary>Covers the scene behind the dialog so that it takes no clicks.</summary>
	[Header("Dialog")]
	public GameObject ClickBlocker;

	[SerializeField] protected RectTransform DialogTransform;

	/// <summary>Raised when the dialog is confirmed, before it closes.</summary>
	public event Action OnConfirm;
	public event Action OnEndOpenAnimation;
	public event Action OnEndAnimationAfterConfirm;
	/// <summary>Raised when the dialog has closed, whichever way.</summary>
	public event Action OnClose;

	private Action onConfirm;
	private Action onCancel;
	private bool animated = true;
	private bool isOpen;
	private bool isClosing;

	/// <summary>A dialog kept after it closes is only hidden.</summary>
	protected bool DestroyOnClose = true;

	public bool IsInteractive => isOpen && !isClosing;

	public static Dialog Create(string prefabPath, Action onConfirm = null, Action onCancel = null, bool animated = true, int sortingOrder = 1)
	{
		var dialog = Instantiate(Resources.Load<GameObject>(prefabPath)).GetComponent<Dialog>();
		dialog.onConfirm = onConfirm;
		dialog.onCancel = onCancel;
		dialog.animated = animated;

		var canvas = dialog.GetComponent<Canvas>();
		if (canvas != null)
			canvas.sortingOrder = sortingOrder;

		return dialog;
	}

	public static T Create<T>(string prefabPath, Action onConfirm = null, Action onCancel = null) where T : Dialog
	{
		return (T)Dialog.Create(prefabPath, onConfirm, onCancel);
	}

	protected virtual void Start()
	{
		if (!animated)
		{
			EndOpenAnimation();
			return;
		}

		DialogTransform.localScale = Vector3.zero;
		DialogTransform.DOScale(1f, OpenAnimationDuration).SetEase(Ease.OutBack).OnComplete(EndOpenAnimation);
	}

	private void EndOpenAnimation()
	{
		isOpen = true;
		OnEndOpenAnimation?.Invoke();
	}

	protected virtual void OnDestroy()
	{
		DialogTransform.DOKill();
	}

	public virtual void Confirm()
	{
		if (!IsInteractive)
			return;

		OnConfirm?.Invoke();
		CloseAndThen(false, () =>
		{
			onConfirm?.Invoke();
			OnEndAnimationAfterConfirm?.Invoke();
		});
	}

	public virtual void Cancel()
	{
		if (IsInteractive)
			CloseAndThen(false, onCancel);
	}

	/// <summary>
	/// Closes without confirming or cancelling; immediate skips the closing animation.
	/// </summary>
	public void Close(bool immediate)
	{
		CloseAndThen(immediate, null);
	}

	private void CloseAndThen(bool immediate, Action afterClosing)
	{
		if (isClosing)
			return;
		isClosing = true;

		Action end = () =>
		{
			if (DestroyOnClose)
				Destroy(gameObject);
			else
				gameObject.SetActive(false);
			afterClosing?.Invoke();
			OnClose?.Invoke();
		};

		DialogTransform.DOKill();
		if (immediate || !animated)
			end();
		else
			DialogTransform.DOScale(0f, CloseAnimationDuration).SetEase(Ease.InBack).OnComplete(() => end());
	}
}
