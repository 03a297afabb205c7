/*
 * Shows the score and an optional "/max" label with a localized points suffix. It can re-fetch
 * that suffix from Language while keeping the max score already shown.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class ScoreControllerText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI scoreLabel;
    [SerializeField] private TextMeshProUGUI maxScoreLabel;

    public void SetActive(bool isActive_score, bool isActive_maxScore)
    {
        scoreLabel.gameObject.SetActive(isActive_score);
        maxScoreLabel.gameObject.SetActive(isActive_maxScore);
    }

    public void SetText(float score, float maxScore = -1)
    {
        scoreLabel.text = score.ToString();
        
        // A value of -1 means there is no max score, and the max label then keeps its old text.
        if (maxScore != -1)
        {
            maxScoreLabel.text = $"/{maxScore} {Language.Get("score-points-shorthand")}";
        }
    }

    public void UpdateText()
    {
        if (!string.IsNullOrEmpty(maxScoreLabel.text))
        {
            // Keeps the text before the first space, in the format SetText writes. For example,
            // "/120 pts" keeps "/120" and then gets the current shorthand.
            int index = maxScoreLabel.text.IndexOf(' ');
            string maxScore = maxScoreLabel.text.Substring(0, index);
            maxScoreLabel.text = maxScore + " " + Language.Get("score-points-shorthand");
        }
    }
}
