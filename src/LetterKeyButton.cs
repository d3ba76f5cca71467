using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the letter tiles: its letter and points, and what marks it (used in the word, glowing
/// under the tutorial's hand, holding a coin).
/// </summary>
[RequireComponent(typeof(ButtonBehaviour))]
public class LetterKeyButton : MonoBehaviour
{
    public Text LetterText;
    public Text PointsText;
    public GameObject PawObject;
    public GameObject GlowObject;
    public GameObject CoinObject;
    public Color TutorialColor = new Color(1f, 0.5f, 0f);

    public event Action<LetterKeyButton> OnLetterClicked;

    private char _letter;
    private int _points;

    public char Letter
    {
        get { return _letter; }
        set { _letter = value; LetterText.text = value.ToString(); }
    }

    public int Points
    {
        get { return _points; }
        set { _points = value; PointsText.text = value.ToString(); }
    }

    public bool Paw
    {
        get { return PawObject.activeSelf; }
        set { PawObject.SetActive(value); }
    }

    public bool Glowed
    {
        get { return GlowObject.activeSelf; }
        set { GlowObject.SetActive(value); }
    }

    public bool Coin
    {
        get { return CoinObject.activeSelf; }
        set { CoinObject.SetActive(value); }
    }

    /// <summary>
    /// Gives the letter the tutorial's colour.
    /// </summary>
    public bool ColorText
    {
        set { LetterText.color = value ? TutorialColor : Color.white; }
    }

    /// <summary>
    /// Its Button's OnClick.
    /// </summary>
    public void OnClick()
    {
        if (OnLetterClicked != null)
            OnLetterClicked(this);
    }
}
