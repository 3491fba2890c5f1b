/*
 * Builds the gameplay objects: a progress slider and a touch panel inside GamePlayCanvas, inactive
 * templates for road pieces and the star effect, the player and the map generator. It looks up
 * GamePlayCanvas, StarGroup and MapList by name, so BuildScreens must already have created them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildGameplay(Transform canvas)
    {
        var gamePlayCanvas = Find("GamePlayCanvas");
        var stars = Find("StarGroup").GetComponent<StarGroup>();

        var process = Add<ProcessSliderHelper>("ProcessSlider", gamePlayCanvas.transform);
        process.slider = Add<Slider>("Slider", process.transform);
        process.sliderHandle = Add<RectTransform>("Handle", process.slider.transform);
        Add<TouchPanelEventScript>("TouchPanel", gamePlayCanvas.transform);

        var prefabs = new GameObject("GameplayPrefabs").transform;
        // The template root is inactive, so the pieces under it stay hidden and idle and serve
        // only as prefabs.
        prefabs.gameObject.SetActive(false);

        var road = Add<MapChild>("RoadPiece", prefabs);
        road.road = road.gameObject.AddComponent<SpriteRenderer>();
        var small = Add<MapCorner>("SmallRoadPiece", prefabs);
        // Bottom and Top are made at the root and then parented with worldPositionStays false,
        // which keeps their zero local position inside the piece.
        small.bottom = new GameObject("Bottom").transform;
        small.top = new GameObject("Top").transform;
        small.bottom.SetParent(small.transform, false);
        small.top.SetParent(small.transform, false);
        Add<SpriteRenderer>("Sprite", small.bottom);
        Add<SpriteRenderer>("Sprite", small.top);
        var jump = Add<MapJumpBorder>("JumpPiece", prefabs);
        jump.child = Add<SpriteRenderer>("Landing", jump.transform).transform;

        var efx = Add<ObjectMoveEfx>("StarEfx", prefabs);
        efx.gameObject.AddComponent<Animator>();
        efx.gameObject.AddComponent<TrailRenderer>();
        efx.star = Add<SpriteRenderer>("Star", efx.transform);
        efx.circle = Add<SpriteRenderer>("Circle", efx.transform);
        efx.zoomClips = new[] { new AnimationClip { name = "Zoom", length = 0.5f } };

        var player = Add<PlayerController>("GamePlayer", null);
        player.gameObject.AddComponent<SpriteRenderer>();
        player.processSlider = process;
        player.starGroup = stars;
        player.starEfxPrefab = efx;
        // The player and the star group reference each other: the player holds the group, and the
        // group holds the player's transform.
        stars.player = player.transform;

        var map = Add<MapRegenaration>("MapRegenaration", null);
        map.player = player;
        // Makes one MapPrefab per map view (four from BuildScreens), so every map index has an
        // entry. All of them load Map_02 with the same piece templates.
        int maps = Find("MapList").GetComponent<MapListView>().mapViewList.Count;
        map.mapPrefabs = Enumerable.Range(0, maps).Select(i => new MapPrefab
        {
            name = "Map" + i,
            path = "Map_02",
            childPrefab = road,
            cornerPrefab = small,
            jumpPrefab = jump,
        }).ToArray();
    }
}
