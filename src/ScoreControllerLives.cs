using System.Collections.Generic;

using UnityEngine;

using Image = UnityEngine.UI.Image;

public class ScoreControllerLives : MonoBehaviour
{
    [SerializeField] private Transform livesParent;
    [SerializeField] private Image lifePrefab;

    private int maxNLives;
    private List<Image> lifeImages;

    public void Setup(int maxNLives)
    {
        this.maxNLives = maxNLives;
        // Each call instantiates a new set of images without removing the old ones.
        lifeImages = new List<Image>(maxNLives);
        for (int i = 0; i < maxNLives; i++)
        {
            Image lifeImage = Instantiate(lifePrefab, livesParent, false);
            lifeImages.Add(lifeImage);
        }
    }

    public void SetLives(int nLives)
    {
        const float fadedAmount = .3f;
        // Slots from nLives up are faded; the rest are fully opaque. A life lost after the last one
        // leaves all faded. nLives above maxNLives would index past the list.
        for (int i = maxNLives - 1; i >= Mathf.Max(nLives, 0); i--)
        {
            lifeImages[i].SetAlpha(fadedAmount);
        }

        for (int i = nLives - 1; i >= 0; i--)
        {
            lifeImages[i].SetAlpha(1);
        }
    }
}
