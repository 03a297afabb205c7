/*
 * Shows totem pieces: a base image for the current medal, and a filling image for the next medal
 * whose fill tracks progress between the two score thresholds. Sprites are loaded from Resources
 * by game type and medal type. The game type comes from GameTypeSelectEvent, so it stays at its
 * default until that event arrives.
 */
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;

public class ScoreControllerTotem : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.Image totemPieceImage;
	[SerializeField] private UnityEngine.UI.Image fillingTotemPieceImage;

	private GameType gameType;

	private void Awake()
	{
		Events.AddListener<GameTypeSelectEvent>(OnGameTypeSelected);
	}

	private void OnDestroy()
	{
		Events.RemoveListener<GameTypeSelectEvent>(OnGameTypeSelected);
	}

    #region Set Sprite 
    public void SetActive(bool isActive)
	{
		fillingTotemPieceImage.gameObject.SetActive(isActive);
	}

	public void SetImages(float scoreRatio, List<Medal> medals, int medalIndex)
	{
		Medal medal = medals[medalIndex];
		totemPieceImage.sprite = GetSprite(medal.Type);

		Medal nextMedal = (medalIndex < medals.Count - 1) ? medals[medalIndex + 1] : medals[medalIndex];
		fillingTotemPieceImage.sprite = GetSprite(nextMedal.Type);

		// For example, thresholds of 0.5 and 0.8 with a ratio of 0.65 give a fill of 0.5. At the
		// last medal both thresholds match, and InverseLerp gives 0.
		float fillAmount = Mathf.InverseLerp(medal.MinScoreRatio, nextMedal.MinScoreRatio, scoreRatio);
		fillingTotemPieceImage.fillAmount = fillAmount;
	}

	public void SetSprite(Medal medal)
	{
		totemPieceImage.sprite = GetSprite(medal.Type);
	}

	public void Pop()
	{
		PopInGameObject.Pop(totemPieceImage.gameObject, .15f);
	}

	private Sprite GetSprite(MedalType medalType)
	{
		return Resources.Load<Sprite>("Totem Pieces/" + gameType + " " + medalType);
	}
    #endregion

    #region Event
    private void OnGameTypeSelected(GameTypeSelectEvent ev)
    {
        gameType = ev.GameType;
    }
    #endregion 
}
