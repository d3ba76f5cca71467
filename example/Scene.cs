/*
 * Builds in code the object tree the game's scripts look up and sends the events its animation
 * clips would send. Build first wires the hand-made parts: tiles, the validate button and canvas
 * popups. Fill then creates every other unset inspector field as a child object. Popups are
 * switched off afterwards, since Fill makes everything active. GameManager is added last and
 * handed the view before any frame runs, because its Start on the first frame opens that view; Run
 * and ClipEvents then drive the scene frame by frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Unity player's part: the objects the game's scripts expect, as the game's scene holds them,
/// and what the game view's animation clips and buttons send.
/// </summary>
public class Scene
{
    public GameManager GameManager;
    public HyperCubeCanvas Canvas;
    public GameViewScript View;

    /// <summary>
    /// Builds the scene; saves and the local registry go to dataPath.
    /// </summary>
    public static Scene Build(string dataPath)
    {
        Host.Reset();
        Application.persistentDataPath = dataPath;
        var scene = new Scene();
        var root = Ui("Scene", null);
        // CallbackInvoker sets its Instance in Awake; ImageManager queues its callbacks through
        // it.
        root.AddComponent<CallbackInvoker>();
        Fill(root.AddComponent<SoundsManager>(), root);

        // The game view, inactive until GameManager opens it.
        var view = Ui("GameView", root);
        // Kept inactive so GameManager.OpenGameView's off-then-on toggle fires the view's
        // OnEnable, and ClipEvents' own, for each new game.
        view.SetActive(false);
        view.AddComponent<Animator>();
        scene.View = view.AddComponent<GameViewScript>();
        view.AddComponent<ClipEvents>();
        scene.View.BottomPanel = Ui("BottomPanel", view);
        var letters = Ui("Letters", scene.View.BottomPanel);
        scene.View._letterButtons = new LetterKeyButton[15];
        for (int i = 0; i < 15; i++)
        {
            // LetterKeyButton requires a ButtonBehaviour, which requires a Button, so adding the
            // tile also adds the Button wired here. Fill then makes the letter, points, paw, glow
            // and coin children.
            var tile = Ui("Tile" + i, letters).AddComponent<LetterKeyButton>();
            tile.GetComponent<Button>().onClick.AddListener(tile.OnClick);
            scene.View._letterButtons[i] = Fill(tile, tile.gameObject);
        }
        scene.View._validButton = Ui("ValidButton", scene.View.BottomPanel);
        var validate = scene.View._validButton.AddComponent<ButtonBehaviour>();
        validate.GetComponent<Button>().onClick.AddListener(validate.OnClick);
        // Validation starts disabled, so Print shows no ok hint until the game enables it.
        validate.SetInteractible(false);
        scene.View._eraseButton = Ui("EraseButton", scene.View.BottomPanel);
        scene.View._eraseButton.AddComponent<Button>();
        scene.View._pauseButton = Ui("PauseButton", view);
        scene.View._pauseButton.AddComponent<Button>();
        scene.View._timebonus = Ui("TimeBonus", view);
        scene.View.BonusTimeText = Ui("BonusTimeText", scene.View._timebonus).AddComponent<Text>();
        // Fields set by hand above are no longer null and are kept. Every GameViewScript field
        // inside the components made here, such as ContinuePopup.GameView, gets this view.
        Fill(scene.View, view, scene.View);
        scene.View._wordText.rectTransform.offsetMax = new Vector2(600, 100);
        // Fill creates every object active, so these overlays are switched off here.
        foreach (var hidden in new Component[] { scene.View.Continuepopup, scene.View.CancelContinuePopup, scene.View._scoreCardScript, scene.View._countDown, scene.View.TutoHandler })
            hidden.gameObject.SetActive(false);
        foreach (var hidden in new[] { scene.View._pausePopup, scene.View.CoinBonusPrefab })
            hidden.SetActive(false);

        // The canvas of popups, each inactive until shown.
        var canvas = Ui("Canvas", root);
        scene.Canvas = canvas.AddComponent<HyperCubeCanvas>();
        scene.Canvas.CanvasBG = Ui("CanvasBG", canvas);
        scene.Canvas.CanvasBG.AddComponent<Image>();
        scene.Canvas.BlackScreen = Ui("BlackScreen", canvas);
        scene.Canvas.BlackScreen.AddComponent<Image>();
        scene.Canvas.RatingPopup = Ui("RatingPopup", canvas);
        scene.Canvas.RatingPopup.AddComponent<RatingPopup>();
        scene.Canvas.RatingStars = Enumerable.Range(1, 5).Select(i => Ui("Star" + i, scene.Canvas.RatingPopup).AddComponent<Button>()).ToArray();
        foreach (var star in scene.Canvas.RatingStars)
            star.gameObject.AddComponent<Image>();
        scene.Canvas.RatingPopupCloseButton = Ui("RatingPopupCloseButton", scene.Canvas.RatingPopup).AddComponent<Button>();
        scene.Canvas.ReqNotificationsPopup = Ui("ReqNotificationsPopup", canvas);
        scene.Canvas.ReqNotificationsPopup.AddComponent<RequestNotifsPopup>();
        scene.Canvas.UpdatePopup = Ui("UpdatePopup", canvas);
        Fill(scene.Canvas.UpdatePopup.AddComponent<UpdatePopup>(), scene.Canvas.UpdatePopup);
        scene.Canvas.MessagePopup = Ui("MessagePopup", canvas);
        scene.Canvas.MessagePopUpText = Ui("MessagePopUpText", scene.Canvas.MessagePopup).AddComponent<Text>();
        scene.Canvas.MessagePopupOkButton = Ui("MessagePopupOkButton", scene.Canvas.MessagePopup).AddComponent<Image>();
        scene.Canvas.MessagePopUpActionButton = Ui("MessagePopUpActionButton", scene.Canvas.MessagePopup).AddComponent<Button>();
        scene.Canvas.MessagePopUpActionButtonText = Ui("MessagePopUpActionButtonText", scene.Canvas.MessagePopUpActionButton.gameObject).AddComponent<Text>();
        scene.Canvas.CrossPromoPopup = Ui("CrossPromoPopup", canvas);
        scene.Canvas.CrossPromoImage = Ui("CrossPromoImage", scene.Canvas.CrossPromoPopup).AddComponent<Image>();
        Fill(scene.Canvas, canvas);
        foreach (var popup in new[] { scene.Canvas.LoadingAnim, scene.Canvas.LoadingBlocAnimation, scene.Canvas.BlackScreen, scene.Canvas.MessagePopup, scene.Canvas.UpdatePopup, scene.Canvas.FeedbackPopup, scene.Canvas.ExitgamePopup, scene.Canvas.ReqNotificationsPopup })
            popup.SetActive(false);

        scene.GameManager = root.AddComponent<GameManager>();
        // Set after AddComponent but before any frame, which is enough because Start, where the
        // view is used, runs on the first frame.
        scene.GameManager.GameView = scene.View;
        return scene;
    }

    /// <summary>
    /// Runs frames for the given seconds, in real time.
    /// </summary>
    public static void Run(double seconds)
    {
        // Real time, not game time. Frames run about every 15 ms plus their own cost until the
        // clock passes the end, and at least one frame runs even for zero or negative seconds.
        var end = DateTime.Now.AddSeconds(seconds);
        do
        {
            Host.Frame();
            System.Threading.Thread.Sleep(15);
        }
        while (DateTime.Now < end);
    }

    static GameObject Ui(string name, GameObject parent)
    {
        // Passing false to SetParent keeps the new object's local position under the parent rather
        // than its world one.
        var ui = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            ui.transform.SetParent(parent.transform, false);
        return ui;
    }

    /// <summary>
    /// Gives each unset field of the game's own types, that Unity would show in the inspector, an
    /// object of its own under owner, as the scene's editor would; fields of the view's type get the
    /// view.
    /// </summary>
    static T Fill<T>(T target, GameObject owner, GameViewScript view = null)
    {
        foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            var type = field.FieldType;
            // Skips fields declared outside the game's assembly, such as Unity's own, and fields
            // already set. That includes every value-type field, whose boxed value is never null.
            // Private fields without [SerializeField] are skipped too.
            if (field.DeclaringType.Assembly != typeof(GameViewScript).Assembly || field.GetValue(target) != null
                || !field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                continue;
            // A type no branch below matches, such as string, gets null, which leaves the field
            // unset.
            object value = null;
            if (type == typeof(GameViewScript))
                value = view;
            else if (type == typeof(GameObject))
                value = Ui(field.Name, owner);
            else if (type == typeof(RectTransform) || type == typeof(Transform))
                value = Ui(field.Name, owner).transform;
            else if (type == typeof(Sprite))
                value = new Sprite();
            else if (typeof(Component).IsAssignableFrom(type))
            {
                // Each component gets its own child, named after the field, and is filled in turn
                // with the view passed on. [Serializable] game classes such as CatShopElement are
                // created and filled under the same owner.
                var child = Ui(field.Name, owner);
                value = Fill(child.AddComponent(type), child, view);
            }
            else if (type.IsDefined(typeof(SerializableAttribute)) && type.Assembly == typeof(GameViewScript).Assembly)
                value = Fill(Activator.CreateInstance(type), owner, view);
            field.SetValue(target, value);
        }
        return target;
    }

    /// <summary>
    /// What the game view's animation clips send in Unity: the end of its opening, and the next
    /// round once a word-complete animation has played.
    /// </summary>
    class ClipEvents : MonoBehaviour
    {
        /// <summary>
        /// Set each time the view is enabled, so the end of its opening is reported once, on the
        /// next Update.
        /// </summary>
        bool _opened;

        void OnEnable()
        {
            _opened = true;
        }

        void Update()
        {
            var view = GetComponent<GameViewScript>();
            var triggers = GetComponent<Animator>().Triggers;
            if (_opened)
            {
                _opened = false;
                view.OnGameViewFinishedTransition();
            }
            // A single | so both triggers are removed in the same frame; either or both start one
            // next round, not two.
            if (triggers.Remove("WordComplete") | triggers.Remove("WordCompleteMessage"))
            {
                view.NextRound();
                view.UnlockGame();
            }
        }
    }
}
