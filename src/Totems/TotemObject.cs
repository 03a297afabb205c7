using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A totem of the level selection (the totem prefab's component): its button raises OnTotemClick
/// with this totem.
/// </summary>
public class TotemObject : MonoBehaviour
{
	public Button TotemButton;
	public Image Lock;
	public TextMeshProUGUI LevelText;

	public int TotemID { get; set; }

	public event Action<TotemObject> OnTotemClick;

	private void Awake()
	{
		TotemButton.onClick.AddListener(() => OnTotemClick?.Invoke(this));
	}
}
