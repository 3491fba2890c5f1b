/*
 * Fills the stage list from UserData, reusing a growing pool of StageViewSnap views placed one
 * spacing apart, and hands focus handling to UIListView.
 */
using System.Collections.Generic;
using System.Linq;
using Modules.General.UI;
using UnityEngine;

public class StageListView : MonoBehaviour
{
    public static StageListView instance;

    public Sprite[] statusStage;
    public Sprite[] rankStage;
    public UIListView uiListView;
    public StageViewSnap stagePrefab;

    List<StageViewSnap> stageViews = new List<StageViewSnap>();

    private void Awake()
    {
        instance = this;
        // The focus callback's index is the view index, which FillData keeps equal to the data
        // index.
        uiListView.onFocus = index => stageViews[index].SetFocus();
    }

    public void FillData()
    {
        var tracks = GameUIManager.UserData.tracks.ToList();
        // Each track needs a stage with the same id, which MergeContent creates. First throws if
        // one is missing.
        var stages = tracks.Select(x => GameUIManager.UserData.stages.First(s => s.id == x.id)).ToList();
        // Two placeholder entries follow the real tracks: an empty track with the next stage
        // number, then a track with index -1.
        tracks.Add(new Track());
        stages.Add(new Stage() { numb = stages.Count + 1 });
        tracks.Add(new Track() { index = -1 });
        stages.Add(new Stage());

        // Views are only ever created here, never destroyed. Surplus views are hidden.
        for (int i = stageViews.Count; i < tracks.Count; i++)
        {
            var view = Instantiate(stagePrefab, uiListView.content);
            view.gameObject.name = "Stage" + i;
            view.button.onClick.AddListener(view.Click);
            stageViews.Add(view);
        }

        for (int i = 0; i < stageViews.Count; i++)
        {
            stageViews[i].gameObject.SetActive(i < tracks.Count);
            if (i < tracks.Count)
            {
                stageViews[i].transform.localPosition = new Vector3(0, -i * uiListView.spacing, 0);
                stageViews[i].FillData(stages[i], tracks[i], i);
            }
        }

        // Re-scrolling to the current index fires onFocus again after the data changes.
        uiListView.ScrollTo(uiListView.currentIndex);
    }
}
