/*
 * Builds the menu screens: GameUIManager with its stage, loading, gameplay and popup canvases, the
 * map and character lists with their item views, and the stage card template. Each list screen
 * pairs a UIAnimation with a list component, both made by BuildScreen, and Blank supplies a sprite
 * wherever an image needs one. BuildPopupIAP finds RhythmHelper by name, so BuildAudio must run
 * first. BuildGameplay later finds GamePlayCanvas, StarGroup and MapList, which are created here.
 */
using System.Collections.Generic;
using System.Linq;
using Modules.General.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Uses a 4x4 texture, cut into a sprite that covers all of it with its pivot at the centre.
    /// </summary>
    static Sprite Blank() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);

    /// <summary>
    /// For MapScreen this makes a UIAnimation named MapScreen with a child MapList carrying T,
    /// which is the name BuildGameplay looks up.
    /// </summary>
    static T BuildScreen<T>(string name, Transform canvas) where T : Component
    {
        var screen = Add<UIAnimation>(name, canvas);
        return Add<T>(name.Replace("Screen", "List"), screen.transform);
    }

    static partial void BuildScreens(Transform canvas)
    {
        var manager = new GameObject("GameUIManager").AddComponent<GameUIManager>();
        manager.contentUrl = contentUrl;

        manager.stagesCanvas = Add<UIAnimation>("StagesCanvas", canvas);
        // The stage canvas is the only screen here that starts in the IsShow state.
        manager.stagesCanvas.state = UIAnimation.State.IsShow;
        var stageList = Add<StageListView>("StageList", manager.stagesCanvas.transform);
        stageList.statusStage = new[] { Blank(), Blank() };
        stageList.rankStage = new[] { Blank(), Blank(), Blank(), Blank() };
        stageList.uiListView = Add<UIListView>("ListView", stageList.transform);
        stageList.uiListView.content = Add<RectTransform>("Content", stageList.uiListView.transform);
        // The card is an inactive template, kept as stagePrefab.
        stageList.stagePrefab = BuildStageCard(stageList.transform);

        var load = Add<UILoadGame>("LoadStageCanvas", canvas);
        load.processText = Add<Text>("Process", load.transform);
        load.processImage = Add<Image>("ProcessBar", load.transform);
        // The loading canvas starts inactive, and so does the gameplay canvas below.
        load.gameObject.SetActive(false);
        manager.loadStageCanvas = load.transform;

        manager.gamePlayCanvas = new GameObject("GamePlayCanvas", typeof(RectTransform));
        manager.gamePlayCanvas.transform.SetParent(canvas, false);
        Add<RectTransform>("TopBar", manager.gamePlayCanvas.transform).localPosition = new Vector3(0, 800, 0);
        var stars = Add<StarGroup>("StarGroup", manager.gamePlayCanvas.transform);
        // Makes three slots, Star1 to Star3. The one-, two- and three-star groups are nested
        // prefixes of them, so Star1 belongs to all three groups.
        var slots = Enumerable.Range(1, 3).Select(i => Add<RectTransform>("Star" + i, stars.transform) as Transform).ToArray();
        stars.oneStarGroup = slots.Take(1).ToArray();
        stars.twoStarGroup = slots.Take(2).ToArray();
        stars.threeStarGroup = slots;
        manager.gamePlayCanvas.SetActive(false);

        var maps = BuildScreen<MapListView>("MapScreen", canvas);
        // The NEW notice lives on the stage canvas, not on the map screen.
        maps.notice = Add<Text>("MapNotice", manager.stagesCanvas.transform).gameObject;
        maps.notice.GetComponent<Text>().text = "NEW";
        maps.mapViewList = new List<MapView>();
        // Four maps; map_space is the only one with a nonzero valueToUnlock.
        foreach (var data in new[]
        {
            new MapData() { id = "map_classic", valueToUnlock = 0 },
            new MapData() { id = "map_neon", valueToUnlock = 0 },
            new MapData() { id = "map_space", valueToUnlock = 5 },
            new MapData() { id = string.Empty, valueToUnlock = 0 },
        })
        {
            var map = Add<MapView>("Map" + maps.mapViewList.Count, maps.transform);
            map.data = data;
            map.mapToggle = map.gameObject.AddComponent<Toggle>();
            map.mainImage = Add<Image>("Image", map.transform);
            map.mainImage.sprite = Blank();
            map.description = Add<Text>("Description", map.transform);
            map.amin = map.gameObject.AddComponent<Animator>();
            maps.mapViewList.Add(map);
        }
        // Listeners are added only after every view exists, because each listener reaches the
        // whole list.
        foreach (var map in maps.mapViewList)
        {
            var toggle = map.mapToggle;
            // Turning one toggle on turns every other one off, as a toggle group would. Each
            // toggle switched off that way fires its own listener with false, so Seclect also runs
            // once for each of them.
            toggle.onValueChanged.AddListener(on =>
            {
                if (on)
                {
                    maps.mapViewList.Where(x => x.mapToggle != toggle).ToList().ForEach(x => x.mapToggle.isOn = false);
                }
                maps.Seclect();
            });
        }

        var chars = BuildScreen<CharacterListView>("CharacterScreen", canvas);
        chars.info = Add<Text>("Info", chars.transform);
        chars.characterViews = new List<CharacterView>();
        // CharacterListView.UpdateInfo shows unlockFree as the star target, for example 2/3 for
        // cube when two stars are collected.
        foreach (var data in new[]
        {
            new CharacterData() { index = 0, id = "ball", unlockFree = 0, costUnlock = 1 },
            new CharacterData() { index = 1, id = "cube", unlockFree = 3, costUnlock = 3 },
            new CharacterData() { index = 2, id = "random", costUnlock = 1 },
            new CharacterData() { index = 3, id = "comingsoon", unlockFree = 999, costUnlock = 999 },
        })
        {
            // The Toggle and the CharacterView share one object, so GetComponent<Toggle> returns
            // the toggle just added.
            var view = Add<Toggle>("Character" + data.index, chars.transform).gameObject.AddComponent<CharacterView>();
            view.data = data;
            view.characterToggle = view.GetComponent<Toggle>();
            view.mainImage = Add<Image>("Image", view.transform);
            view.mainImage.sprite = Blank();
            view.description = Add<Text>("Description", view.transform);
            view.notice = Add<Text>("Notice", view.transform);
            view.player = Add<SpriteRenderer>("Player", view.transform).gameObject;
            view.anim = view.gameObject.AddComponent<Animator>();
            chars.characterViews.Add(view);
        }

        manager.popupIAP = BuildPopupIAP(canvas);
    }

    static StageViewSnap BuildStageCard(Transform parent)
    {
        var card = Add<StageViewSnap>("StageCard", parent);
        card.imageBackground = Add<Image>("Background", card.transform);
        card.imageBackground.sprite = Blank();
        var info = Add<RectTransform>("StageInfo", card.transform);
        card.imageInSide = Add<Image>("InSide", info);
        card.imageRank = Add<Image>("Rank", info);
        card.numbText = Add<Text>("Numb", info);
        card.isLockedIcon = Add<Text>("LockedIcon", info);
        // Fills titleTextLeft, statusTextLeft, noteObjLeft and noteTextLeft, then the Right set,
        // by field name.
        foreach (string side in new[] { "Left", "Right" })
        {
            var title = Add<Text>("Title" + side, info);
            var status = Add<Text>("Status" + side, info);
            var note = Add<Image>("Note" + side, info).gameObject;
            var noteText = Add<Text>("NoteText", note.transform);
            Set(card, "titleText" + side, title);
            Set(card, "statusText" + side, status);
            Set(card, "noteObj" + side, note);
            Set(card, "noteText" + side, noteText);
        }
        card.line = Add<LineRectScript>("Line", card.transform);
        card.button = card.gameObject.AddComponent<Button>();
        // Deactivated because it serves only as a template.
        card.gameObject.SetActive(false);
        return card;
    }

    static PopupIAP BuildPopupIAP(Transform canvas)
    {
        var popup = Add<UIAnimation>("PopupIAP", canvas).gameObject.AddComponent<PopupIAP>();
        popup.titleText = Add<Text>("Title", popup.transform);
        var watchAd = Add<Button>("WatchAdLife", popup.transform);
        watchAd.onClick.AddListener(popup.ShowAdsToGetLives);
        popup.watchAdLifeTitle = Add<Text>("Title", watchAd.transform);
        popup.watchAdLifePrice = Add<Text>("Price", watchAd.transform);
        popup.buttonRemoveAds = Add<Button>("ButtonRemoveAds", popup.transform).gameObject;
        popup.buttonInfinity = Add<Button>("ButtonInfinity", popup.transform).gameObject;
        popup.vipGroup = Add<RectTransform>("VipGroup", popup.transform).gameObject;
        popup.isVip = Add<Text>("IsVip", popup.vipGroup.transform).gameObject;
        popup.isVip.GetComponent<Text>().text = "VIP";
        popup.buttonVip = Add<Button>("ButtonVip", popup.transform).gameObject;
        popup.buttonVipDisCount = Add<Button>("ButtonVipDiscount", popup.vipGroup.transform).gameObject;
        popup.buttonVipDisCountTransform = popup.buttonVipDisCount.transform;
        popup.discountTimeText = Add<Text>("DiscountTime", popup.buttonVipDisCount.transform);
        popup.particleStars = Add<ParticleSystem>("ParticleStars", popup.transform);
        // The watch-ad button and the VIP button are the transforms given for beat scaling.
        popup.transformOnBeat = new[] { watchAd.transform, popup.buttonVip.transform };
        // Each of the four buttons gets an IAPButton for its product id. A completed purchase
        // passes the product's definition id to OnPurchased.
        foreach (var (button, productId) in new[] { (popup.buttonVip, "com.evvezo.db.vip"), (popup.buttonVipDisCount, "com.evvezo.db.vip_discount"),
            (popup.buttonRemoveAds, "com.evvezo.db.remove_ads"), (popup.buttonInfinity, "com.evvezo.db.infinity_life") })
        {
            var iap = button.AddComponent<IAPButton>();
            iap.productId = productId;
            iap.onPurchaseComplete.AddListener(product => popup.OnPurchased(product.definition.id));
            iap.onPurchaseFailed.AddListener(popup.OnPurchaseFailed);
        }
        // Replaces RhythmHelper's m_RhythmEvent with an event that calls ScaleOnBeat. RhythmHelper
        // must already exist, since BuildAudio makes it.
        var onRhythm = new RhythmHelper.RhythmEvent();
        onRhythm.AddListener(popup.ScaleOnBeat);
        Set(Find("RhythmHelper").GetComponent<RhythmHelper>(), "m_RhythmEvent", onRhythm);
        return popup;
    }
}
