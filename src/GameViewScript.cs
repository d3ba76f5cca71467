/*
 * Runs one word-building game session on a Unity UI: fifteen letter buttons build a word that is
 * scored by letter points and checked against a loaded LexIndex dictionary, while a wall-clock
 * timer counts down. OnEnable calls StartAGame, which resets state, parses the objective settings
 * and deals letters. Letter clicks, erase and clear all go through RebuildWord, which sets
 * WordIsGood once the word is in the dictionary and its points reach the round objective.
 * Validating calls WordComplete, which pays coins, adds score and shows the time bonus; NextRound
 * then advances the round and redeals. Update drains the timer and drives the warnings and
 * hurry-up state; at zero it calls PrepareEndGame, which either offers a continue or hands over to
 * EndGame.
 */
using Alphanalyze;
using System;
using System.Collections;
using System.Collections.Generic;
using HyperCubeSDK;
using UnityEngine;
using UnityEngine.UI;

public class GameViewScript : MonoBehaviour
{
    /// <summary>
    /// Holds up to five distinct accepted words, oldest first. NextRound fills it, StartAGame
    /// clears it, and EndGame passes it to the score card.
    /// </summary>
    List<string> LastWords = new List<string>();

    [SerializeField]
    public LetterKeyButton[] _letterButtons;

    public TutorialHandler TutoHandler;
    public RectTransform TutoHand;
    public ContinueCancelledPopup CancelContinuePopup;
    public GameObject BottomPanel;
    public GameObject InvalidWordIndicator;
    public GameObject NotEnoughPointsIndicator;
    public Text MessageText;

    [SerializeField]
    public Text _timerText;

    public GameObject TimeNeedle;
    /// <summary>
    /// Only Pause sets this, and only when it shows the popup. It blocks letter clicks and the
    /// Escape shortcut; ResumeGame and EndGame clear it.
    /// </summary>
    private bool _onPause;
    /// <summary>
    /// Holds RebuildWord's dictionary result for the current word. Update reads it to choose which
    /// warning to show.
    /// </summary>
    private bool _wordValidInDict;
            
    public Animator BottomPanelAnchorAnimator;
    public PieGauge TimerGauge;

    [SerializeField]
    public Text _scoreText;

    [SerializeField]
    public Text _wordText;

    [SerializeField]
    public Text _pointsObjectiveText;

    [SerializeField]
    public ProgressBar _pointsGauge;

    [SerializeField]
    public Image _wordBackground;

    [SerializeField]
    public Sprite _wordBGValid;

    [SerializeField]
    public Sprite _wordBGNotValid;

    [SerializeField]
    public Image _progressBarImg;

    [SerializeField]
    public Sprite _progressBarBGValid;

    [SerializeField]
    public Sprite _progressBarBGNotValid;

    [SerializeField]
    public Text _currencyText;

    [SerializeField]
    public ScoreCardScript _scoreCardScript;

    [SerializeField]
    public AudioSource _endGameSound;

    [SerializeField]
    public GameObject _validButton;

    [SerializeField]
    public GameObject _eraseButton;

    public Text BonusTimeText;

    [SerializeField]
    public GameObject _timebonus;

    [SerializeField]
    public Animator _progressBarAnimator;

    [SerializeField]
    public Text _countDown;

    [SerializeField]
    public GameObject _pauseButton;

    [SerializeField]
    public GameObject _pausePopup;
            
    public TransitionToResumeController transitionToResumeControl;

    public GameObject CoinBonusPrefab;

    /// <summary>
    /// Null until LoadDictionary runs, and null again after UnloadDictionnary. ResetLetters returns
    /// early while it is null; RebuildWord and GetPointsForChar need it loaded.
    /// </summary>
    public LexIndex _dictionary;
    public LexIndex Dictionary
    {
        get
        {
            return _dictionary;
        }
    }

    [SerializeField]
    public CatShopElement _cat;

    public ContinuePopup Continuepopup;

    public long _totalOccurences;

    /// <summary>
    /// Refills the clock to the full reference time and redraws the gauge and text once. When the
    /// timer is stopped, the gauge moves only halfway toward the new ratio, as one frame of Update
    /// would.
    /// </summary>
    public void InitializeTimer()
    {
        SetTimeRef();
        
        _remainingTime = _timeRef;
        var totalRemainingSeconds = Math.Max(0, RemainingSeconds);
        var remainingSeconds = totalRemainingSeconds % 60;
        // With 60 seconds: 60 / 60 gives 1 minute and 60 % 60 gives 0 seconds, shown as 1:00.
        var remainingMinutes = totalRemainingSeconds / 60;
        var ratio = Mathf.Clamp01((float)_remainingTime / _timeRef);
        if (_timerIsRunning)
            TimerGauge.Value = ratio;
        else
            TimerGauge.Value = TimerGauge.Value * 0.5f + ratio * 0.5f;
        _timerText.text = string.Format("{0:0}:{1:00}", remainingMinutes, remainingSeconds);
    }

    /// <summary>
    /// Returns the dictionary's score for one letter, the same value ResetLetters puts on the
    /// buttons.
    /// </summary>
    public int GetPointsForChar(char x)
    {
        return _dictionary.LetterScore(x);
    }


    /// <summary>
    /// Coins earned in this game. StartAGame resets it, and WordComplete reports it as a running
    /// count to the achievement signal.
    /// </summary>
    private int currentGameCoins;

    /// <summary>
    /// Point targets indexed by round, built by ParseConfig. Rounds past the end reuse the last
    /// entry.
    /// </summary>
    private int[] _objectives;

    /// <summary>
    /// WordComplete sets this once the score passes the stored high score. EndGame reads it for
    /// analytics and the score card.
    /// </summary>
    private bool _newHighScore;

    public AudioSource ResumeSound;

    /// <summary>
    /// Round index into _objectives. StartAGame resets it and NextRound increments it.
    /// </summary>
    private SecureValue<int> _round = 0;
    /// <summary>
    /// Points the current word must reach; ResetLetters sets it.
    /// </summary>
    private SecureValue<int> _objective = 5;
    /// <summary>
    /// Objective adjustment per language, keyed by the lower-cased code read in ParseConfig.
    /// </summary>
    private Dictionary<string, int> _offsets = new Dictionary<string, int>();

    /// <summary>
    /// Sum of the letter points in the current word, recomputed by RebuildWord.
    /// </summary>
    private SecureValue<int> _points = 0;

    /// <summary>
    /// Time.time after which Update may show a warning. RebuildWord pushes it 1.5 seconds ahead on
    /// every change, so warnings don't flash while the player is typing.
    /// </summary>
    private float _timeToShowNotValid = float.PositiveInfinity;

    /// <summary>
    /// Seconds left, reduced by Update using wall-clock deltas. It can drop below zero; the display
    /// clamps it at zero.
    /// </summary>
    private double _remainingTime = 30.0;
    /// <summary>
    /// The full time that the gauge treats as 100 percent: 60, unless the config supplies
    /// InitialGameTime.
    /// </summary>
    private float _timeRef = 60f;

    /// <summary>
    /// True from WordComplete until UnlockGame; it blocks letter clicks between rounds.
    /// </summary>
    private bool _roundComplete;
    /// <summary>
    /// Makes the end-of-game handling in Update start only once. It also blocks clicks, clear,
    /// erase and validation.
    /// </summary>
    private bool _handlingGameEnd;
    /// <summary>
    /// Wall-clock time of the last Update, so each frame subtracts only its own interval.
    /// </summary>
    private double _prevFrameTime;
    private bool _timerIsRunning;
    private GameConfig _conf;
    /// <summary>
    /// Set when the view's entry transition finishes; the Escape-to-pause shortcut requires it.
    /// </summary>
    private bool _gameStarted;
    /// <summary>
    /// True during the first-play tutorial round. It lets input through even though the timer is
    /// stopped.
    /// </summary>
    private bool _isPlayingTutorial;
    /// <summary>
    /// Saved by PrepareEndGame for EndGame. When set, EndGame skips the score analytics and tells
    /// the score card the game was left from pause.
    /// </summary>
    private bool _exitFromPause;

    private SecureValue<bool> _wordIsGood = false;

    private List<LetterKeyButton> _wordButtons = new List<LetterKeyButton>();
    /// <summary>
    /// The setter acts only when the value changes, so the good-word sound plays once when a word
    /// becomes valid, not on every rebuild. It also swaps the backgrounds and enables or disables
    /// the validate button to match.
    /// </summary>
    public bool WordIsGood
    {
        get { return _wordIsGood; }
        set
        {
            if (_wordIsGood != value)
            {
                _wordIsGood = value;
                if (_wordIsGood)
                {
                    SoundsManager.Instance.PlayGoodWordSound();
                    _wordBackground.sprite = _wordBGValid;
                    _progressBarImg.sprite = _progressBarBGValid;
                }
                else
                {
                    _wordBackground.sprite = _wordBGNotValid;
                    _progressBarImg.sprite = _progressBarBGNotValid;
                }
                _validButton.GetComponent<Button>().interactable = _wordIsGood;

            }
        }
    }

    /// <summary>
    /// Hides the banner and detaches the validate handler that OnEnable attached.
    /// </summary>
    void OnDisable()
    {
        HyperCubePlatform.Instance.HideAdBanner();
        _validButton.GetComponent<ButtonBehaviour>().OnButtonClicked -= OnValidateButtonClick;
    }

    /// <summary>
    /// Rounds up, so 0.2 seconds left still reads as 1. The game ends only when the time reaches 0
    /// or below.
    /// </summary>
    public int RemainingSeconds
    {
        get
        {
            return (int)Math.Ceiling(_remainingTime);
        }
    }

    public void SetTimeRef()
    {
        // Falls back to 60 seconds while no config has been read, which is the case before the
        // first StartAGame.
        _timeRef = _conf == null ? 60f : _conf.InitialGameTime;
    }

    /// <summary>
    /// Builds a fresh LexIndex from a resource whose name depends on the language suffix at the
    /// time of the call.
    /// </summary>
    public void LoadDictionary()
    {
        _dictionary = null;

        _dictionary = new LexIndex();
        _dictionary.LoadResource("dictionary-" + LocalizationManager.Instance.LanguageCodeSuffix);
    }

    private double AbsoluteTime
    {
        get
        {
            // DateTime ticks are 100 ns each, so dividing by TicksPerSecond gives seconds as a double.
            // This is wall-clock time rather than Time.time, so any gap between two frames while
            // the timer runs is subtracted in full.
            return DateTime.Now.Ticks / (double)TimeSpan.TicksPerSecond;
        }
    }
    
    /// <summary>
    /// Resets the session and deals the first letters. Each handler is removed before it is added,
    /// so repeated calls leave exactly one subscription per button.
    /// </summary>
    public void StartAGame()
    {
        _isPlayingTutorial = false;
        // Caches the config here; bonus, continue and tutorial times are read from it later.
        _conf = LocalRegistryManager.GetLocalRegistry().Config;

        _newHighScore = false;

        LastWords.Clear();

        BottomPanel.SetActive(true);
        
        // Setup Cat
        if (_cat.CatScript != null)
            _cat.CatScript.ScoreCardMode = false;

        EnableInteractions();
        foreach (var button in _letterButtons)
            button.OnLetterClicked -= letter_OnLetterClicked;
        foreach (var button in _letterButtons)
            button.OnLetterClicked += letter_OnLetterClicked;

        SetTimeRef();
        _remainingTime = _timeRef;
        // Restarting the wall-clock reference keeps time spent before this call out of the first
        // Update delta.
        _prevFrameTime = AbsoluteTime;
        _handlingGameEnd = false;

        _roundComplete = false;
        _wordText.text = string.Empty;
        _round = 0;
        GameManager.Instance.CurrentGameScore = 0;

        AnalyticsManager.Instance.TrackDesign("StartGame");


        UpdatePoints();
        _timebonus.SetActive(false);
        currentGameCoins = 0;

        // The first play uses the localized tutorial word as its letters and keeps the clock
        // stopped. ParseConfig runs on both paths: the tutorial's word complete and next round
        // read the objectives too.
        ParseConfig();
        if (!GameManager.Instance.IsTutorialPlayed())
        {
            _isPlayingTutorial = true;
            ResetLetters(LocalizationManager.Instance.Localize("cat_tutorial_word"));
            _timerIsRunning = false;

            // The tutorial has no pause. For normal games, OnGameViewFinishedTransition shows the
            // button again.
            HidePauseButton();
        }
        else
        {
            ResetLetters();
            _timerIsRunning = true;
            // The banner is requested only for normal games, and the request goes through
            // CallbackInvoker.
            CallbackInvoker.Instance.InvokeCallback(RequestBannerDisplay, null);
        }
	}

    private void UpdatePoints()
    {
        string pointsAbbrev = LocalizationManager.Instance.Localize("points_format_abbrev").Trim();
        // Shows the score followed by the localized abbreviation, set smaller with a rich-text
        // size tag.
        _scoreText.text = GameManager.Instance.CurrentGameScore.ToString() + "<size=30> " + pointsAbbrev +"</size>";
    }

    /// <summary>
    /// During the tutorial, removes the typed letters from the tutorial word and points the hand at
    /// the first unused button whose letter is the next one needed. Only that button stays
    /// clickable. Example: with word CAT and C typed, AT remains, so the first unused A button
    /// glows. If no button matches, as after the word is complete or outside the tutorial, every
    /// letter becomes clickable.
    /// </summary>
    private void SetTutorialHandPosition()
    {
        bool hasFoundALetter = false;
        if (!GameManager.Instance.IsTutorialPlayed())
        {
            string shortTuto = LocalizationManager.Instance.Localize("cat_tutorial_word");
            string typedLetters = string.Empty;
            
            foreach (var obj in _wordButtons)
            {
                typedLetters += obj.Letter;
            }
            int index = shortTuto.IndexOf(typedLetters);
            // IndexOf finds the typed letters anywhere in the word. If they are not a substring,
            // the whole word stays as the target. An empty typed string gives index 0 and removes
            // nothing.
            shortTuto = index < 0 ? shortTuto : shortTuto.Remove(index, typedLetters.Length);


            for (int i = 0; i < 15; i++)
            {
                if (!hasFoundALetter && !string.IsNullOrEmpty(shortTuto) && _letterButtons[i].Letter == shortTuto[0]
                    && !_letterButtons[i].Paw)
                {
                    hasFoundALetter = true;
                    TutoHand.anchoredPosition = (_letterButtons[i].transform as RectTransform).anchoredPosition;
                    _letterButtons[i].Glowed = true;
                    _letterButtons[i].gameObject.GetComponent<Button>().interactable = true;
                    (_letterButtons[i].transform as RectTransform).SetAsLastSibling();
                    TutoHand.transform.SetAsLastSibling();
                }
                else
                    _letterButtons[i].gameObject.GetComponent<Button>().interactable = false;
            }
            TutoHand.gameObject.SetActive(hasFoundALetter);
        }

        // Allow clicks on all letters if the tutorial has been played.
        if (!hasFoundALetter)
        {
            foreach (var obj in _letterButtons)
            {
                obj.gameObject.GetComponent<Button>().interactable = true;
            }
        }
    }

    /// <summary>
    /// Reads two strings from the config. ObjectiveProgression holds value-and-count pairs
    /// separated by comma, semicolon, newline or space, with each pair split on x, X or /. For
    /// example, "5x2,8/1" gives objectives 5, 5, 8. LanguageOffset holds code:offset pairs; codes
    /// are stored lower-cased, and a later entry overwrites an earlier one. Entries with fewer than
    /// two parts are skipped, and a non-numeric number makes int.Parse throw.
    /// </summary>
    void ParseConfig() {

        var cfg = LocalRegistryManager.GetLocalRegistry().Config;
        string s = cfg.ObjectiveProgression;
        var seq = new List<int>();
        var separators = "xX/".ToCharArray();

        foreach (var part in s.Split(",;\r\n ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)) {
            string t = part.Trim();
            if (string.IsNullOrEmpty(t))
                continue;
            string[] ss = t.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            if (ss.Length < 2)
                continue;
            int value = int.Parse(ss[0]);
            int count = int.Parse(ss[1]);
            // A count of zero or less adds nothing.
            for (int i = 0; i < count; ++i)
                seq.Add(value);
        }
        _objectives = seq.ToArray();

        s = cfg.LanguageOffset;
        separators = ":".ToCharArray();
        _offsets.Clear();
        foreach (var part in s.Split(",;\r\n ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)) {
            string t = part.Trim();
            if (string.IsNullOrEmpty(t))
                continue;
            string[] ss = t.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            if (ss.Length < 2)
                continue;
            string lang = ss[0].Trim().ToLower();
            int offset = int.Parse(ss[1]);
            _offsets[lang] = offset;
        }
    }

    private void RequestBannerDisplay(object param)
    {
        SetUpBanner();
    }

    /// <summary>
    /// Coroutine that asks the font to rasterize one character per frame at the given size and
    /// style.
    /// </summary>
    IEnumerator PrecacheFontGlyphs(Font theFont, int fontSize, FontStyle style, string glyphs)
    {
        foreach (char c in glyphs)
        {
            theFont.RequestCharactersInTexture(c.ToString(), fontSize, style);
            yield return null;
        }
    }

    /// <summary>
    /// Restarts play after a pause or continue. It clears the pause and end flags and resets the
    /// wall-clock reference, so waiting time is not subtracted, then starts the timer.
    /// </summary>
    public void ResumeGame()
    {
        BottomPanel.SetActive(true);

        EnableInteractions();

        _onPause = false;
        
        _prevFrameTime = AbsoluteTime;
        _handlingGameEnd = false;
        _timerIsRunning = true;
        _timebonus.SetActive(false);

        ShowPauseButton();
    }

    /// <summary>
    /// Deals fifteen letters. With no initial letters, it takes the dictionary's combined word
    /// letters and pads them with random letters to fifteen. With initial letters (the tutorial),
    /// it pads with random letters that are not in that word. After shuffling, it writes the word
    /// into slots 1, 3, 7, 11 and 13 with coloured text, so that word needs at least five letters.
    /// It then places coins, sets the objective and empties the current word.
    /// </summary>
    private void ResetLetters(string initialLetters = null)
    {
        if (_dictionary == null)
            return;
        string allLetters = string.Empty;
        if (string.IsNullOrEmpty(initialLetters)) {
            allLetters += _dictionary.CombineWordsIntoLetters(10, 4, 3, 10, 0);
        }
        // Loops until there are fifteen letters. A random letter that appears in the initial word
        // is thrown away and redrawn. If the combined letters already number fifteen or more, no
        // random letters are added and only the first fifteen are dealt.
        while (allLetters == null || allLetters.Length < 15)
        {
            char letter = _dictionary.RandomLetter();
            if (string.IsNullOrEmpty(initialLetters) || initialLetters.IndexOf(letter) == -1)
                allLetters += letter;
        }

        char[] totalLetters = allLetters.ToCharArray();

        // Swap shuffle: each position is swapped with a randomly chosen one.
        for (int i = 0; i < totalLetters.Length; ++i)
        {
            int randomIndex = UnityEngine.Random.Range(0, totalLetters.Length - 1);
            char swapped = totalLetters[randomIndex];
            totalLetters[randomIndex] = totalLetters[i];
            totalLetters[i] = swapped;
        }

        int count = 0;
        for (int i = 0; i < 15; i++)
        {
            _letterButtons[i].Glowed = false;
            _letterButtons[i].Coin = false;
            _letterButtons[i].Paw = false;
            _letterButtons[i].Letter = totalLetters[i];
            _letterButtons[i].Points = _dictionary.LetterScore(totalLetters[i]);
            _letterButtons[i].ColorText = false;

            // Odd indices below 15, minus 5 and 9, leave the five tutorial slots.
            if (!string.IsNullOrEmpty(initialLetters) && (i % 2 == 1) && (i != 5) && (i !=9))
            {
                _letterButtons[i].Letter = initialLetters[count];
                _letterButtons[i].Points = _dictionary.LetterScore(initialLetters[count]);
                _letterButtons[i].ColorText = true;
                count++;
            }
        }

        //Coins
        for (int i = 0; i < 2; ++i)
            _letterButtons[UnityEngine.Random.Range(0, totalLetters.Length - 1)].Coin = true;
        
        if (string.IsNullOrEmpty(initialLetters))
        {
            // Takes the round objective from the table (later rounds reuse the last entry) and
            // adds the language offset if the current suffix has one. Example: objectives 5, 5, 8
            // with offset -1 give 4 in round 0 and 7 from round 2 on.
            _objective = _objectives[Math.Min(_round, _objectives.Length - 1)];
            if (_offsets.ContainsKey(LocalizationManager.Instance.LanguageCodeSuffix))
                _objective = _objective + _offsets[LocalizationManager.Instance.LanguageCodeSuffix];
            _points = 0;
        }
        else
        {
            // The tutorial objective is the sum of the tutorial word's letter scores, so spelling
            // the whole word meets it.
            _objective = 0;
            foreach (char c in initialLetters)
                _objective = _objective + _dictionary.LetterScore(c);
            _points = 0;

            TutoHandler.TutoPtsObjectif.text = _points.ToString() + "/" + (_objective).ToString();
        }

        _pointsObjectiveText.text = _points.ToString() + "/" + (_objective).ToString();


        _wordButtons.Clear();

        // The gauge stays hidden until the word earns points.
        _pointsGauge.gameObject.SetActive(false);

        UpdatePoints();
        RebuildWord();
    }

    /// <summary>
    /// Ignored while paused, while the game is ending, between rounds, or while the timer is
    /// stopped outside the tutorial. A button already in the word (Paw set) is not added again;
    /// otherwise it is disabled, appended and the word rebuilt.
    /// </summary>
    void letter_OnLetterClicked(LetterKeyButton letter)
    {
        if (_onPause)
            return;

        if (_handlingGameEnd)
            return;
        if (_roundComplete)
            return;
        if (!_timerIsRunning && !_isPlayingTutorial)
        {
            return;
        }
        if (!letter.Paw)
        {
            letter.Glowed = false;
            letter.gameObject.GetComponent<ButtonBehaviour>().SetInteractible(false);
            SoundsManager.Instance.PlayClicSound();
            _wordButtons.Add(letter);
            letter.Paw = true;
            RebuildWord();
        }
    }

    /// <summary>
    /// Releases every used letter by clearing Paw and rebuilds an empty word. Allowed while the
    /// timer is stopped, but not once the game is ending.
    /// </summary>
    public void ClearWord()
    {
        if (_handlingGameEnd)
            return;
        foreach (var obj in _wordButtons)
        {
            obj.Paw = false;
        }
        _wordButtons.Clear();
        RebuildWord();
        SoundsManager.Instance.PlayClicSound();
    }

    /// <summary>
    /// Recomputes the word and its points from the used buttons in click order. It then updates the
    /// tutorial hand, text scale, points labels, gauge and validity. A word is good only if it is
    /// in the dictionary and its points reach the objective; in the tutorial, this also advances to
    /// step two and cheers the cat.
    /// </summary>
    private void RebuildWord()
    {
        string word = string.Empty;
        int points = 0;
        _timeToShowNotValid = Time.time + 1.5f;

        foreach (var button in _wordButtons)
        {
            word += button.Letter;
            points += button.Points;
        }

        SetTutorialHandPosition();

        // Resets to full scale before measuring the new text.
        _wordText.rectTransform.localScale = Vector3.one;
        _wordText.text = word;
        // Shrinks long words to fit. For example, a 400-wide box with a preferred width of 500
        // gives scale 0.8; shorter words stay at 1.
        float scale = _wordText.rectTransform.rect.width / _wordText.preferredWidth;
        if(scale > 1f){
			scale = 1f;
        }
        _wordText.rectTransform.localScale = Vector3.one * scale;

        _points = points;
        _pointsObjectiveText.text = _points.ToString() + "/" + (_objective).ToString();
        TutoHandler.TutoPtsObjectif.text = _points.ToString() + "/" + (_objective).ToString();
        // With objective 10 and 4 points, the gauge fills to 0.4. Any excess is capped at 1, and 0
        // points hides the gauge.
        float fill = (float)_points / _objective;
        if (fill > 1.0f)
            fill = 1.0f;

        if (fill == 0)
        {
            _pointsGauge.gameObject.SetActive(false);
        } else
        {
            _pointsGauge.Value = fill;
            _pointsGauge.gameObject.SetActive(true);
        }
        

        _wordValidInDict = _dictionary.IsAWord(word);

        if (_wordValidInDict == true && _points >= _objective)
        {
            WordIsGood = true;
            if (!GameManager.Instance.IsTutorialPlayed())
            {
                TutoHandler.TutoGoStepTwo();
                CheerCat();
            }
        }
        else
            WordIsGood = false;
    }

    /// <summary>
    /// Accepts the current word. It stops the timer and blocks letter clicks until UnlockGame, and
    /// pays one coin for each used coin letter with a floating feedback object. It adds the word's
    /// points to the game score, shows the bonus text and chooses the animation trigger. It runs
    /// from the validate button, which WordIsGood enables.
    /// </summary>
    public void WordComplete()
    {
        if (!_timerIsRunning && !_isPlayingTutorial)
        {
            return;
        }
        if (_handlingGameEnd)
            return;

        _cat.CatScript.Cheer();

        _roundComplete = true;
        _timerIsRunning = false;

        for (int i = 0; i < 15; ++i)
        {
            if (_letterButtons[i].Coin && _letterButtons[i].Paw)
            {
                GameObject feedbackCoinBonus = Instantiate(CoinBonusPrefab,_letterButtons[i].transform,false);
                RectTransform feedbackCoinBonusTr = feedbackCoinBonus.transform as RectTransform;
                feedbackCoinBonusTr.localScale = new Vector3(0.5f,0.5f,1f);
                feedbackCoinBonusTr.anchoredPosition = new Vector2(0, 50);
                // Reparents two levels up while keeping the world position, so the feedback stays
                // where it appeared but leaves the button's hierarchy.
                feedbackCoinBonusTr.SetParent(_letterButtons[i].transform.parent.parent, true);
                feedbackCoinBonus.SetActive(true);

                GameManager.Instance.AddCurrency(1);
                AnalyticsManager.Instance.TrackResource(TransactionType.Credit, "coins", 1f, "Gameplay", "Gameplay");
                currentGameCoins++;
                HyperCubePlatform.Instance.ReportAchievementSignal("coinInGame", currentGameCoins, true);
            }
        }

        _timebonus.SetActive(true);
        BonusTimeText.text = "+" + LocalizationManager.Instance.Localize(string.Format(LocalizationManager.Instance.Localize("short_time_sec"),_conf.WordBonusTime));

        SoundsManager.Instance.PlayValidSound();
        GameManager.Instance.CurrentGameScore = GameManager.Instance.CurrentGameScore + _points;
        HyperCubePlatform.Instance.ReportAchievementSignal("gameScore", (int)GameManager.Instance.CurrentGameScore, true);

        // The stored high score is read after the points are added; a higher current score marks a
        // new high score for this game.
        int formerHighScore = GameManager.Instance.GetHighScore(false);
        if (GameManager.Instance.CurrentGameScore > formerHighScore)
        {
            _newHighScore = true;
        }

        UpdatePoints();

        int currentObjective = _objectives[Math.Min(_round, _objectives.Length - 1)];
        int nextObjective = _objectives[Math.Min(_round + 1, _objectives.Length - 1)];

        // The high-score message appears only when the score passes a stored high score above 3 by
        // exactly one point. Otherwise a rise in the next round's objective is announced. Example:
        // objectives 5, 5, 8 at round 1 compare 5 with 8 and announce 8. This table value leaves
        // out the language offset.
        if (formerHighScore > 3 && GameManager.Instance.CurrentGameScore == formerHighScore + 1)
        {
            MessageText.text = LocalizationManager.Instance.Localize("scorecard_highscore");
            _pointsGauge.gameObject.SetActive(false);
        }
        else if (nextObjective > currentObjective)
        {
            MessageText.text = string.Format(LocalizationManager.Instance.Localize("objective_up"), nextObjective);
            _pointsGauge.gameObject.SetActive(false);
        }
        else
        {
            MessageText.text = string.Empty;
        }
        
        if (string.IsNullOrEmpty(MessageText.text))
        {
            GetComponent<Animator>().SetTrigger("WordComplete");
        }
        else
        {
            GetComponent<Animator>().SetTrigger("WordCompleteMessage");
        }
    }

    public void CheerCat()
    {
        _cat.CatScript.Cheer();
    }

    public void StressCat()
    {
        _cat.CatScript.Stress();
    }

    /// <summary>
    /// Ends the between-rounds block. The timer restarts only outside the tutorial.
    /// </summary>
    public void UnlockGame()
    {
        if (GameManager.Instance.IsTutorialPlayed())
            _timerIsRunning = true;

        _roundComplete = false;
    }

    /// <summary>
    /// Reads the accepted word from the label before ResetLetters rebuilds it empty, so the
    /// achievement check and the history must come first.
    /// </summary>
    public void NextRound()
    {
        // Achievement
        string achievementWord = LocalizationManager.Instance.Localize("cat_achievement_word").Trim().ToLower();
        // The achievement word is compared after trimming and lower-casing both sides.
        if (_wordText.text.Trim().ToLower() == achievementWord)
            HyperCubePlatform.Instance.ReportAchievementSignal("catWord", 1);

        // record last word
        if (!LastWords.Contains(_wordText.text))
        {
            // Duplicates are skipped; past five entries, the oldest is dropped.
            LastWords.Add(_wordText.text);
            if (LastWords.Count > 5)
                LastWords.RemoveAt(0);
        }

        _round = _round + 1;
        ResetLetters();
        _remainingTime += _conf.WordBonusTime;   // does not update the timer gauge (only updated in Update())
    }

    /// <summary>
    /// Removes the most recently added letter, re-enables its button and rebuilds. Does nothing
    /// when the word is empty.
    /// </summary>
    public void EraseLetter()
    {
        if (!_timerIsRunning && !_isPlayingTutorial)
        {
            return;
        }
        if (_handlingGameEnd)
            return;
        
        if (_wordButtons != null && _wordButtons.Count > 0)
        {
            LetterKeyButton buttonLetter = _wordButtons[_wordButtons.Count - 1];
            // A button never appears twice in the list, because of the Paw check on click, so
            // Remove takes out this last entry.
            _wordButtons.Remove(buttonLetter);
            buttonLetter.Paw = false;
            buttonLetter.gameObject.GetComponent<ButtonBehaviour>().SetInteractible(true);
            RebuildWord();
        }
    }

    /// <summary>
    /// Each frame it subtracts elapsed wall-clock time while the timer runs and redraws the clock.
    /// After the typing delay it shows a warning, and it ends the game at zero. It also handles the
    /// hurry-up state in the last ten seconds and maps Escape to the pause popup.
    /// </summary>
    void Update()
    {
        var now = AbsoluteTime;
        if (_timerIsRunning)
        {
            // Clamped at zero so that a clock moving backwards cannot add time.
            var dt = Math.Max(0.0, now - _prevFrameTime);
            _remainingTime -= dt;
        }
        _prevFrameTime = now;
        var totalRemainingSeconds = Math.Max(0, RemainingSeconds);
        var remainingSeconds = totalRemainingSeconds % 60;
        var remainingMinutes = totalRemainingSeconds / 60;
        var ratio = Mathf.Clamp01((float)_remainingTime / _timeRef);

        // While stopped, the gauge closes half the remaining gap each frame, for example 0.2, 0.6,
        // 0.8, 0.9 on the way to 1.0. This eases the display after a bonus or refill.
        if (_timerIsRunning)
            TimerGauge.Value = ratio;
        else
            TimerGauge.Value = TimerGauge.Value * 0.5f + ratio * 0.5f;

        // The needle angle follows the gauge: 0.25 gives 90 degrees.
        TimeNeedle.transform.localEulerAngles = new Vector3(0, 0, 360 * TimerGauge.Value);

        _timerText.text = string.Format("{0:0}:{1:00}", remainingMinutes, remainingSeconds);

        // Warnings apply only to words of two or more letters after the delay. A dictionary word
        // short of points shows NotEnoughPoints; a non-word shows InvalidWord. Indicators are
        // turned on only while the bottom panel is visible, but the else branch hides them either
        // way.
        if ((_wordText.text.Length > 1) && _wordValidInDict == true && (_points < _objective) && _timeToShowNotValid <= Time.time)
            {
            if (BottomPanel.activeInHierarchy)
            {
                InvalidWordIndicator.SetActive(false);
                NotEnoughPointsIndicator.SetActive(true);
                _progressBarAnimator.SetBool("Warn", true);
            }
        }
        else if ((_wordText.text.Length > 1) && _wordValidInDict == false && _timeToShowNotValid <= Time.time)
        {
            if (BottomPanel.activeInHierarchy)
            {
                InvalidWordIndicator.SetActive(true);
                NotEnoughPointsIndicator.SetActive(false);
                _progressBarAnimator.SetBool("Warn", true);
            }
        }
        else
        {
            if (BottomPanel.activeInHierarchy)
            {
                _progressBarAnimator.SetBool("Warn", false);
            }
            InvalidWordIndicator.SetActive(false);
            NotEnoughPointsIndicator.SetActive(false);
        }

        // Continue is offered only when GameManager reports it available.
        if (totalRemainingSeconds <= 0)
        {
            if (!_handlingGameEnd)
            {
                _handlingGameEnd = true;

                SoundsManager.Instance.StopPurrSound();

                _timerIsRunning = false;

                PrepareEndGame(GameManager.Instance.IsContinueAvailable);
            }
        }
        else if (totalRemainingSeconds <= 10)
        {
            // At ten seconds or less, the purr and cat stress start whenever the purr is not
            // playing. The Agitated flag makes the hurry-up animation start only once.
            if (!_handlingGameEnd && !_onPause)
            {
                if (!SoundsManager.Instance.IsPurrPlaying())
                {
                    SoundsManager.Instance.PlayPurrSound();
                    _cat.CatScript.Stress();
                }

                if (!_cat.CatScript.Agitated)
                {
                    _cat.CatScript.Agitated = true;
                    GetComponent<Animator>().SetBool("HurryUp", true);
                }
            }
        }
        else
        {
            // Above ten seconds, for example after a time bonus, the hurry-up state is undone.
            if (_cat.CatScript.Agitated)
            {
                SoundsManager.Instance.StopPurrSound();

                _cat.CatScript.Agitated = false;
                GetComponent<Animator>().SetBool("HurryUp", false);
            }
        }

        // Escape opens the pause popup only in a started game while the pause button is showing.
        if (_gameStarted && !_onPause && !_handlingGameEnd && _pauseButton.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape))
        {
            Pause(true);
        }
    }

    /// <summary>
    /// Shows the continue popup and tells it whether a paid continue is configured and whether a
    /// rewarded video is ready. Then it stops the timer and input through Pause without the pause
    /// popup.
    /// </summary>
    private void PromptContinue()
    {
        Continuepopup.gameObject.SetActive(true);
        var conf = LocalRegistryManager.GetLocalRegistry().Config;
        Continuepopup.Init(conf.ContinueCost > 0, HyperCubePlatform.Instance.IsRewardedVideoAvailible("ContinueReward"));
        GetComponent<Animator>().SetTrigger("AnimContinuePopup");

        Pause();
    }

    /// <summary>
    /// First stage of ending: locks input, makes the cat cry, then either offers a continue or
    /// hands EndGame to CallbackInvoker. It sets _handlingGameEnd itself, so callers other than
    /// Update also block further input.
    /// </summary>
    public void PrepareEndGame(bool promptContinue = false, bool exitFromPause = false)
    {
        _exitFromPause = exitFromPause;
        DisableInteractions();
        HidePauseButton();

        _handlingGameEnd = true;
        SoundsManager.Instance.StopPurrSound();
        // Cat Setup
        _cat.CatScript.ForceEyesClosed = false;
        _cat.CatScript.Crying = true;

        GetComponent<Animator>().SetBool("HurryUp", false);

        _endGameSound.Play();
        _pausePopup.SetActive(false);

        if (promptContinue)
        {
            PromptContinue();
        }
        else
        {
            CallbackInvoker.Instance.InvokeCallback(EndGame, null);
        }
    }

    /// <summary>
    /// Final stage: hides the banner and game panel, shows the score card and sends analytics. When
    /// the game was left from pause, score analytics and completed-game tracking are skipped.
    /// NewHighScore is sent only if a positive high score exists and this game beat it.
    /// </summary>
    public void EndGame(object param)
    {
        CloseBanner();
        DisableInteractions();
        HidePauseButton();

        BottomPanel.SetActive(false);
        _cat.CatScript.Crying = false;
        GameManager.Instance.ShowScoreCard(_exitFromPause);

        AnalyticsManager.Instance.TrackDesign("FinishGame");

        if (!_exitFromPause) {
            AnalyticsManager.Instance.TrackDesign("ScorePoints", GameManager.Instance.CurrentGameScore.Value,
                new Dictionary<string, object>() { { "lang", LocalizationManager.Instance.LanguageCodeSuffix} });
            GameManager.Instance.TrackPlayerCompletedGames();
        }
        if (GameManager.Instance.GetHighScore(false) > 0 && _newHighScore)
        {
            AnalyticsManager.Instance.TrackDesign("NewHighScore", GameManager.Instance.CurrentGameScore.Value,
                new Dictionary<string, object>() { { "lang", LocalizationManager.Instance.LanguageCodeSuffix } });
        }
        _scoreCardScript.Init((int)GameManager.Instance.CurrentGameScore, _newHighScore, LastWords);
        _onPause = false;
    }

    /// <summary>
    /// Always stops the timer and disables input. With the popup flag, it also sets _onPause, calms
    /// the cat, plays the pause animation and hides the pause button.
    /// </summary>
    public void Pause(bool promptPausePopup = false)
    {
        _timerIsRunning = false;

        if (promptPausePopup)
        {
            _onPause = promptPausePopup;

            // Setup Cat
            _cat.CatScript.Agitated = false;
            GetComponent<Animator>().SetBool("HurryUp", false);
            _cat.CatScript.Crying = false;
            _cat.CatScript.ForceEyesClosed = true;

            GetComponent<Animator>().SetTrigger("AnimPausePopup");
            _pausePopup.SetActive(true);
            SoundsManager.Instance.StopPurrSound();
            HidePauseButton();
        }

        DisableInteractions();
    }

    /// <summary>
    /// Restores input and the timer without touching _onPause. Update refreshes _prevFrameTime
    /// every frame even while stopped, so no paused time is subtracted.
    /// </summary>
    void Unpause()
    {
        EnableInteractions();
        _timerIsRunning = true;

        ShowPauseButton();
    }
    public void SetAnimationTrigger(string triggerID)
    {
        GetComponent<Animator>().SetTrigger(triggerID);
    }

    /// <summary>
    /// Starts the resume countdown. After a continue (not from pause), the clock is set to
    /// ContinueTime, and if ResetOnResume is set the word and letters are redealt. From pause, only
    /// the cat's eyes are reopened.
    /// </summary>
    public void AnimTransitionToResume(bool continueFromPause = false)
    {
        ResumeSound.Play();

        if(!continueFromPause)
        {
            _cat.CatScript.Crying = false;
            _cat.CatScript.Cheer();
            _remainingTime = _conf.ContinueTime;
            if (_conf.ResetOnResume) {
                _wordText.text = string.Empty;
                ResetLetters();
            }
        }
        else
            _cat.CatScript.ForceEyesClosed = false;

        transitionToResumeControl.StartCountDown();
    }

    /// <summary>
    /// The validate button is not touched here; its state follows WordIsGood.
    /// </summary>
    private void DisableInteractions()
    {
        foreach (var obj in _letterButtons)
        {
            obj.gameObject.GetComponent<Button>().interactable = false;
        }

        _eraseButton.GetComponent<Button>().interactable = false;
        _pauseButton.GetComponent<Button>().interactable = false;
    }

    private void EnableInteractions()
    {
        foreach (var obj in _letterButtons)
        {
            obj.gameObject.GetComponent<Button>().interactable = true;
        }

        _eraseButton.GetComponent<Button>().interactable = true;
        _pauseButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Each activation starts a new game, but the timer stays stopped until
    /// OnGameViewFinishedTransition starts it. The handler is removed before it is added, so it is
    /// never attached twice.
    /// </summary>
    void OnEnable()
    {
        _wordText.text = string.Empty;

        StartAGame();

        _timerIsRunning = false;

        _validButton.GetComponent<ButtonBehaviour>().OnButtonClicked -= OnValidateButtonClick;
        _validButton.GetComponent<ButtonBehaviour>().OnButtonClicked += OnValidateButtonClick;
    }

    private void OnValidateButtonClick()
    {
        WordComplete();
    }

    /// <summary>
    /// Requests the banner unless ads are disabled; BannerDisplayed receives the outcome.
    /// </summary>
    void SetUpBanner()
    {
        if (!GameManager.Instance.AreAdsDisabled())
        {
            HyperCubePlatform.Instance.DisplayAdBanner("InGameBanner", BannerDisplayed, true);
        }
    }
    /// <summary>
    /// Only a banner that was actually displayed moves the bottom panel anchor; CloseBanner resets
    /// it.
    /// </summary>
    void BannerDisplayed(bool adDisplayed)
    {
        Debug.Log("Gameview get banner cb : " + adDisplayed);
        // Update BottomPanelAnchor if banner is displayed
        if (adDisplayed)
        {            
            BottomPanelAnchorAnimator.SetBool("BannerIsDisplayed", true);
        }
    }

    void CloseBanner()
    {
        HyperCubePlatform.Instance.HideAdBanner();
        BottomPanelAnchorAnimator.SetBool("BannerIsDisplayed", false);
    }

    /// <summary>
    /// Shows the confirm popup; closing it starts the game end through GameManager.
    /// </summary>
    public void PromptCancelContinue()
    {
        CancelContinuePopup.Show(OnPromptCancelContinueClosed);
    }
    public void OnPromptCancelContinueClosed(object context, EventArgs e)
    {
        GameManager.Instance.InitiateGameEnd();
    }

    public void LocaliseTexts()
    {
        LocalizationManager.Instance.Localize("");
    }

    /// <summary>
    /// After this, ResetLetters deals nothing until LoadDictionary runs again.
    /// </summary>
    public void UnloadDictionnary()
    {
        _dictionary = null;
    }

    /// <summary>
    /// Runs when the view's entry transition finishes and needs _conf, which StartAGame sets. The
    /// tutorial starts with the configured times and a stopped clock. Otherwise the start animation
    /// plays, the clock starts and the pause button appears. In both cases the Escape shortcut
    /// becomes active.
    /// </summary>
    public void OnGameViewFinishedTransition()
    {
        if (!GameManager.Instance.IsTutorialPlayed()) {
            TutoHandler.InitTuto(_conf.InitialGameTime, _conf.WordBonusTime);
            _timerIsRunning = false;
        } else {
            GetComponent<Animator>().SetTrigger("StartGame");
            _timerIsRunning = true;
            ShowPauseButton();
        }
        _gameStarted = true;
    }

    /// <summary>
    /// Turns off the Escape shortcut and plays the exit animation.
    /// </summary>
    public void OnGameExit()
    {
        _gameStarted = false;
        GetComponent<Animator>().SetTrigger("EndGame");
    }

    public void ClearTimer()
    {
        TimerGauge.Clear();
    }

    /// <summary>
    /// Fills the gauge and sets its forceUpdate flag.
    /// </summary>
    public void EnableTimer()
    {
        TimerGauge.Value = 1;
        TimerGauge.forceUpdate = true;
    }

    public void HidePauseButton()
    {
        _pauseButton.SetActive(false);
    }

    public void ShowPauseButton()
    {
        _pauseButton.SetActive(true);
    }
}
